/*
 * Holds one game's progress: frames played, gamertag, world and stage, lives, chips, score and
 * whether the game was completed. The setters cap lives at 99, turn 100 chips into an extra life
 * with a sound, and keep the score between 0 and 99999999. Clone makes a shallow copy, which is
 * independent here because every field is a value type or an immutable string.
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
   public class CGameData : ICloneable
   {
      public int TotalFramesPlayed;
      public String Gamertag = "";
      public int World = 1;
      public int Stage = 1;
      private int PLives = Constants.StartingLives;
      public bool GameCompleted;
      private int PChips;

      public int Lives
      {
         get
         {
            return PLives;
         }
         set
         {
            PLives = value;
            if (PLives > 99)
            {
               PLives = 99;
            }
         }
      }

      public int Chips
      {
         get
         {
            return PChips;
         }
         set
         {
            PChips = value;
            // Example: 98 chips plus 3 gives 101, which is stored as 1 and adds one life through
            // Lives, so that setter's 99 cap still applies. The sound reads Globals.Robot, so it
            // must be set before chips overflow.
            if (PChips > 99)
            {
               PChips -= 100;
               Lives++;
               Sounds.PlayInRectangle(Sounds.Live, Globals.Robot.Rectangle);
            }
         }
      }

		private int PScore;
      public int Score
      {
         get
         {
            return PScore;
         }
         set
         {
            PScore = value;
            if (PScore > 99999999) PScore = 99999999;
            else if (PScore < 0) PScore = 0;
         }
      }

      public object Clone()
      {
         return this.MemberwiseClone();
      }
   }
}
