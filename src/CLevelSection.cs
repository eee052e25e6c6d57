/*
 * Represents one section of a level as a three-dimensional block grid indexed by layer, X and Y,
 * together with sprite lists and display settings such as colour, darkness, camera behaviour,
 * background and song. DeepCopy builds a copy whose blocks and sprites are the objects returned by
 * their Clone methods, so changes to those in the copy do not reach the source section. Links that
 * cross lists, from a submarine light to its submarine, are rebuilt in the copy so that they point
 * at cloned objects rather than the source ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZenleMex
{
   public class CLevelSection
   {
      public String Name;
      public CGameBlock[,,] Blocks;
      public List<CGameSprite> Sprites = new List<CGameSprite>();
      /// <summary>
      /// Holds the entries of Sprites that are mobile platforms. In a deep copy it refers to the
      /// same cloned objects as the copy's Sprites list.
      /// </summary>
      public List<CGameSprite> MobilePlatformSprites = new List<CGameSprite>();
      public List<CGameSprite> IlluminationSprites = new List<CGameSprite>();

      private ESectionColor PColor;
      public ESectionColor Color
      {
         get
         {
            return PColor;
         }
         set
         {
            PColor = value;
         }
      }

      private bool PDarkness;
      public bool Darkness
      {
         get
         {
            return PDarkness;
         }
         set
         {
            PDarkness = value;
         }
      }

      /// <summary>
      /// Both camera flags default to true for a new section.
      /// </summary>
      private bool PCameraYFixed = true;
      public bool CameraYFixed
      {
         get
         {
            return PCameraYFixed;
         }
         set
         {
            PCameraYFixed = value;
         }
      }

      private bool PCameraYFixedOutOfCameraSounds = true;
      public bool CameraYFixedOutOfCameraSounds
      {
         get
         {
            return PCameraYFixedOutOfCameraSounds;
         }
         set
         {
            PCameraYFixedOutOfCameraSounds = value;
         }
      }

      private EBackground PBackground;
      public EBackground Background
      {
         get
         {
            return PBackground;
         }
         set
         {
            PBackground = value;
         }
      }

      private bool PBackgroundAlternativeClouds;
      public bool BackgroundAlternativeClouds
      {
         get
         {
            return PBackgroundAlternativeClouds;
         }
         set
         {
            PBackgroundAlternativeClouds = value;
         }
      }

      private EGameSong PSong = EGameSong.Underground_RockPop;
      public EGameSong Song
      {
         get
         {
            return PSong;
         }
         set
         {
            PSong = value;
         }
      }

      /// <summary>
      /// DeepCopy does not reassign this field, so the copy shares this array with the source.
      /// </summary>
      public CGameSprite[,] EditorSprites;
      public CLevelSection DeepCopy()
      {
         int TLayerIndex, TXIndex, TYIndex;
         // MemberwiseClone copies every field, including Name, the settings and EditorSprites by
         // reference. The lines below then replace Blocks and the three sprite lists with new
         // ones.
         CLevelSection TLevelSection = (CLevelSection)MemberwiseClone();
         // GetUpperBound returns the last index, so adding one gives each dimension's length; a 4
         // by 30 by 14 grid has upper bounds 3, 29 and 13.
         TLevelSection.Blocks = new CGameBlock[Blocks.GetUpperBound(0) + 1, Blocks.GetUpperBound(1) + 1, Blocks.GetUpperBound(2) + 1];
         for (TLayerIndex = 0; TLayerIndex <= Blocks.GetUpperBound(0); TLayerIndex++)
         {
            for (TXIndex = 0; TXIndex <= Blocks.GetUpperBound(1); TXIndex++)
            {
               for (TYIndex = 0; TYIndex <= Blocks.GetUpperBound(2); TYIndex++)
               {
                  // Empty cells stay null, and each filled cell receives its block's own clone.
                  if (Blocks[TLayerIndex, TXIndex, TYIndex] != null)
                  {
                     TLevelSection.Blocks[TLayerIndex, TXIndex, TYIndex] = (CGameBlock)Blocks[TLayerIndex, TXIndex, TYIndex].Clone();
                  }
                  else
                  {
                     TLevelSection.Blocks[TLayerIndex, TXIndex, TYIndex] = null;
                  }
               }
            }
         }

         TLevelSection.Sprites = new List<CGameSprite>();
         TLevelSection.MobilePlatformSprites = new List<CGameSprite>();
         // Records each submarine with its clone so the later loop can relink lights.
         // SOriginalAndClonedSprite is a struct, so adding the reused local to the list stores a
         // copy of it.
         List<SOriginalAndClonedSprite> TOriginalAndClonedSprites = new List<SOriginalAndClonedSprite>();
         CGameSprite TSprite; SOriginalAndClonedSprite TOriginalAndClonedSprite;
         foreach (CGameSprite TOriginalSprite in Sprites)
         {
            // Sprites flagged IsShot are left out of the copy.
            if (!TOriginalSprite.IsShot)
            {
               TSprite = (CGameSprite)TOriginalSprite.Clone();
               TLevelSection.Sprites.Add(TSprite);
               if (TOriginalSprite.Code == ESpriteCode.Submarine)
               {
                  TOriginalAndClonedSprite.Original = TOriginalSprite;
                  TOriginalAndClonedSprite.Cloned = TSprite;
                  TOriginalAndClonedSprites.Add(TOriginalAndClonedSprite);
               }
            }

            // Relies on this platform's clone being the item just appended to the copy's Sprites,
            // so MobilePlatformSprites points at the cloned platform.
            if (TOriginalSprite.Code == ESpriteCode.MobilePlatform)
            {
               TLevelSection.MobilePlatformSprites.Add(TLevelSection.Sprites.Last());
            }
         }

         TLevelSection.IlluminationSprites = new List<CGameSprite>();
         CGameSprite TIlluminationSprite;
         foreach (CGameSprite TOriginalIlluminationSprite in IlluminationSprites)
         {
            if (!TOriginalIlluminationSprite.IsShot)
            {
               TIlluminationSprite = (CGameSprite)TOriginalIlluminationSprite.Clone();
               TLevelSection.IlluminationSprites.Add(TIlluminationSprite);
               // A cloned light would otherwise still reference the source submarine. The search
               // below finds the matching clone by reference equality with the original and swaps
               // it in; with no match, the light keeps whatever SourceSprite its Clone produced.
               if (TOriginalIlluminationSprite.Code == ESpriteCode.SubmarineLight)
               {
                  foreach (SOriginalAndClonedSprite TOriginalAndClonedSprite2 in TOriginalAndClonedSprites)
                  {
                     if (TOriginalAndClonedSprite2.Original == TOriginalIlluminationSprite.SourceSprite)
                     {
                        TIlluminationSprite.SourceSprite = TOriginalAndClonedSprite2.Cloned;
                        break;
                     }
                  }
               }
            }
         }
         return TLevelSection;
      }
      private struct SOriginalAndClonedSprite
      {
         public CGameSprite Original;
         public CGameSprite Cloned;
      }
   }
}
