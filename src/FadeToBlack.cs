/*
 * Runs a full-screen black overlay and a music-volume fade, both driven by one frame counter.
 * StartFadeIn or StartFadeOut sets the shared static state, Update must be called once per frame
 * to step FadeToBlackLevel, and Draw turns that level into overlay alpha. A fade-in climbs to full
 * black, holds for Constants.FadeToBlackFramesWait frames, then turns into a fade-out. The stored
 * action runs when the level comes back down to Constants.FadeToBlackFramesLength.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

namespace ZenleMex
{
    static class FadeToBlack
    {
        public static EFadeToBlackStatus FadeToBlackStatus = EFadeToBlackStatus.Inactive;

        public delegate void DAction();

        public static int FadeToBlackLevel = 0;

        private static bool DoFadeOut = false;

        /// <summary>
        /// Holds the callback for the current fade. StartFadeIn and StartFadeOut both reset it, so
        /// handlers added through ActionEvent before either call are dropped.
        /// </summary>
        private static DAction action;

        public static event DAction ActionEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                action += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                action -= value;
            }
        }


        public static void Draw(SpriteBatch MySpriteBatch)
        {
            if (FadeToBlackStatus != EFadeToBlackStatus.Inactive)
            {
                // With a length of 60 frames, level 30 gives 30*255/60 = 127. During the hold
                // phase the level exceeds the length, hence the clamp at 255.
                int FadeToBlackAlpha = FadeToBlackLevel * 255 / Constants.FadeToBlackFramesLength;
                if (FadeToBlackAlpha > 255)
                    FadeToBlackAlpha = 255;

                MySpriteBatch.Draw(Textures.Black, new Rectangle(0, 0, Constants.ScreenWidth, 600), null, new Color((byte)0, (byte)0, (byte)0, Convert.ToByte(FadeToBlackAlpha)), 0, new Vector2(0, 0), SpriteEffects.None, 0);
            }
        }


        public static void Update()
        {
            if (FadeToBlackStatus == EFadeToBlackStatus.FadeOut)
            {
                // Reached either straight after the hold or on the first Update after
                // StartFadeOut. Without DoFadeOut the overlay is switched off at once, from full
                // black, after the action runs. With DoFadeOut the action runs and the level keeps
                // falling to 0.
                if (FadeToBlackLevel == Constants.FadeToBlackFramesLength)
                {
                    if (!DoFadeOut)
                    {
                        FadeToBlackStatus = EFadeToBlackStatus.Inactive; 
                        FadeToBlackLevel = 0;
                        if (action != null)
                            action();
                        action = null;
                        return;
                    }
                    else
                    {
                        if (action != null)
                            action();
                        action = null;
                    }
                }
                FadeToBlackLevel--;

                // Music volume follows the same level, scaled by the player's music volume option.
                MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor * Sounds.FadeToBlackVolume(FadeToBlackLevel);

                if (FadeToBlackLevel == 0)
                {
                    FadeToBlackStatus = EFadeToBlackStatus.Inactive;

                }
            }

            if (FadeToBlackStatus == EFadeToBlackStatus.FadeIn)
            {
                FadeToBlackLevel++;
                MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor * Sounds.FadeToBlackVolume(FadeToBlackLevel);
                if (FadeToBlackLevel == Constants.FadeToBlackFramesLength + Constants.FadeToBlackFramesWait)
                {
                    FadeToBlackStatus = EFadeToBlackStatus.FadeOut;

                }
            }
        }

        public static void StartFadeIn(DAction ActionMethod, bool FadeOut)
        {
            // Replaces any pending callback. FadeOut chooses whether the screen fades back from
            // black after ActionMethod runs or is cleared at once.
            FadeToBlackLevel = 0;
            DoFadeOut = FadeOut;
            action = null;
            action += ActionMethod;
            FadeToBlackStatus = EFadeToBlackStatus.FadeIn;
        }

        public static void StartFadeOut()
        {
            // Starts at full black with no callback, so the first Update finds no action to run
            // and begins decreasing.
            FadeToBlackLevel = Constants.FadeToBlackFramesLength;
            DoFadeOut = true;
            action = null;
            FadeToBlackStatus = EFadeToBlackStatus.FadeOut;
        }
    }

}
