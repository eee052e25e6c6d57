/*
 * Holds the game's sound effects in static fields that LoadSounds fills, so it must run before any
 * play call because the fields stay null until then. GetSoundPanAndVolume turns a source position
 * relative to the camera into a stereo pan and a volume. It fades sources that lie outside the
 * view over a margin, scales the result by the fade-to-black level, and mutes sound while the game
 * is paused or most menus are open. PlayInRectangle and PlayInstanceInRectangle pass those values
 * to playback; the instance variant returns a handle that the caller can adjust or stop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ZenleMex
{
    public static class Sounds
    {
        public static SoundEffect MenuMove;
        public static SoundEffect MenuSelect;
        public static SoundEffect RobotLaser;
        public static SoundEffect EnemyLaser;
        public static SoundEffect Cannon;
        public static SoundEffect Bricks;
        public static SoundEffect Chip;
        public static SoundEffect ChipX10;
        public static SoundEffect Trampoline;
        public static SoundEffect HitCeiling;
        public static SoundEffect HitFloor;
        public static SoundEffect Lever;
        public static SoundEffect Ladder;
        public static SoundEffect DoorOpen;
        public static SoundEffect DoorClose;
        public static SoundEffect Water;
        public static SoundEffectInstance WaterIntance;
        public static SoundEffect EndTrampoline;
        public static SoundEffect EndMonitor;
        public static SoundEffect EndMonitorPoints;
        public static SoundEffect EndDoor;
        public static SoundEffect RobotDamage;
        public static SoundEffect RobotKill;
        public static SoundEffect EnemyKill;
        public static SoundEffect BonusComingOut;
        public static SoundEffect Item;
        public static SoundEffect Battery;
        public static SoundEffect Live;
        public static SoundEffect Submarine;
        public static SoundEffect Helicopter;
        public static SoundEffect Lava;
        public static SoundEffect RAMotor1;
        public static SoundEffect RAMotor2;
        public static SoundEffect Saw;
        public static SoundEffect ScoreCounter;

        /// <summary>
        /// Each field is loaded from its content asset name; a missing asset makes Content.Load
        /// throw, which leaves the later fields unset.
        /// </summary>
        public static void LoadSounds(ContentManager Content)
        {
            MenuMove = Content.Load<SoundEffect>("AZS_MenuMove");
            MenuSelect = Content.Load<SoundEffect>("AZS_MenuSelect");
            RobotLaser = Content.Load<SoundEffect>("[M]artist_a__hvylas");
            EnemyLaser = Content.Load<SoundEffect>("artist_b__btn101");
            Cannon = Content.Load<SoundEffect>("[M]artist_a__mecann");
            Bricks = Content.Load<SoundEffect>("[M]artist_c__small_bits_5");
            Chip = Content.Load<SoundEffect>("AZS_Chip");
            ChipX10 = Content.Load<SoundEffect>("AZS_ChipX10");
            Trampoline = Content.Load<SoundEffect>("artist_d__Boink_v3");
            HitCeiling = Content.Load<SoundEffect>("[M][Ceiling]artist_e__hit_gloop2");
            HitFloor = Content.Load<SoundEffect>("[M][Floor]artist_e__hit_gloop2");
            Lever = Content.Load<SoundEffect>("[M]artist_f__Cardoor_Handle");
            Ladder = Content.Load<SoundEffect>("[M]artist_g__5");
            EndTrampoline = Content.Load<SoundEffect>("[M]artist_h__sound_click2");
            EndMonitor = Content.Load<SoundEffect>("AZS_EndMonitor");
            EndMonitorPoints = Content.Load<SoundEffect>("[M]artist_i__Open_01");
            EndDoor = Content.Load<SoundEffect>("[M]DoorOpen4cs_plus_SS_Cracking");
            
            DoorOpen = Content.Load<SoundEffect>("[M]artist_j__DoorOpen4cs");
            DoorClose = Content.Load<SoundEffect>("[M]artist_j__DoorClose4cs");
            
            Water = Content.Load<SoundEffect>("[M]artist_b__water05");
            RobotDamage = Content.Load<SoundEffect>("AZS_Hurt");
            RobotKill = Content.Load<SoundEffect>("AZS_Dead");
            EnemyKill = Content.Load<SoundEffect>("AZS_EnemyDead");
            BonusComingOut = Content.Load<SoundEffect>("AZS_BonusComingOut");
            Item = Content.Load<SoundEffect>("AZS_Item");
            Battery = Content.Load<SoundEffect>("AZS_Battery");
            Live = Content.Load<SoundEffect>("AZS_Live");
            ScoreCounter = Content.Load<SoundEffect>("AZS_ScoreCounter");

            Submarine = Content.Load<SoundEffect>("SS_Submarine");
            Helicopter = Content.Load<SoundEffect>("SS_Helicopter");
            Lava = Content.Load<SoundEffect>("SS_Lava");
            RAMotor1 = Content.Load<SoundEffect>("SS_RAMotor1");
            RAMotor2 = Content.Load<SoundEffect>("SS_RAMotor2");
            Saw = Content.Load<SoundEffect>("[M]Saw_from_SS_RAMotor1");
        }

        /// <summary>
        /// A rectangle source is positioned by its center point.
        /// </summary>
        public static void GetSoundPanAndVolume(Rectangle SourceRectangle, out float Pan, out float Volume)
        {
            GetSoundPanAndVolume(SourceRectangle.Center, out Pan, out Volume);
        }

        //Returns Pan and Volume based on Source position relative to camera position.
        public static void GetSoundPanAndVolume(Point SourcePoint, out float Pan, out float Volume)
        {
            // Traced: a source at CameraX gives -1, at CameraX + 600 gives 0, and at CameraX +
            // 1200 gives 1; values further out are clamped below.
            Pan = (SourcePoint.X - Globals.CameraX - 600) / 600.0f;

            float HorizontalVolume;

            if (SourcePoint.X < Globals.CameraX)
            {
                // Left of the camera the volume falls linearly across 600 pixels: at CameraX - 300
                // it is 0.5, and beyond CameraX - 600 it goes negative until clamped to 0.
                HorizontalVolume = (SourcePoint.X - (Globals.CameraX - 600)) / 600.0f;
            }
            else if (SourcePoint.X > Globals.CameraX + Constants.ScreenWidth)
            {
                // Past the right screen edge, the same 600-pixel linear fade applies, measured
                // from CameraX + ScreenWidth.
                HorizontalVolume = (Globals.CameraX + Constants.ScreenWidth + 600 - SourcePoint.X) / 600.0f;
            }
            else
            {
                HorizontalVolume = 1.0f;
            }
            
            float VerticalVolume;
            
            if (SourcePoint.Y < Globals.CameraY)
            {
                // Above the camera the distance is measured from a point one ScreenHeight above
                // CameraY and divided by 560; out-of-range results are clamped below.
                VerticalVolume = (SourcePoint.Y - (Globals.CameraY - Constants.ScreenHeight)).Value / 560.0f;

                // With a fixed vertical camera and out-of-camera sounds turned off, sources above
                // are silenced, but only while CameraY is above 0.
                if (Globals.CameraYFixed && !Globals.CameraYFixedOutOfCameraSounds && Globals.CameraY > 0)
                {
                    VerticalVolume = 0.0f;
                }
            }
            else if (SourcePoint.Y > Globals.CameraY + Constants.ScreenHeight)
            {
                VerticalVolume = (Globals.CameraY + Constants.ScreenHeight + Constants.ScreenHeight - SourcePoint.Y).Value / 560.0f;

                // Unlike the case above, sources below are silenced whenever the camera is fixed
                // and out-of-camera sounds are off, whatever CameraY is.
                if (Globals.CameraYFixed && !Globals.CameraYFixedOutOfCameraSounds)
                {
                    VerticalVolume = 0.0f;
                }
            }
            else
            {
                VerticalVolume = 1.0f;
            }

            // Pan is kept within -1 to 1, the range that XNA playback accepts.
            if (Pan > 1.0f)
            {
                Pan = 1.0f;
            }
            if (Pan < -1.0f)
            {
                Pan = -1.0f;
            }
            
            // Both volume factors are clamped to 0..1, so a source beyond the margin gives 0
            // instead of a negative factor.
            if (HorizontalVolume < 0.0f)
            {
                HorizontalVolume = 0.0f;
            }
            if (HorizontalVolume > 1.0f)
            {
                HorizontalVolume = 1.0f;
            }
            
            if (VerticalVolume < 0.0f)
            {
                VerticalVolume = 0.0f;
            }
            if (VerticalVolume > 1.0f)
            {
                VerticalVolume = 1.0f;
            }

            int FadeToBlackLevel;

            // The larger, darker level of the two fades sets the attenuation.
            if (FadeToBlack.FadeToBlackLevel > Globals.InGameFadeToBlackLevel)
            {
                FadeToBlackLevel = FadeToBlack.FadeToBlackLevel;
            }
            else
            {
                FadeToBlackLevel = Globals.InGameFadeToBlackLevel;
            }
            
            // Example: a horizontal factor of 0.5, a vertical factor of 1 and a fade level of 15
            // give 0.5 × 1 × 0.5 = 0.25.
            Volume = HorizontalVolume * VerticalVolume * FadeToBlackVolume(FadeToBlackLevel);

            // Sound stays audible with no menu open or on the game over, level completed and demo
            // ad screens; any other menu, a pause or the end sequence mutes it.
            if (Globals.GamePaused || Globals.EndSequenceMode || (Globals.GameMenu.CurrentMenu != ECurrentMenu.None
                && Globals.GameMenu.CurrentMenu != ECurrentMenu.GameOver
                && Globals.GameMenu.CurrentMenu != ECurrentMenu.LevelCompleted
                && Globals.GameMenu.CurrentMenu != ECurrentMenu.DemoAdAfterDemoLevelCompleted))
            {
                Volume = 0.0f;
            }
        }

        public static void PlayInRectangle(SoundEffect Sound, Rectangle SourceRectangle)
        {
            float Pan, Volume;
            GetSoundPanAndVolume(SourceRectangle, out Pan, out Volume);
            // A silent result skips playback entirely, so sources that are fully out of range
            // never start.
            if (Volume > 0)
            {
                Sound.Play(Volume, 0.0f, Pan);
            }
        }

        public static SoundEffectInstance PlayInstanceInRectangle(SoundEffect Sound, Rectangle SourceRectangle)
        {
            float Pan, Volume;
            GetSoundPanAndVolume(SourceRectangle, out Pan, out Volume);

            // Unlike PlayInRectangle, the instance is created and started even at zero volume, so
            // the caller can still change its volume or pan later through the returned instance.
            var SoundInstance = Sound.CreateInstance();
            SoundInstance.Volume = Volume;
            SoundInstance.Pan = Pan;
            SoundInstance.Play();

            return SoundInstance;
        }

        public static float FadeToBlackVolume(int FadeToBlackLevel)
        {
            // Level 0 gives full volume, 15 gives 0.5, and 30 or more gives 0; a negative level
            // would exceed 1 and is clamped.
            float Volume = 1.0f - FadeToBlackLevel / 30.0f;
            if (Volume < 0.0f)
            {
                Volume = 0.0f;
            }
            if (Volume > 1.0f)
            {
                Volume = 1.0f;
            }
            return Volume;
        }
    }
}
