using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>The game's rules: counters, high scores, difficulty, stored files, fades, recordings.</summary>
    public class GameRulesTests
    {
        /// <summary>
        /// The folder inside the test storage where the game keeps its .dat files.
        /// </summary>
        static string Container { get { return Path.Combine(TheGame.StorageFolder, Texts.GameName); } }

        [Fact]
        public void HundredChipsMakeALifeAndLivesAndScoreKeepTheirLimits()
        {
            var data = new CGameData { Lives = 3, Chips = 95 };
            // 95 + 10 = 105 chips: the 100 become one life (3 to 4) and 5 chips remain.
            TheGame.Do(() => data.Chips += 10);
            Assert.Equal(5, data.Chips);
            Assert.Equal(4, data.Lives);
            // Lives stop at 99, and the score stays between 0 and 99999999.
            data.Lives = 120;
            Assert.Equal(99, data.Lives);
            data.Score = 123456789;
            Assert.Equal(99999999, data.Score);
            data.Score = -5;
            Assert.Equal(0, data.Score);
        }

        [Fact]
        public void HighScoresKeepTheTenBestInOrderAndAreSaved()
        {
            // One step first, so the stored data has been loaded before this test replaces it.
            TheGame.Step();
            TheGame.Do(() =>
            {
                Globals.HighScores = new List<CGameData>();
                Assert.False(Globals.AddHighScoreAndSave(new CGameData { Score = 0 }));
                // World 0 is the trial level, and its scores are refused. The other entries rely
                // on the default world.
                Assert.False(Globals.AddHighScoreAndSave(new CGameData { World = 0, Score = 900 }));
                // A completed game is refused even with a high score.
                Assert.False(Globals.AddHighScoreAndSave(new CGameData { Score = 900, GameCompleted = true }));
                Assert.True(Globals.AddHighScoreAndSave(new CGameData { Score = 300, Stage = 1 }));
                Assert.True(Globals.AddHighScoreAndSave(new CGameData { Score = 500 }));
                Assert.True(Globals.AddHighScoreAndSave(new CGameData { Score = 300, Stage = 2 }));
                // These eight scores make 11 entries in all. Only ten are kept, so the 100 drops
                // out and the lowest left is 200.
                for (int score = 100; score <= 800; score += 100)
                    Globals.AddHighScoreAndSave(new CGameData { Score = score });
                // 50 is below the lowest kept entry of 200 in a full list, so it is refused.
                Assert.False(Globals.AddHighScoreAndSave(new CGameData { Score = 50 }));
            });
            Assert.Equal(new[] { 800, 700, 600, 500, 500, 400, 300, 300, 300, 200 }, Globals.HighScores.Select(entry => entry.Score));
            // Equal scores keep their arrival order.
            Assert.Equal(new[] { 1, 2, 1 }, Globals.HighScores.Where(entry => entry.Score == 300).Select(entry => entry.Stage));
            // Each entry takes the player's gamertag.
            Assert.Equal("Player One", Globals.HighScores[0].Gamertag);
            // Saving may finish later, so reloading is retried until the file holds the ten
            // entries.
            Assert.True(TheGame.Eventually(() => { Globals.LoadHighScores(); return Globals.HighScores.Count == 10 && Globals.HighScores[0].Score == 800; }));
        }

        [Fact]
        public void WorldDifficultyRisesFromTheFirstToTheLastWorld()
        {
            int lastWorld = Globals.LastWorld;
            try
            {
                Globals.LastWorld = 5;
                // Linear from minimum to maximum over worlds 1 to LastWorld: world 3 of 5 gives 1
                // + 2 × (3 - 1) / (5 - 1) = 2.
                Assert.Equal(2.0, Globals.GetWorldDifficulty(1, 3, 3));
                Assert.Equal(3.0, Globals.GetWorldDifficulty(1, 3, 5));
                // World 0 gets the minimum.
                Assert.Equal(1.0, Globals.GetWorldDifficulty(1, 3, 0));
                Globals.TestLevelMode = "level.lvl";
                // In level test mode the minimum is always used.
                Assert.Equal(1.0, Globals.GetWorldDifficulty(1, 3, 5));
                Globals.TestLevelMode = null;
                Globals.LastWorld = 1;
                // With a single world there is no range to spread over, and the minimum is
                // returned.
                Assert.Equal(1.0, Globals.GetWorldDifficulty(1, 3, 1));
            }
            finally
            {
                // Restored because other tests expect LastWorld 2 and test mode off.
                Globals.TestLevelMode = null;
                Globals.LastWorld = lastWorld;
            }
        }

        [Fact]
        public void MissingOrUnreadableFilesGiveFreshDefaults()
        {
            TheGame.Step();
            TheGame.Do(() =>
            {
                // Neither file can be parsed: the first is not XML, and the second has a volume
                // that is not a number.
                File.WriteAllText(Path.Combine(Container, "SavedGames.dat"), "not a saved game");
                File.WriteAllText(Path.Combine(Container, "Options.dat"), "<CGameOptions><SoundVolumeBars>x</SoundVolumeBars></CGameOptions>");
                File.Delete(Path.Combine(Container, "HighScores.dat"));
                Globals.LoadSavedGames();
                Globals.LoadOptions();
                Globals.LoadHighScores();
                // Unreadable saved games give five fresh slots, each starting at world 1.
                Assert.Equal(5, Globals.SavedGames.Length);
                Assert.All(Globals.SavedGames, slot => Assert.Equal(1, slot.World));
                Assert.Equal(Constants.TotalVolumeBars, Globals.GameOptions.SoundVolumeBars);
                Assert.Empty(Globals.HighScores);
                // Writing the defaults back leaves readable files for the tests that follow.
                Globals.SaveOptions();
                Globals.SaveSavedGames();
            });
        }

        [Fact]
        public void TheScreenFadeRunsItsActionOnceAtLevel30()
        {
            TheGame.ToTitle();
            TheGame.Do(() =>
            {
                int calls = 0;
                FadeToBlack.StartFadeIn(() => calls++, true);
                // After 40 updates the fade is still running and the action has not run.
                for (int i = 0; i < 40; i++)
                    FadeToBlack.Update();
                Assert.Equal(EFadeToBlackStatus.FadeOut, FadeToBlack.FadeToBlackStatus);
                Assert.Equal(0, calls);
                for (int i = 0; i < 10; i++)
                    FadeToBlack.Update();
                Assert.Equal(0, calls);
                // The action runs on the 51st update exactly; 50 are not enough.
                FadeToBlack.Update();
                Assert.Equal(1, calls);
                // The way back takes at most 30 further updates, and the action does not run
                // again.
                for (int i = 0; i < 30; i++)
                    FadeToBlack.Update();
                Assert.Equal(1, calls);
                Assert.Equal(EFadeToBlackStatus.Inactive, FadeToBlack.FadeToBlackStatus);

                // Without the fade out, the screen stays black once the action has run.
                FadeToBlack.StartFadeIn(() => calls++, false);
                // Here the same 51 updates run the action and end the fade at once.
                for (int i = 0; i < 51; i++)
                    FadeToBlack.Update();
                Assert.Equal(2, calls);
                Assert.Equal(EFadeToBlackStatus.Inactive, FadeToBlack.FadeToBlackStatus);
            });
        }

        [Fact]
        public void TheLevelCompletedScreenTakesTheTimePenaltyOffTheScoreBeforeContinueWorks()
        {
            // World 0 is the trial level, so Continue leads to the demo ad rather than the next
            // stage.
            TheGame.Play(PlayTests.Flat(out _), world: 0, stage: 0);
            TheGame.Do(() =>
            {
                Globals.GameData.Score = 1000;
                Globals.FramesSinceLevelStart = 300;
                Globals.GameMenu.LoadLevelCompletedMenu();
            });
            // A is ignored while the penalty is still being counted.
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.LevelCompleted, TheGame.Menu);
            // 60 + 300 / 120 + 5 = 67 frames of counting fit in 70. The penalty is 300 / 6 = 50,
            // so 1000 becomes 950.
            TheGame.Step(70);
            Assert.Equal(950, Globals.GameData.Score);
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.DemoAdAfterDemoLevelCompleted, TheGame.Menu);
            TheGame.Press(Buttons.B);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
        }

        [Fact]
        public void RecordedInputIsWrittenAndReadBack()
        {
            string folder = Path.Combine(TheGame.StorageFolder, "recording");
            Directory.CreateDirectory(folder);
            string shipped = Path.Combine("Levels", "demo.ris");
            byte[] original = File.Exists(shipped) ? File.ReadAllBytes(shipped) : null;
            var states = new List<SInputState>
            {
                new SInputState { Right = true, HorizontalVelocity = 6, Jump = true },
                new SInputState { Left = true, HorizontalVelocity = -3.5f, Use = true, Fire = true, Up = true, Down = true }
            };
            try
            {
                TheGame.Do(() =>
                {
                    // With a test level set, the recording is written as demo.ris next to that
                    // level file.
                    Globals.TestLevelMode = Path.Combine(folder, "level.lvl");
                    GameInput.RecordedInputState = new List<SInputState>(states);
                    GameInput.WriteRecordedInputState();
                    // Reading is done with test mode off, from Levels/demo.ris, so the written
                    // file is copied there first.
                    Globals.TestLevelMode = null;
                    File.Copy(Path.Combine(folder, "demo.ris"), shipped, true);
                    GameInput.ReadRecordedInputState();
                });
                // The states must come back field for field, including the negative fractional
                // velocity.
                Assert.Equal(states, GameInput.RecordedInputState);
            }
            finally
            {
                if (original != null)
                    File.WriteAllBytes(shipped, original);
                TheGame.ToTitle();
            }
        }
    }
}
