/*
 * Groups a saved level's state: its starting door name, the light bulb and three lever flags, its
 * sections and the inventory sprites.
 */
using System;
using System.Collections.Generic;

namespace ZenleMex
{
   public class CSavedLevel
   {
      public String LevelStartingDoor;
      public bool HasLightBulb;
      public bool LeverRedOn;
      public bool LeverGreenOn;
      public bool LeverYellowOn;
      public List<CLevelSection> LevelSections = new List<CLevelSection>();
      public List<CGameSprite> Inventory = new List<CGameSprite>();
   }
}
