/*
 * Builds small levels with LevelWriter and SectionWriter, starts them through TheGame.Play, drives
 * the robot with the virtual stick and buttons, and checks walking, chips, jumps, doors, save
 * doors, death, game over, the pause menu and pad rumble. Blocks are 40 pixels wide, which is how
 * the helpers turn columns into pixels. Flat, WalkTo and UseDoor are also used by the sprite
 * tests. Tests that change shared options set them back before they end.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>Playing small levels of the tests' own with the virtual pad.</summary>
    public class PlayTests
    {
        /// <summary>A 30 x 14 section with a floor on rows 12 and 13 and the starting door at column 1.</summary>
        internal static LevelWriter Flat(out SectionWriter section, int width = 30)
        {
            var level = new LevelWriter("A");
            section = level.Section("S1", width, 14);
            // The floor covers every column, 0 to width - 1, in rows 12 and 13; row 11 is the free
            // row above it, where the tests place sprites.
            section.Fill(0, 12, width - 1, 13, EBlockCode.Block);
            section.Door(1, 10, EBlockCode.Door, "A", "");
            return level;
        }

        static int RobotX { get { return Globals.Robot.Rectangle.X; } }

        /// <summary>Walks the robot until it stands still over the block column: fast, then slowly.</summary>
        internal static void WalkTo(int blockX)
        {
            // The centre of the block column in pixels, e.g. column 5 gives 5 * 40 + 20 = 220.
            int target = blockX * 40 + 20;
            // Two passes: the full stick until the robot is within 80 pixels, then a 0.4 stick
            // until it is within 2. A pass is skipped if the robot is already that close. Each
            // pass releases the stick and waits 30 frames so the robot has stopped before the next
            // check.
            foreach (var (stick, near) in new[] { (1f, 80), (0.4f, 2) })
            {
                if (System.Math.Abs(Globals.Robot.Rectangle.Center.X - target) <= near)
                    continue;
                TheGame.Stick(Globals.Robot.Rectangle.Center.X < target ? stick : -stick);
                // The test fails if the robot does not get close enough within 900 frames.
                Assert.True(TheGame.StepUntil(() => System.Math.Abs(Globals.Robot.Rectangle.Center.X - target) <= near, 900));
                TheGame.Stick(0);
                TheGame.Step(30);
            }
        }

        /// <summary>Goes through the door the robot stands at and waits for the fade to end.</summary>
        internal static void UseDoor()
        {
            // The robot must see B released since its last door before a new press counts.
            TheGame.Step(1);
            TheGame.Press(Buttons.B);
            // This waits on the in-game fade, not the menu fade that FinishFade waits on.
            Assert.True(TheGame.StepUntil(() => Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.Inactive, 300));
        }

        /// <summary>
        /// The section whose block array is the one now in use, matched by reference.
        /// </summary>
        static CLevelSection Section { get { return Globals.LevelSections.First(section => section.Blocks == Globals.LevelBlocks); } }

        [Fact]
        public void TheRobotWalksPicksUpChipsAndJumps()
        {
            LevelWriter level = Flat(out SectionWriter s);
            // Chips go on row 11 in columns 4 to 7, in the robot's path, so a run of 80 frames at
            // full stick collects all four.
            for (int x = 4; x <= 7; x++)
                s.Sprite(x, 11, ESpriteCode.Chip);
            TheGame.Play(level);
            int startX = RobotX;
            TheGame.Stick(1);
            TheGame.Step(80);
            TheGame.Stick(0);
            Assert.True(RobotX > startX + 200);
            Assert.Equal(4, Globals.GameData.Chips);
            Assert.True(Globals.GameData.Score > 0);

            // Lets the robot settle on the floor before its resting height is recorded.
            TheGame.Step(30);
            int floorY = Globals.Robot.Rectangle.Y;
            TheGame.Hold(Buttons.A, true);
            TheGame.Step(10);
            // Y grows downward, so 10 frames of holding A must lift the robot more than 20 pixels.
            Assert.True(Globals.Robot.Rectangle.Y < floorY - 20);
            TheGame.Hold(Buttons.A, false);
            TheGame.Step(120);
            Assert.Equal(floorY, Globals.Robot.Rectangle.Y);
        }
    

        [Fact]
        public void DoorsLeadBetweenSectionsAndASaveDoorIsWhereTheRobotComesBackAfterDying()
        {
            LevelWriter level = Flat(out SectionWriter s1);
            // D1 leads to D2 in section S2, and D2 leads back to D1.
            s1.Door(5, 10, EBlockCode.Door, "D1", "D2");
            s1.SaveDoor(9, 10, "SV");
            // Removing the floor at columns 14 and 15 leaves a pit to the right of the save door
            // at column 9.
            s1.Fill(14, 12, 15, 13, EBlockCode.None);
            SectionWriter s2 = level.Section("S2", 30, 14);
            s2.Fill(0, 12, 29, 13, EBlockCode.Block);
            s2.Door(3, 10, EBlockCode.Door, "D2", "D1");
            TheGame.Play(level);
            Assert.Equal("S1", Section.Name);

            WalkTo(5);
            UseDoor();
            Assert.Equal("S2", Section.Name);
            Assert.Equal(3, Globals.Pixel2BlockX(Globals.Robot.Rectangle.Center.X));
            UseDoor();
            Assert.Equal("S1", Section.Name);

            WalkTo(9);
            UseDoor();
            // Using the save door makes it the door the level starts from.
            Assert.Equal("SV", Globals.LevelStartingDoor);

            // Into the pit: a life is lost and the level starts again at the save door.
            int lives = Globals.GameData.Lives;
            TheGame.Stick(1);
            Assert.True(TheGame.StepUntil(() => TheGame.Menu == ECurrentMenu.LevelIntroScreen, 900));
            TheGame.Stick(0);
            Assert.Equal(lives - 1, Globals.GameData.Lives);
            TheGame.FinishFade();
            // After the fade, A leaves the level intro screen, and a second fade brings the robot
            // back into play.
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.None, TheGame.Menu);
            Assert.Equal(9, Globals.Pixel2BlockX(Globals.Robot.Rectangle.Center.X));
        }

        [Fact]
        public void TheLastLifeEndsInTheGameOverMenuWithTheSlotReset()
        {
            LevelWriter level = Flat(out SectionWriter s);
            s.Fill(6, 12, 7, 13, EBlockCode.None);
            // With one life, a single fall ends the game.
            var game = new CGameData { World = 1, Stage = 2, Lives = 1, Score = 1234 };
            TheGame.Play(level, game);
            TheGame.Stick(1);
            Assert.True(TheGame.StepUntil(() => TheGame.Menu == ECurrentMenu.GameOver, 900));
            TheGame.Stick(0);
            // The menu shows the game as it ended; the slot itself starts over.
            Assert.Equal(1234, Globals.GameData.Score);
            Assert.Equal(0, Globals.GameData.Lives);
            // The object passed to Play now differs from Globals.GameData: its score, lives and
            // stage are back at 0, 3 and 1.
            Assert.Equal(0, game.Score);
            Assert.Equal(3, game.Lives);
            Assert.Equal(1, game.Stage);
            TheGame.Press(Buttons.B);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
        }

        [Fact]
        public void ThePauseMenuContinuesAndItsExitRollsTheSlotBack()
        {
            // The slot is set on the game thread with a known score of 100, so the rollback can be
            // checked.
            TheGame.Do(() => Globals.SavedGames[0] = new CGameData { World = 1, Stage = 1, Score = 100 });
            CGameData slot = Globals.SavedGames[0];
            LevelWriter level = Flat(out SectionWriter s);
            s.Sprite(4, 11, ESpriteCode.Chip);
            // The slot object itself is played, so the chip's points are added to it.
            TheGame.Play(level, slot);
            TheGame.Press(Buttons.Start);
            Assert.Equal(ECurrentMenu.InGame, TheGame.Menu);
            Assert.True(Globals.GamePaused);
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.None, TheGame.Menu);
            Assert.False(Globals.GamePaused);

            WalkTo(4);
            Assert.True(Globals.GameData.Score > 100);
            TheGame.Press(Buttons.Start);
            // Continue, Unlock Full Game (trial), Options, Exit.
            TheGame.Press(Buttons.DPadUp);
            // From Continue, up wraps to Exit. The first A opens the exit confirmation and the
            // second confirms it.
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.InGameExit, TheGame.Menu);
            TheGame.Press(Buttons.A);
            TheGame.FinishFade();
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
            // Slot 0 reads 100 again, so the points from the chip are dropped on exit.
            Assert.Equal(100, Globals.SavedGames[0].Score);
        }

        [Fact]
        public void DamageAndDeathVibrateThePadWhenVibrationIsOn()
        {
            LevelWriter level = Flat(out SectionWriter s);
            // The spikes replace the floor's top row at columns 5 and 6.
            s.Fill(5, 12, 6, 12, EBlockCode.SpikesBottom);
            TheGame.Play(level);
            // With two batteries, the spike hit leaves one instead of killing the robot.
            TheGame.Do(() => { Globals.GameOptions.VibrationEnabled = true; Globals.Robot.Batteries = 2; });
            TheGame.Stick(1);
            Assert.True(TheGame.StepUntil(() => Globals.Robot.Batteries == 1, 300));
            TheGame.Stick(0);
            TheGame.Step(2);
            // A hit runs only the low-frequency motor at full strength, and it has stopped 20
            // frames later.
            Assert.Equal(ushort.MaxValue, Stubs.VirtualGamePad.LowFrequencyRumble);
            Assert.Equal(0, Stubs.VirtualGamePad.HighFrequencyRumble);
            TheGame.Step(20);
            Assert.Equal(0, Stubs.VirtualGamePad.LowFrequencyRumble);

            TheGame.Do(() => Globals.Robot.Kill());
            TheGame.Step(2);
            Assert.Equal(ushort.MaxValue, Stubs.VirtualGamePad.LowFrequencyRumble);
            // A death runs both motors.
            Assert.True(Stubs.VirtualGamePad.HighFrequencyRumble > 30000);

            // Switched off, a hit does not reach the pad.
            TheGame.Play(level);
            // The low rumble is zeroed before the direct hit, so a leftover value from the kill
            // cannot pass for a new rumble.
            TheGame.Do(() => { Globals.GameOptions.VibrationEnabled = false; Stubs.VirtualGamePad.LowFrequencyRumble = 0; Globals.Robot.Damage(); });
            TheGame.Step(2);
            Assert.Equal(0, Stubs.VirtualGamePad.LowFrequencyRumble);
            // Switches vibration back on, matching the seeded options.
            TheGame.Do(() => Globals.GameOptions.VibrationEnabled = true);
        }
    }
}
