/*
 * Holds the game's fonts and textures as static fields and loads them from an XNA ContentManager.
 * LoadTextures fetches the fixed interface and background assets by name. LoadSectionTextures
 * loads the textures of every game block and sprite in GameElements for one section colour, and
 * can draw a loading-screen progress percentage as it goes. Asset names starting with an asterisk
 * are colour-dependent and get the section colour as a prefix; other assets load once and are
 * kept.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Reflection;
using System.IO;

namespace ZenleMex
{
    static class Textures
    {
        public static SpriteFont MenuSpriteFont;
        public static SpriteFont SmallSpriteFont;
        public static SpriteFont PericlesSpriteFont;

        public static Texture2D Black;
        public static Texture2D White;
        public static Texture2D ButtonA;
        public static Texture2D ButtonB;
        public static Texture2D ButtonX;
        public static Texture2D ButtonA_BN;

        public static Texture2D Title;
        public static Texture2D TitleSmall;
        public static Texture2D GameOver;
        public static Texture2D LevelCompleted;

        public static Texture2D Controller;
        public static Texture2D X;

        public static Texture2D LEDNumbersGreen;
        public static Texture2D LEDNumbersRed;
        public static Texture2D LEDDotsOnRed;
        public static Texture2D LEDDotsOffRed;
        public static Texture2D LEDHyphenRed;


        public static Texture2D Lives;
        public static Texture2D Chip;
        public static Texture2D SpeedBar;
        public static Texture2D BrickBackground;
        public static Texture2D CloudBackground;
        public static Texture2D MeccanoBackground;
        public static Texture2D BeamsHorizontalBackground;
        public static Texture2D BeamsVerticalBackground;
        public static Texture2D Battery;
        public static Texture2D BatteryBN;
        public static Texture2D BadRobotBattery;
        public static Texture2D BadRobotBatteryBN;
        public static Texture2D ScoreContainer;

        public static Texture2D CardRed;
        public static Texture2D CardGreen;
        public static Texture2D CardYellow;
        public static Texture2D InventoryLaser;
        public static Texture2D InventoryLightBulb;

        public static Texture2D EndDoorOriginal;
        public static Texture2D EndDoorMask;




        public static void LoadTextures(ContentManager Content)
        {
            SmallSpriteFont = Content.Load<SpriteFont>("SmallSpriteFont");
            PericlesSpriteFont = Content.Load<SpriteFont>("PericlesSpriteFont");

            White = Content.Load<Texture2D>("White");
            ButtonA = Content.Load<Texture2D>("MICROSOFT_ButtonA");
            ButtonB = Content.Load<Texture2D>("MICROSOFT_ButtonB");
            ButtonX = Content.Load<Texture2D>("MICROSOFT_ButtonX");
            ButtonA_BN = Content.Load<Texture2D>("MICROSOFT_ButtonA_BN");
            Title = Content.Load<Texture2D>("Title");
            TitleSmall = Content.Load<Texture2D>("TitleSmall");
            GameOver = Content.Load<Texture2D>("GameOver");
            LevelCompleted = Content.Load<Texture2D>("LevelCompleted");
            Controller = Content.Load<Texture2D>("Controller");
            X = Content.Load<Texture2D>("X");

            Black = Content.Load<Texture2D>("Black");
            LEDNumbersGreen = Content.Load<Texture2D>("LEDNumbersGreen");
            LEDNumbersRed = Content.Load<Texture2D>("LEDNumbersRed");
            LEDDotsOnRed = Content.Load<Texture2D>("LEDDotsOnRed");
            LEDDotsOffRed = Content.Load<Texture2D>("LEDDotsOffRed");
            LEDHyphenRed = Content.Load<Texture2D>("LEDHyphenRed");

            

            Chip = Content.Load<Texture2D>("Chip");
            Lives = Content.Load<Texture2D>("Lives");
            SpeedBar = Content.Load<Texture2D>("SpeedBar");
            Battery = Content.Load<Texture2D>("Battery");
            BatteryBN = Content.Load<Texture2D>("BatteryBN");
            BadRobotBattery = Content.Load<Texture2D>("BadRobotBattery");
            BadRobotBatteryBN = Content.Load<Texture2D>("BadRobotBatteryBN");
            ScoreContainer = Content.Load<Texture2D>("ScoreContainer");

            // Copies the Texture2D these sprites hold at call time, so the card fields are set
            // only if the sprite textures were already loaded, for instance by
            // LoadSectionTextures.
            CardRed = GameElements.GetGameSpriteByCode(ESpriteCode.CardRed).Texture2D;
            CardGreen = GameElements.GetGameSpriteByCode(ESpriteCode.CardGreen).Texture2D;
            CardYellow = GameElements.GetGameSpriteByCode(ESpriteCode.CardYellow).Texture2D;

            CloudBackground = Content.Load<Texture2D>("CloudBackground");
            MeccanoBackground = Content.Load<Texture2D>("MeccanoBackground");
            BeamsHorizontalBackground = Content.Load<Texture2D>("BeamsHorizontalBackground");
            BeamsVerticalBackground = Content.Load<Texture2D>("BeamsVerticalBackground");
            
            InventoryLaser = Content.Load<Texture2D>("InventoryLaser");
            InventoryLightBulb = Content.Load<Texture2D>("InventoryLightbulb");

            EndDoorOriginal = Content.Load<Texture2D>("EndDoor");
            EndDoorMask = Content.Load<Texture2D>("EndDoorMask");


        }




        /// <summary>
        /// Shorthand for a normal section load without the loading screen.
        /// </summary>
        public static void LoadSectionTextures(ContentManager Content, ESectionColor Color)
        {
            LoadSectionTextures(Content, Color, false);
        }

        /// <summary>
        /// LoadingScreen chooses between preloading every colour variant while drawing progress and
        /// assigning textures for Color alone. Textures without the asterisk are assigned in both
        /// modes.
        /// </summary>
        public static void LoadSectionTextures(ContentManager Content, ESectionColor Color, bool LoadingScreen)
        {

            string MyDirectoryName = Content.RootDirectory + Path.DirectorySeparatorChar;

            // Brown is the colour whose assets carry no prefix; any other colour loads its own
            // name, an underscore and BrickBigDark.
            if (Color == ESectionColor.Brown)
                BrickBackground = Content.Load<Texture2D>("BrickBigDark");
            else
                BrickBackground = Content.Load<Texture2D>(Color.ToString() + "_" + "BrickBigDark");

            string MyImageFileName;
            // Progress counts blocks and sprites together: with 30 blocks and 20 sprites, item 10
            // reports 10*100/50 = 20 percent. With no items both loops are skipped, so the
            // division is never reached.
            int TotalItems = GameElements.GameBlocksList.Count + GameElements.GameSpritesList.Count;
            int Count = 0;
            foreach (CGameBlock MyGameBlock in GameElements.GameBlocksList)
            {
                if (LoadingScreen)
                {
                    Count++;
                    // Drawn before the item loads, so 100 percent shows as the last item starts
                    // loading.
                    Globals.GameInstance.DrawLoadingScreen(Count*100 / TotalItems);

                }
                    

                // An asterisk marks a colour-dependent image. For a name *Name the asterisk is
                // dropped, and the asset loaded is Name for Brown or Colour_Name for any other
                // colour.
                if (MyGameBlock.ImageFileName.StartsWith("*"))
                {
                    if (LoadingScreen)
                    {
                        
                        // In loading-screen mode every colour variant is loaded by reflecting over
                        // the enum's literal fields, which are its members. The results are
                        // discarded and the block's Texture2D is not set. This only puts the
                        // assets into the ContentManager's cache, so later loads of any colour
                        // return the cached texture.
                        foreach(FieldInfo fieldInfo in typeof(ESectionColor).GetFields() )
                        {
                            if (fieldInfo.IsLiteral)
                            {
                                if (fieldInfo.Name == ESectionColor.Brown.ToString())
                                    MyImageFileName = MyGameBlock.ImageFileName.Remove(0, 1);
                                else
                                    MyImageFileName = fieldInfo.Name + "_" + MyGameBlock.ImageFileName.Remove(0, 1);
                                Content.Load<Texture2D>(MyImageFileName);
                            }
                        }

                    }
                    else
                    {
                        if (Color == ESectionColor.Brown)
                            MyImageFileName = MyGameBlock.ImageFileName.Remove(0, 1);
                        else
                            MyImageFileName = Color.ToString() + "_" + MyGameBlock.ImageFileName.Remove(0, 1);

                        // Reassigned on every call, so a section change swaps in the new colour's
                        // texture.
                        MyGameBlock.Texture2D = Content.Load<Texture2D>(MyImageFileName);

                        
 
                    }
                }
                else
                {
                    // Colour-independent textures load only while the field is still null, so
                    // later section loads keep the existing texture.
                    if (MyGameBlock.Texture2D == null)
                        MyGameBlock.Texture2D = Content.Load<Texture2D>(MyGameBlock.ImageFileName);
                }
            }

            foreach (CGameSprite MyGameSprite in GameElements.GameSpritesList)
            {
                if (LoadingScreen)
                {
                    Count++;
                    Globals.GameInstance.DrawLoadingScreen(Count*100 / TotalItems);

                }

                // Sprites without an image file are skipped but still counted toward the progress.
                if (MyGameSprite.ImageFileName != null)
                {

                    // Same colour rules as for blocks above.
                    if (MyGameSprite.ImageFileName.StartsWith("*"))
                    {
                        if (LoadingScreen)
                        {

                            foreach (FieldInfo fieldInfo in typeof(ESectionColor).GetFields())
                            {
                                if (fieldInfo.IsLiteral)
                                {
                                    if (fieldInfo.Name == ESectionColor.Brown.ToString())
                                        MyImageFileName = MyGameSprite.ImageFileName.Remove(0, 1);
                                    else
                                        MyImageFileName = fieldInfo.Name + "_" + MyGameSprite.ImageFileName.Remove(0, 1);
                                    Content.Load<Texture2D>(MyImageFileName);
                                }
                            }

                        }
                        else
                        {
                            if (Color == ESectionColor.Brown)
                                MyImageFileName = MyGameSprite.ImageFileName.Remove(0, 1);
                            else
                                MyImageFileName = Color.ToString() + "_" + MyGameSprite.ImageFileName.Remove(0, 1);

                            MyGameSprite.Texture2D = Content.Load<Texture2D>(MyImageFileName);



                        }
                    }
                    else
                    {
                        if (MyGameSprite.Texture2D == null)
                            MyGameSprite.Texture2D = Content.Load<Texture2D>(MyGameSprite.ImageFileName);
                    }
                }
            }

            // Done after both loops, so the Light2 sprite is cloned after this call's texture
            // assignments; the result of Clone is cast back to CGameSprite.
            Globals.LightBulbLightSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.Light2).Clone();

        }



    }


}
