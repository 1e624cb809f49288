using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroTypesTheStoryThenContinueLoadsLoadingThenMap()
        {
            Play play = new Play("Intro");
            string early = play.Do("wait 1.5", "click StorySceneManager.OnContinueButtonClicked", "wait 0.5", "show");
            Assert.Contains("== scene Intro ==", early);

            string typed = play.Do("wait 8", "show");
            Assert.Contains("Intro", typed);
            Assert.Contains("textLabel", typed);

            string after = play.Do("click StorySceneManager.OnContinueButtonClicked", "wait 4", "show");
            Assert.Contains("Map", after);
        }
    }
}
