using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStoryTypesOutThenContinueRunsLoadingToTheMap()
        {
            Play play = new Play("Intro");
            string early = play.Do("wait 1.4", "click StorySceneManager.OnContinueButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Intro ==", early);

            string story = play.Do("show");
            Assert.Contains("textLabel: The dead have risen.", story);

            string loading = play.Do("click StorySceneManager.OnContinueButtonClicked", "wait 0.2", "show");
            Assert.Contains("== scene Loading ==", loading);
            Assert.Contains("== scene Map ==", play.Do("wait 1", "show"));
        }
    }
}
