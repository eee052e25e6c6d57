using Xunit;

namespace ZenleMex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainMenuOverTheDemoReplay()
        {
            Assert.True(TheGame.StepUntil(() => Globals.GameMenu != null && Globals.GameMenu.CurrentMenu == ECurrentMenu.Main, 600));
            Assert.True(Globals.DemoReplayMode);
        }
    }
}
