using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>The full game behind the trial check: slots, worlds and stages, the end of the game.</summary>
    public class FullGameTests
    {
        [Fact]
        public void ASlotIsResetAndPlayedFromItsWorldAndStage()
        {
            // Trial is off here, because in trial the Full Game item that opens the slots is
            // disabled.
            TheGame.ToTitle(trial: false);
            TheGame.Do(() => Globals.SavedGames[1] = new CGameData { World = 2, Stage = 1, Score = 700 });
            MenuTests.SelectMainMenuItem(0);
            Assert.Equal(ECurrentMenu.SavedGames, TheGame.Menu);
            // The cursor starts on slot 0, so one press down selects slot 1.
            TheGame.Press(Buttons.DPadDown);
            // X opens the reset question for the selected slot. B below declines it, so the score
            // of 700 must survive.
            TheGame.Press(Buttons.X);
            Assert.Equal(ECurrentMenu.ResetSavedGame, TheGame.Menu);
            TheGame.Press(Buttons.B);
            Assert.Equal(ECurrentMenu.SavedGames, TheGame.Menu);
            Assert.Equal(700, Globals.SavedGames[1].Score);

            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.LevelIntroScreen, TheGame.Menu);
            // The slot object itself becomes the game being played, not a copy, so progress lands
            // in the slot.
            Assert.Same(Globals.SavedGames[1], Globals.GameData);
            Assert.Equal(2, Globals.GameData.World);
            TheGame.Press(Buttons.B);
            TheGame.FinishFade();

            MenuTests.SelectMainMenuItem(0);
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.X);
            // This time A confirms. The slot is reset to a fresh game: score 0, world 1.
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.SavedGames, TheGame.Menu);
            Assert.Equal(0, Globals.SavedGames[1].Score);
            Assert.Equal(1, Globals.SavedGames[1].World);
            TheGame.ToTitle();
        }

        [Fact]
        public void TheWorldsAndStagesAreFoundFromTheLevelFilesAndFollowedInOrder()
        {
            // One count per world, indexed by world number: world 0 (the trial level) has 1 stage,
            // world 1 has 2 and world 2 has 1. So LastWorld is 2.
            Assert.Equal(new[] { 1, 2, 1 }, Globals.StagesPerWorld);
            Assert.Equal(2, Globals.LastWorld);
            TheGame.ToTitle(trial: false);
            // Stage 2 is the last stage of world 1, so Continue must lead to world 2, stage 1.
            CompleteLevel(new CGameData { World = 1, Stage = 2 });
            TheGame.FinishFade();
            AssertIntroOfWorld2();
        }

        [Fact]
        public void AfterTheLastLevelTheClosingSceneLeadsToTheGameCompletedScreenAndTheHighScores()
        {
            TheGame.ToTitle(trial: false);
            // The high scores are cleared, so the slot's 99000 must become entry 0.
            TheGame.Do(() => { Globals.SavedGames[2] = new CGameData { World = 2, Stage = 1, Score = 99000 }; Globals.HighScores.Clear(); });
            CGameData slot = Globals.SavedGames[2];
            // World 2, stage 1 is the last level of all: world 2 is LastWorld and has one stage.
            CompleteLevel(slot);
            Assert.True(TheGame.StepUntil(() => Globals.EndSequenceMode, 200));
            // The slot is already marked completed, and its score entered, when the closing scene
            // starts.
            Assert.True(slot.GameCompleted);
            Assert.Equal(slot.Score, Globals.HighScores[0].Score);
            // The closing scene runs for thousands of frames, hence the large bound.
            Assert.True(TheGame.StepUntil(() => TheGame.Menu == ECurrentMenu.GameCompleted, 20000));
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
            Assert.False(Globals.EndSequenceMode);
            TheGame.ToTitle();
        }

        [Fact]
        public void ACompletedSlotOpensTheLevelSelector()
        {
            TheGame.ToTitle(trial: false);
            TheGame.Do(() => Globals.SavedGames[3] = new CGameData { World = 1, Stage = 1, GameCompleted = true });
            MenuTests.SelectMainMenuItem(0);
            // Slot 3 is three presses below slot 0.
            for (int i = 0; i < 3; i++)
                TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.LevelSelector, TheGame.Menu);
            // World 2 has one stage: the stage chosen in world 1 is brought down to it.
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.DPadRight);
            TheGame.Press(Buttons.DPadUp);
            TheGame.Press(Buttons.DPadRight);
            TheGame.Press(Buttons.DPadRight);
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            AssertIntroOfWorld2();
        }

        /// <summary>Plays a level as that game, completes it at once and presses Continue.</summary>
        static void CompleteLevel(CGameData game)
        {
            TheGame.Play(PlayTests.Flat(out _), game);
            // With only 10 frames played, the time penalty is 10 / 6 = 1 point, and the count
            // lasts 60 + 10 / 120 + 5 = 65 frames. The Step(70) below covers it, so Continue is
            // accepted.
            TheGame.Do(() => { Globals.FramesSinceLevelStart = 10; Globals.GameMenu.LoadLevelCompletedMenu(); });
            TheGame.Step(70);
            TheGame.Press(Buttons.A);
        }

        static void AssertIntroOfWorld2()
        {
            Assert.Equal(ECurrentMenu.LevelIntroScreen, TheGame.Menu);
            Assert.Equal(2, Globals.GameData.World);
            Assert.Equal(1, Globals.GameData.Stage);
            // Every caller ends here, so this also returns the game to the title.
            TheGame.ToTitle();
        }
    }
}
