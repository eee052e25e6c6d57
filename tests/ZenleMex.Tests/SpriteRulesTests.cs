/*
 * Places blocks and sprites on levels made by PlayTests' helpers, runs frames, and checks how
 * sprites meet walls, floors, ledges, spikes, the robot and each other. Sprites are looked up by
 * code once the level is running, and their positions are compared in 40-pixel block units. The
 * last test makes two round trips through the boss section's door.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>How sprites meet blocks, the robot and each other while a level runs.</summary>
    public class SpriteRulesTests
    {
        static CGameSprite Find(ESpriteCode code)
        {
            // First throws when no sprite has the code, which fails the test.
            return Globals.LevelSprites.First(sprite => sprite.Code == code);
        }

        [Fact]
        public void TheRobotLaserStopsAtAWall()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s);
            // A wall at column 7, rows 9 to 11, stands between the robot at column 4 and the tank
            // at column 10.
            s.Fill(7, 9, 7, 11, EBlockCode.Block);
            s.Sprite(10, 11, ESpriteCode.Tank);
            TheGame.Play(level);
            CGameSprite tank = Find(ESpriteCode.Tank);
            TheGame.Do(() => Globals.Robot.HasLaser = true);
            PlayTests.WalkTo(4);
            TheGame.Press(Buttons.X);
            TheGame.Step(40);
            Assert.False(tank.IsDead);
            // No robot laser may have its left edge past pixel 280, the left edge of the wall's
            // column.
            Assert.DoesNotContain(Globals.LevelSprites, sprite => sprite.Code == ESpriteCode.RobotLaser && sprite.Rectangle.X > 7 * 40);
        }

        [Fact]
        public void ALavaDropLandsOnTheFloor()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s);
            TheGame.Play(level);
            // A clone is placed so the level does not hold the template sprite.
            CGameSprite drop = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.LavaDrop).Clone();
            // Column 8, row 2: pixel (320, 80), well above the floor top at pixel 480.
            TheGame.Do(() => { drop.Rectangle.X = 8 * 40; drop.Rectangle.Y = 2 * 40; Globals.LevelSprites.Add(drop); });
            // Steps until the drop is removed or sinks below the floor top; the asserts check
            // which one happened.
            TheGame.StepUntil(() => !Globals.LevelSprites.Contains(drop) || drop.Rectangle.Bottom > 12 * 40, 200);
            Assert.True(drop.Rectangle.Bottom <= 12 * 40);
            Assert.DoesNotContain(drop, Globals.LevelSprites);
        }

        [Fact]
        public void ATankCrossesItsFloorAndTurnsBackAtTheLedge()
        {
            var level = new LevelWriter("A");
            SectionWriter s = level.Section("S1", 30, 14);
            // The floor runs only through column 16, so its ledge is at pixel 17 * 40 = 680. The
            // tank starts at column 6, moving right.
            s.Fill(0, 12, 16, 13, EBlockCode.Block);
            s.Door(1, 10, EBlockCode.Door, "A", "");
            s.Sprite(6, 11, ESpriteCode.Tank, hv: 1);
            TheGame.Play(level);
            CGameSprite tank = Find(ESpriteCode.Tank);
            int y = tank.Rectangle.Y, right = 0;
            // 40 rounds of 10 frames, keeping the tank's furthest right edge.
            for (int i = 0; i < 40; i++)
            {
                TheGame.Step(10);
                right = System.Math.Max(right, tank.Rectangle.Right);
            }
            Assert.True(right > 15 * 40);
            // The tank gets past column 15 but never more than 4 pixels beyond the ledge, and its
            // unchanged Y shows that it did not fall.
            Assert.True(right <= 17 * 40 + 4);
            Assert.Equal(y, tank.Rectangle.Y);
            Assert.True(TheGame.StepUntil(() => tank.HorizontalVelocity < 0, 200));
        }

        [Fact]
        public void ThePlatformTheRobotRidesUpTurnsBackAtTopSpikes()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s);
            // The path runs up column 8 from row 10 to row 2. The inactive platform starts at row
            // 10 moving up, and spikes hang in row 1 over columns 7 to 9.
            s.Fill(8, 2, 8, 10, EBlockCode.MobilePlatformPath1);
            s.Sprite(8, 10, ESpriteCode.MobilePlatform, vv: -1, active: false);
            s.Fill(7, 1, 9, 1, EBlockCode.SpikesTop);
            TheGame.Play(level);
            CGameSprite platform = Find(ESpriteCode.MobilePlatform);
            // The robot is dropped at pixel (322, 244), above the platform, with 3 batteries, so
            // that a spike hit shows as fewer batteries.
            TheGame.Do(() => { Globals.Robot.Batteries = 3; Globals.Robot.Position.X = 8 * 40 + 2; Globals.Robot.Position.Y = 8 * 40 - 76; });
            Assert.True(TheGame.StepUntil(() => platform.Active, 60));
            Assert.True(TheGame.StepUntil(() => Globals.Robot.Batteries < 3, 600));
            int top = platform.Rectangle.Y;
            TheGame.Step(120);
            // After the hit, the platform moves back down from the top it had reached.
            Assert.True(platform.Rectangle.Y > top);
        }

        [Fact]
        public void TheInvulnerabilityBonusKillsOnlyTheEnemiesTheRobotTouches()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s);
            // The near tank starts at column 4 (pixel 160) moving left toward the robot; the far
            // one sits at column 20 (pixel 800), matching the X filters below.
            s.Sprite(4, 11, ESpriteCode.Tank, hv: -1);
            s.Sprite(20, 11, ESpriteCode.Tank);
            TheGame.Play(level);
            CGameSprite near = Globals.LevelSprites.First(sprite => sprite.Code == ESpriteCode.Tank && sprite.Rectangle.X < 200);
            CGameSprite far = Globals.LevelSprites.First(sprite => sprite.Code == ESpriteCode.Tank && sprite.Rectangle.X > 600);
            // The bonus invulnerability lasts 1000 frames, far longer than the 200 frames waited.
            TheGame.Do(() => { Globals.Robot.Invulnerable = EInvulnerable.YesBonus; Globals.Robot.InvulnerableFrames = 1000; });
            Assert.True(TheGame.StepUntil(() => near.IsDead, 200));
            Assert.False(far.IsDead);
        }

        [Fact]
        public void LeavingAndComingBackToTheBossSectionKeepsTheGameRunning()
        {
            LevelWriter level = PlayTests.Flat(out SectionWriter s1);
            // Door D1 at column 4 leads to B1 in the boss section, which leads back.
            s1.Door(4, 10, EBlockCode.Door, "D1", "B1");
            SectionWriter boss = level.Section("Boss", 30, 14);
            boss.Fill(0, 12, 29, 13, EBlockCode.Block);
            boss.Door(2, 10, EBlockCode.Door, "B1", "D1");
            boss.Sprite(14, 9, ESpriteCode.RoboticArmBase);
            TheGame.Play(level);
            // Two round trips. Each entry must mark the section as having the bad robot, and the
            // second entry checks that returning works.
            for (int visit = 0; visit < 2; visit++)
            {
                PlayTests.WalkTo(4);
                PlayTests.UseDoor();
                Assert.True(Globals.LevelSectionHasBadRobot);
                TheGame.Step(60);
                PlayTests.UseDoor();
            }
            // Further frames after the last return; any exception on the game thread is rethrown
            // here and fails the test.
            TheGame.Step(10);
        }
    }
}
