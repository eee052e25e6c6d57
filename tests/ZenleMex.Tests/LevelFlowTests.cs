using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>Levels from start to end, and the game's way through its worlds and stages.</summary>
    public class LevelFlowTests
    {
        [Fact]
        public void TheEndTrampolineStartsTheRouletteThatOpensTheEndDoorToTheLevelCompletedScreen()
        {
            var level = new LevelWriter("A");
            SectionWriter s = level.Section("S1", 30, 14);
            s.Fill(0, 12, 29, 13, EBlockCode.Block);
            // The robot drops from a door in the air onto the end trampoline.
            s.Door(5, 3, EBlockCode.Door, "A", "");
            s.Sprite(5, 11, ESpriteCode.EndTrampoline);
            s.Sprite(8, 7, ESpriteCode.EndMonitor);
            s.EndDoor(10, 10);
            TheGame.ToTitle(trial: false);
            var game = new CGameData { World = 1, Stage = 1 };
            TheGame.Play(level, game);

            Assert.True(TheGame.StepUntil(() => Globals.EndBonusActivated, 200));
            int score = game.Score, lives = game.Lives, chips = game.Chips;
            Assert.True(TheGame.StepUntil(() => Globals.EndDoorOpen, 900));
            Assert.True(Globals.EndBonusGiven);
            Assert.True(game.Score > score || game.Lives > lives || game.Chips > chips);
            Assert.True(TheGame.StepUntil(() => Globals.EndDoorWidth == 0, 300));

            PlayTests.WalkTo(10);
            TheGame.Press(Buttons.B);
            Assert.True(TheGame.StepUntil(() => TheGame.Menu == ECurrentMenu.LevelCompleted, 100));
            int frames = Globals.FramesSinceLevelStart;
            score = game.Score;
            TheGame.Step(60 + frames / 120 + 5);
            Assert.Equal(System.Math.Max(0, score - frames / 6), game.Score);

            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.LevelIntroScreen, TheGame.Menu);
            Assert.Equal(2, game.Stage);
            TheGame.ToTitle();
        }
    }
}
