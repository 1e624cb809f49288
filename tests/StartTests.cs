using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStoryTypesOutThenContinueRunsLoadingToTheMapRequest()
        {
            Play play = new Play("Intro");
            string early = play.Do("wait 1.4", "click StorySceneManager.OnContinueButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Intro ==", early);

            string story = play.Do("show");
            Assert.Contains("textLabel: The dead have risen.", story);

            string after = play.Do("click StorySceneManager.OnContinueButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Loading ==", after);
            Assert.Contains("progress: 1.00", after);
            Assert.Contains("Scene 'Map' couldn't be loaded", after);
        }
    }
}
