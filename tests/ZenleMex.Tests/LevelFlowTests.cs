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
            TheGame.ToTitle(trial: false);
            var game = new CGameData { World = 1, Stage = 1 };
            // The robot starts at a door high in the air and falls onto the end trampoline at
            // column 5.
            TheGame.Play(EndOfLevel(), game);

            Assert.True(TheGame.StepUntil(() => Globals.EndBonusActivated, 200));
            // Taken after the roulette starts, so the values show only what the bonus adds.
            int score = game.Score, lives = game.Lives, chips = game.Chips;
            Assert.True(TheGame.StepUntil(() => Globals.EndDoorOpen, 900));
            Assert.True(Globals.EndBonusGiven);
            // The bonus may be paid as score, lives or chips, so any of the three may grow.
            Assert.True(game.Score > score || game.Lives > lives || game.Chips > chips);
            // The robot can only pass once the end door has shrunk to width 0.
            Assert.True(TheGame.StepUntil(() => Globals.EndDoorWidth == 0, 300));

            // Column 10 is the end door.
            PlayTests.WalkTo(10);
            TheGame.Press(Buttons.B);
            Assert.True(TheGame.StepUntil(() => TheGame.Menu == ECurrentMenu.LevelCompleted, 100));
            int frames = Globals.FramesSinceLevelStart;
            score = game.Score;
            // The count lasts 60 + frames / 120 frames, plus 5 spare. The penalty is frames / 6;
            // the score never goes below 0.
            TheGame.Step(60 + frames / 120 + 5);
            Assert.Equal(System.Math.Max(0, score - frames / 6), game.Score);

            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.LevelIntroScreen, TheGame.Menu);
            // World 1 has two stages, so stage 1 leads to stage 2.
            Assert.Equal(2, game.Stage);
            TheGame.ToTitle();
        }
    
        /// <summary>A level with the end trampoline under a starting door in the air, a monitor and an end door.</summary>
        static LevelWriter EndOfLevel()
        {
            var level = new LevelWriter("A");
            SectionWriter s = level.Section("S1", 30, 14);
            s.Fill(0, 12, 29, 13, EBlockCode.Block);
            s.Door(5, 3, EBlockCode.Door, "A", "");
            s.Sprite(5, 11, ESpriteCode.EndTrampoline);
            s.Sprite(8, 7, ESpriteCode.EndMonitor);
            s.EndDoor(10, 10);
            return level;
        }

        [Fact]
        public void TheTrialLevelIsPlayedFromTheMainMenuThroughItsIntroScreen()
        {
            TheGame.ToTitle();
            MenuTests.SelectMainMenuItem(1);
            Assert.Equal(ECurrentMenu.DemoAdBeforePlaying, TheGame.Menu);
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.LevelIntroScreen, TheGame.Menu);
            Assert.Equal(0, Globals.GameData.World);
            // Playing the trial level ends the demo replay that runs behind the title.
            Assert.False(Globals.DemoReplayMode);
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.None, TheGame.Menu);
            // The robot does not answer the stick until the in-game fade is over.
            Assert.True(TheGame.StepUntil(() => Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.Inactive, 100));
            int x = Globals.Robot.Rectangle.X;
            TheGame.Stick(1);
            TheGame.Step(30);
            TheGame.Stick(0);
            Assert.True(Globals.Robot.Rectangle.X > x);
            TheGame.ToTitle();
        }

        [Fact]
        public void TheBadRobotFightsInTheSectionOfTheRoboticArmAndFallsWhenItsBatteriesRunOut()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s);
            // The robotic arm base is what puts a bad robot into the section.
            s.Sprite(14, 9, ESpriteCode.RoboticArmBase);
            TheGame.Play(level);
            // The robot is kept invulnerable, and given the laser, so the fight cannot end with
            // its death.
            TheGame.Do(() => { Globals.Robot.Invulnerable = EInvulnerable.YesBonus; Globals.Robot.InvulnerableFrames = 100000; Globals.Robot.HasLaser = true; });
            // The enemy's first laser shows that the fight has begun.
            Assert.True(TheGame.StepUntil(() => Globals.LevelSprites.Any(sprite => sprite.Code == ESpriteCode.EnemyLaser), 900));
            Assert.True(Globals.LevelSectionHasBadRobot);

            // One battery left means one hit is fatal.
            TheGame.Do(() => Globals.BadRobot.Batteries = 1);
            int score = Globals.GameData.Score;
            PlayTests.WalkTo(3);
            // At most ten shots, 40 frames apart; the loop stops as soon as the bad robot is dead.
            for (int shot = 0; shot < 10 && !Globals.BadRobot.IsDead; shot++)
            {
                TheGame.Press(Buttons.X);
                TheGame.Step(40);
            }
            Assert.True(Globals.BadRobot.IsDead);
            // Defeating the bad robot is worth at least 10000 points.
            Assert.True(TheGame.StepUntil(() => Globals.GameData.Score >= score + 10000, 600));
        }

        [Fact]
        public void TheLevelTestModePlaysTheGivenLevelAndWritesItsRecordingAtTheEndDoor()
        {
            string folder = Path.Combine(TheGame.StorageFolder, "test-level");
            string path = Path.Combine(folder, "mine.lvl");
            EndOfLevel().Save(path);
            TheGame.ToTitle();
            TheGame.Do(() =>
            {
                // As Program.Main sets it from the command line in a fresh game.
                Globals.TestLevelMode = path;
                // An empty list, so only this run's input is recorded.
                GameInput.RecordedInputState = new System.Collections.Generic.List<SInputState>();
                // The fade is stopped so ResetGame does not wait behind the title's fade.
                FadeToBlack.FadeToBlackStatus = EFadeToBlackStatus.Inactive;
                TheGame.Game.ResetGame();
            });
            try
            {
                Assert.Equal(ECurrentMenu.None, TheGame.Menu);
                Assert.False(Globals.DemoReplayMode);
                // The bound covers the fall, roulette and door: 200 + 900 + 300 = 1400 frames,
                // within 1500.
                Assert.True(TheGame.StepUntil(() => Globals.EndDoorWidth == 0, 1500));
                PlayTests.WalkTo(10);
                TheGame.Press(Buttons.B);
                // In level test mode, leaving through the end door closes the game instead of
                // showing a menu.
                Assert.True(TheGame.StepUntil(() => TheGame.Exiting, 200));
                Assert.True(File.Exists(Path.Combine(folder, "demo.ris")));
                Assert.True(GameInput.RecordedInputState.Count > 100);
                // The B press at the door is recorded as Use.
                Assert.Contains(GameInput.RecordedInputState, state => state.Use);
            }
            finally
            {
                TheGame.ToTitle();
            }
        }
    }
}
