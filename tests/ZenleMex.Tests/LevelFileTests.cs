using System.IO;
using System.Linq;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>LoadLevelFromFile: every field read in order, and what each block or sprite record makes.</summary>
    public class LevelFileTests
    {
        [Fact]
        public void ALevelFileIsReadFieldByFieldIntoBlocksAndSprites()
        {
            // The starting door "A" and the green lever state are stored in the level header.
            var level = new LevelWriter("A", leverGreenOn: true);
            SectionWriter s = level.Section("S1", 30, 14, ESectionColor.Blue, darkness: true);
            // Blocks are indexed [layer, x, y]; doors and question blocks are on layer 1.
            s.Door(1, 10, EBlockCode.Door, "A", "");
            s.Block(2, 3, EBlockCode.LaserHorizontalLeftRed);
            s.Block(7, 3, EBlockCode.LaserHorizontalRightRed);
            s.Block(10, 1, EBlockCode.LaserVerticalTopGreen);
            s.Block(10, 5, EBlockCode.LaserVerticalBottomGreen);
            s.Saw(15, 5, 180, 2.5, 3);
            s.SpikesBall(18, 5, 90, -1, 60);
            s.Block(20, 6, EBlockCode.FallingBlockFloor);
            s.QuestionBlock(22, 6, ESpriteCode.BonusLives, goRight: false);
            s.SaveDoor(25, 9, "SV");
            s.InfoMonitor(27, 10, EInfoPanelBitmap.InfoPanel_Levers);
            s.LavaAnimation(3, 13, isRefuelPoint: true);
            s.Sprite(4, 4, ESpriteCode.Gear);
            s.Sprite(5, 4, ESpriteCode.Gear);
            s.Spotlight(12, 0, ESpriteCode.SpotlightTop, 30, 1.5);
            s.Sprite(29, 13, ESpriteCode.Chip);
            SectionWriter s2 = level.Section("S2", 31, 15);
            s2.Door(4, 4, EBlockCode.Door, "B", "A");

            // A fixed temp path, overwritten on every run.
            string path = Path.Combine(Path.GetTempPath(), "zenlemex-level-file.lvl");
            level.Save(path);
            TheGame.Do(() => TheGame.Game.LoadLevelFromFile(path));

            Assert.Equal("A", Globals.LevelStartingDoor);
            Assert.True(Globals.LeverGreenOn);
            Assert.False(Globals.LeverRedOn);
            Assert.Equal(2, Globals.LevelSections.Count);
            CLevelSection section = Globals.LevelSections[0];
            Assert.Equal(ESectionColor.Blue, section.Color);
            Assert.True(section.Darkness);
            var sprites = section.Sprites;

            // Beams fill the cells between a pair of emitters.
            Assert.Equal(new[] { 3, 4, 5, 6 }, sprites.Where(p => p.Code == ESpriteCode.LaserHorizontalRed).Select(p => Globals.Pixel2BlockX(p.Rectangle.Center.X)).OrderBy(x => x));
            // The top emitter is in row 1 and the bottom one in row 5, so the beams fill rows 2 to
            // 4.
            Assert.Equal(new[] { 2, 3, 4 }, sprites.Where(p => p.Code == ESpriteCode.LaserVerticalGreen).Select(p => Globals.Pixel2BlockY(p.Rectangle.Center.Y)).OrderBy(y => y));

            // A saw chain has one saw per link, spaced by its width plus 10; the ball has the radius given.
            var saws = sprites.Where(p => p.Code == ESpriteCode.Saw).ToList();
            // Three links spaced 26 apart give radii 0, 26 and 52.
            Assert.Equal(new double[] { 0, 26, 52 }, saws.Select(p => (double)p.Radius).OrderBy(r => r));
            // The 180 written is read back as an Angle of 90.
            Assert.All(saws, saw => { Assert.Equal(90, saw.Angle); Assert.Equal(2.5, saw.AngleVelocity); });
            CGameSprite ball = sprites.Single(p => p.Code == ESpriteCode.CircularSpikesBall);
            Assert.Equal(60, ball.Radius);
            Assert.Equal(0, ball.Angle);

            // The falling floor sprite keeps a reference to the very block it came from.
            Assert.Same(section.Blocks[1, 20, 6], sprites.Single(p => p.Code == ESpriteCode.FallingBlockFloor).SourceBlock);
            Assert.Equal(ESpriteCode.BonusLives, section.Blocks[1, 22, 6].BonusCode);
            Assert.False(section.Blocks[1, 22, 6].BonusGoRight);

            CGameBlock save = section.Blocks[1, 25, 9];
            Assert.True(save.IsSaveDoor);
            Assert.Equal("SV", save.DoorDestination);
            Assert.False(section.Blocks[1, 1, 10].IsSaveDoor);
            // Lava blocks are on layer 0, not layer 1 like doors.
            Assert.True(section.Blocks[0, 3, 13].IsRefuelPoint);

            Assert.Equal(EInfoPanelBitmap.InfoPanel_Levers, sprites.Single(p => p.Code == ESpriteCode.InfoMonitor).InfoPanelBitmap);
            // Neighbouring gears turn opposite ways.
            Assert.Single(sprites, p => p.Code == ESpriteCode.GearInverse);
            Assert.Single(sprites, p => p.Code == ESpriteCode.Gear);
            CGameSprite light = section.IlluminationSprites.Single(p => p.Code == ESpriteCode.SpotlightLight);
            Assert.Equal(30, light.Angle);
            Assert.Equal(1.5, light.AngleVelocity);
            // The last record of the section is still read in step.
            Assert.Single(sprites, p => p.Code == ESpriteCode.Chip);
            // Dimension 1 is the width: 31 here, against 30 for the first section.
            Assert.Equal(31, Globals.LevelSections[1].Blocks.GetLength(1));
            Assert.Equal("B", Globals.LevelSections[1].Blocks[1, 4, 4].DoorName);
            TheGame.ToTitle();
        }
    }
}
