/*
 * Walks the opening: the Intro story types its text, a continue click fades a grey layer in, and
 * the game passes through Loading to Map.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStoryTypesOutThenContinueRunsLoadingToTheMap()
        {
            Play play = new Play("Intro");
            // A click at 1.4 seconds, while the text still types, leaves the scene on Intro.
            string early = play.Do("wait 1.4", "click StorySceneManager.OnContinueButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Intro ==", early);

            string story = play.Do("show");
            Assert.Contains("textLabel: The dead have risen.", story);

            Assert.Contains("continueLabel: Touch to continue", story);

            // The grey layer fades in over the story, then Loading comes.
            Assert.Contains("== scene Intro ==", play.Do("click StorySceneManager.OnContinueButtonClicked", "wait 2", "show"));
            string loading = play.Do("wait 0.8", "show");
            Assert.Contains("== scene Loading ==", loading);
            Assert.Contains("== scene Map ==", play.Do("wait 1", "show"));
        }
    }
}
