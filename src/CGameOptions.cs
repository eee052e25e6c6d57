/*
 * Stores vibration and volume settings and turns each bar count into a playback volume: the base
 * volume times bars over TotalVolumeBars. For example, 15 of 30 bars gives 0.25 for effects and
 * 0.175 for music.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZenleMex
{
   [Serializable()]
   public class CGameOptions
   {
      public bool VibrationEnabled = true;
      public int SoundVolumeBars = Constants.TotalVolumeBars;
      public int MusicVolumeBars = Constants.TotalVolumeBars;
      
      public float SoundVolumeFactor
      {
         get
         {
            return Constants.SoundEffectBaseVolume * ((float) SoundVolumeBars / Constants.TotalVolumeBars);
         }
      }

      public float MusicVolumeFactor
      {
         get
         {
            // The float base is multiplied first, so the division that follows is done in float
            // and is not truncated.
            return Constants.MediaPlayerBaseVolume * MusicVolumeBars / Constants.TotalVolumeBars;
         }
      }
   }
}
