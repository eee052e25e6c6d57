/*
 * Holds the game's shared state as static fields on one class, along with the helpers that act on
 * it. Level geometry lives in LevelBlocks, indexed by layer, block x and block y. The lever and
 * door-search helpers read layer 1 through LevelBlocksFilter, which turns coordinates outside the
 * level into null. Sprite helpers walk LevelSprites to score, launch or find sprites, and the door
 * helpers swap block textures and codes in place. Options, saved games and high scores are stored
 * as XML files in a storage container; loading falls back to defaults on any failure, and
 * high-score saves run on a new thread, so file writes and changes to the high-score list share
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.Threading;

namespace ZenleMex
{
    /// <summary>
    /// Every member is static, so this state lasts for the whole run and is shared by all screens
    /// and by any thread that touches it.
    /// </summary>
    public class Globals
    {
        public static bool DemoReplayMode;
        public static bool EndSequenceMode;
        public static bool GodMode = false;
        /// <summary>
        /// Null outside test-level mode; any non-null value makes GetWorldDifficulty return the
        /// first-world difficulty.
        /// </summary>
        public static string TestLevelMode = null;
        public static List<Int32> StagesPerWorld;
        /// <summary>
        /// Highest world number; GetWorldDifficulty divides by LastWorld - 1, so it only
        /// interpolates when this is above 1.
        /// </summary>
        public static int LastWorld;
        /// <summary>
        /// Queried from the Guide on every read rather than cached.
        /// </summary>
        public static bool IsTrial { get { return Guide.IsTrialMode; } }
        public static MideNia GameInstance;
        public static CGameData GameData;
        public static CGameData GameDataBeforePlayLevel;
        public static List<CGameData> HighScores;
        public static CGameOptions GameOptions;
        public static Random Random;
        public static CGameMenu GameMenu = new CGameMenu();
        /// <summary>
        /// Null until LoadSavedGames runs, which always leaves it set, to five empty slots if the
        /// file can't be read.
        /// </summary>
        public static CGameData[] SavedGames = null;
        public static int ActualSavedGameIndex = 0;
        public static CRobot Robot;
        public static CRobot BadRobot;
        public static int CameraX;
        /// <summary>
        /// Null until something assigns it; GetCameraRectangle reads .Value and throws
        /// InvalidOperationException while it is null.
        /// </summary>
        public static int? CameraY = null;
        public static int CameraNewY;
        public static bool CameraYFixed;
        public static bool CameraYFixedOutOfCameraSounds;
        public static bool Darkness;
        public static EBackground Background;
        public static bool BackgroundAlternativeClouds;
        public static GraphicsDeviceManager MyGraphicsDeviceManager;
        public static string LevelStartingDoor;
        public static int LevelWidth;
        public static int LevelHeight;
        /// <summary>
        /// Indexed as [layer, block x, block y]; LevelBlocksFilter is the bounds-checked way to
        /// read it.
        /// </summary>
        public static CGameBlock[,,] LevelBlocks;
        public static List<CLevelSection> LevelSections = new List<CLevelSection>();
        public static List<CGameSprite> LevelSprites = new List<CGameSprite>();
        public static List<CGameSprite> LevelMobilePlatformSprites = new List<CGameSprite>();
        public static List<CGameSprite> LevelIlluminationSprites = new List<CGameSprite>();
        /// <summary>
        /// This list and the next start with room for 1000 sprites, so adding to them rarely
        /// reallocates.
        /// </summary>
        public static List<CGameSprite> LevelSpritesToRemove = new List<CGameSprite>(1000);
        public static List<CGameSprite> LevelSpritesToAdd = new List<CGameSprite>(1000);
        public static bool LevelSectionHasBadRobot = false;
        public static CGameSprite LightBulbLightSprite;
        public static bool NextPlayLaser;
        public static int NextPlayBatteries;
        public static string WindowText;
        public static bool LaserRedVisible;
        public static bool HasLightBulb;
        /// <summary>
        /// The three lever flags drive ChangeLeverBlocks: a lever block is solid while its flag is
        /// false and passable while it is true.
        /// </summary>
        public static bool LeverRedOn;
        public static bool LeverGreenOn;
        public static bool LeverYellowOn;
        public static string GoToDoor = null;
        public static int FrameNumberForAnimation = 0;
        public static int BeltTextureFrame = 0;
        public static float WindTurbinesSpeed = 1.0f;
        public static int QuestionBlockTextureFrame = 1;
        public static int WaterAndLavaAnimation = 0;
        public static int FramesSinceLevelStart;
        /// <summary>
        /// Holds at most one sprite per sprite code; AddToInventory ignores later sprites whose
        /// code is already present.
        /// </summary>
        public static List<CGameSprite> Inventory = new List<CGameSprite>();
        public static EFadeToBlackStatus InGameFadeToBlackStatus = EFadeToBlackStatus.Inactive;
        public static bool InGameFadeToBlackFull = true;
        public static bool InGameFadeToBlackMusic;
        public static CGameBlock InGameFadeToBlackFadeOutCloseDoor;
        public static SoundEffectInstance InGameFadeToBlackWaitSound = null;
        public static EInGameFadeToBlackActionAfter InGameFadeToBlackActionAfter;

        public static CGameSprite NearestEndDoor;
        public static CGameSprite NearestEndMonitor;
        /// <summary>
        /// Rounded width of a 40-pixel door turning about a vertical axis: angle 0 gives 40, pi/3
        /// gives 20, pi/2 gives 0, and angles past pi/2 give negative widths.
        /// </summary>
        public static int EndDoorWidth { get { return Convert.ToInt32(40.0 * Math.Cos(EndDoorAngle)); } }
        public static int EndBonusMonitorItem;
        public static int EndBonusWonItem;
        public static int EndBonusIntervalFrames;
        public static int EndBonusFrame;
        public static int EndBonusChangeIntervalFrames;
        public static bool EndBonusActivated;
        public static bool EndBonusGiven;
        public static bool EndBonusBlinking;
        public static int EndBonusBlinkingCounter;
        public static int EndBonusBlinkingFrames;
        public static Texture2D EndDoorFinalTexture;
        public static bool EndDoorOpen;
        public static double EndDoorAngle;

        /// <summary>
        /// Public backing field; writing it directly has the same effect as the property, which
        /// adds no checks.
        /// </summary>
        public static int PInGameFadeToBlackLevel = 0;
        public static int InGameFadeToBlackLevel
        {
            get
            {
                return PInGameFadeToBlackLevel;
            }
            set
            {
                PInGameFadeToBlackLevel = value;
            }
        }

        /// <summary>
        /// Starts true, so the game reads as paused until something sets it false.
        /// </summary>
        private static Boolean PGamePaused = true;
        public static Boolean GamePaused
        {
            get
            {
                // A visible Guide overlay or an inactive game window forces a paused reading
                // without touching the stored flag, so once both clear the reading returns to
                // whatever was last set.
                if (Guide.IsVisible || !GameInstance.IsActive) { return true; }
                else { return PGamePaused; }
            }
            set
            {
                PGamePaused = value;
            }
        }

        /// <summary>
        /// Interpolates linearly from the first-world to the last-world difficulty. Example: first
        /// 2.0, last 6.0, LastWorld 5 and World 3 give 2.0 + 4.0 * 2 / 4 = 4.0.
        /// </summary>
        public static double GetWorldDifficulty(double DifficultyFirstWorld, double DifficultyLastWorld, int World)
        {
            // World 0, test-level mode and a single-world game fall back to the first-world value;
            // the LastWorld > 1 test also keeps the divisor LastWorld - 1 from being zero.
            if (TestLevelMode == null && World != 0 && LastWorld > 1)
            {
                return DifficultyFirstWorld + (DifficultyLastWorld - DifficultyFirstWorld) * (World - 1) / (LastWorld - 1);
            }
            else
            {
                return DifficultyFirstWorld;
            }
        }

        /// <summary>
        /// Uses the world of the current GameData, which must already be set.
        /// </summary>
        public static double GetWorldDifficulty(double DifficultyFirstWorld, double DifficultyLastWorld)
        {
            return (GetWorldDifficulty(DifficultyFirstWorld, DifficultyLastWorld, GameData.World));
        }

        public static int GetWorldDifficultyInteger(int DifficultyFirstWorld, int DifficultyLastWorld)
        {
            // Convert.ToInt32 rounds halves to the nearest even number: first 1, last 4, LastWorld
            // 3 and World 2 give 2.5, which becomes 2.
            return Convert.ToInt32(GetWorldDifficulty(DifficultyFirstWorld, DifficultyLastWorld, GameData.World));
        }

        /// <summary>
        /// Guards file writes and changes to HighScores, because SaveHighScores runs on its own
        /// thread while AddHighScoreAndSave may change the list.
        /// </summary>
        private static object SerializeToFileLock = new object();

        /// <summary>
        /// World 0 maps to the demo level. Otherwise the name is the two-digit world and stage
        /// joined by an underscore, so World 3, Stage 7 gives 03_07.lvl inside the levels
        /// directory.
        /// </summary>
        public static string GetLevelFileString(int World, int Stage)
        {
            if (World == 0)
            {
                return Path.Combine(Constants.LevelsDirectory, Constants.DemoLevelFileName);
            }
            else
            {
                return Path.Combine(Constants.LevelsDirectory, World.ToString("D2") + "_" + Stage.ToString("D2") + ".lvl");
            }
        }

        public static string GetLevelFileString()
        {
            return GetLevelFileString(GameData.World, GameData.Stage);
        }

        /// <summary>
        /// Screen-sized rectangle at the camera's top-left corner; CameraY must already hold a
        /// value.
        /// </summary>
        public static Rectangle GetCameraRectangle()
        {
            return new Rectangle(CameraX, CameraY.Value, Constants.ScreenWidth, Constants.ScreenHeight);
        }

        /// <summary>
        /// Coordinates outside the level return null, so callers can treat the border as empty,
        /// while a layer outside 0 to Constants.LastLayerIndex throws instead.
        /// </summary>
        public static CGameBlock LevelBlocksFilter(int BlockLayer, int BlockX, int BlockY)
        {
            if (BlockX < 0 || BlockX > LevelWidth - 1)
            {
                return null;
            }
            if (BlockY < 0 || BlockY > LevelHeight - 1)
            {
                return null;
            }

            if (BlockLayer < 0 || BlockLayer > Constants.LastLayerIndex)
            {
                throw new Exception("QUARETIA: No existe la capa" + BlockLayer);
            }


            return LevelBlocks[BlockLayer, BlockX, BlockY];
        }

        /// <summary>
        /// Shortcut for layer 1, the layer the lever and door searches in this class use.
        /// </summary>
        public static CGameBlock LevelBlocksFilter(int BlockX, int BlockY)
        {
            return LevelBlocksFilter(1, BlockX, BlockY);
        }

        public static Vector2 Block2Pixel(int BlockX, int BlockY)
        {
            return new Vector2() { X = BlockX * Constants.BlockSize, Y = BlockY * Constants.BlockSize };
        }

        public static Vector2 Block2PixelFloat(float BlockX, float BlockY)
        {
            return new Vector2() { X = BlockX * Constants.BlockSize, Y = BlockY * Constants.BlockSize };
        }

        public static int Block2PixelX(int BlockX)
        {
            return BlockX * Constants.BlockSize;
        }

        public static int Block2PixelY(int BlockY)
        {
            return BlockY * Constants.BlockSize;
        }

        /// <summary>
        /// Integer division truncates toward zero, so with a positive BlockSize every pixel from
        /// -(BlockSize-1) to BlockSize-1 maps to block 0; the same holds for Pixel2BlockY.
        /// </summary>
        public static int Pixel2BlockX(int PixelX)
        {
            return PixelX / Constants.BlockSize;
        }

        public static int Pixel2BlockY(int PixelY)
        {
            return PixelY / Constants.BlockSize;
        }

        /// <summary>
        /// Pixel bounds of one whole block: the same corner Block2Pixel gives, plus one block of
        /// width and height.
        /// </summary>
        public static Rectangle Block2Rectangle(int BlockX, int BlockY)
        {
            return new Rectangle() { X = BlockX * Constants.BlockSize, Y = BlockY * Constants.BlockSize, Width = Constants.BlockSize, Height = Constants.BlockSize };
        }

        /// <summary>
        /// Launches every tank, shooter tank, spikes tank, rolling spikes ball and bonus sprite
        /// standing on SourceBlock with the given vertical velocity, and points its horizontal
        /// motion away from the block's centre.
        /// </summary>
        public static void MakeSpritesJump(CGameBlock SourceBlock, float SpritesNewVerticalVelocity)
        {
            Rectangle MyRectangle;
            Boolean SpriteCanJump;
            foreach (CGameSprite MyGameSprite in Globals.LevelSprites)
            {
                SpriteCanJump = false;
                switch (MyGameSprite.Code)
                {
                    case ESpriteCode.Tank:
                    case ESpriteCode.ShooterTank:
                    case ESpriteCode.SpikesTank:
                    case ESpriteCode.RollingSpikesBall:
                        SpriteCanJump = true;
                        break;
                }

                if (MyGameSprite.IsBonus) { SpriteCanJump = true; }

                if (SpriteCanJump)
                {
                    // The rectangle grows one pixel downward because Rectangle.Intersects ignores
                    // rectangles that only share an edge, and a sprite resting on the block
                    // touches it only along its bottom edge.
                    MyRectangle = new Rectangle(MyGameSprite.Rectangle.X, MyGameSprite.Rectangle.Y, MyGameSprite.Rectangle.Width, MyGameSprite.Rectangle.Height + 1);
                    if (MyRectangle.Intersects(SourceBlock.Rectangle))
                    {
                        // Only a sprite whose bottom sits exactly on the block's top is launched;
                        // one that overlaps the block from the side or from below intersects but
                        // is skipped.
                        if (MyGameSprite.Rectangle.Bottom == SourceBlock.Rectangle.Y)
                        {
                            MyGameSprite.VerticalVelocity = SpritesNewVerticalVelocity;
                            // A sprite centred exactly over the block goes left; it keeps its
                            // speed, only its direction changes.
                            if (MyGameSprite.Rectangle.Center.X > SourceBlock.Rectangle.Center.X)
                            {
                                MyGameSprite.HorizontalVelocity = Math.Abs(MyGameSprite.HorizontalVelocity);
                            }
                            else
                            {
                                MyGameSprite.HorizontalVelocity = -Math.Abs(MyGameSprite.HorizontalVelocity);
                            }
                            MyGameSprite.Update();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks every cell of layer 1 and sets the solidity of each red, green or yellow lever
        /// block from its flag, so the cost grows with LevelWidth times LevelHeight; all other
        /// blocks are left untouched.
        /// </summary>
        public static void ChangeLeverBlocks()
        {
            for (int y = 0; y < Globals.LevelHeight; y++)
            {
                for (int x = 0; x < Globals.LevelWidth; x++)
                {
                    if (Globals.LevelBlocksFilter(x, y) != null)
                    {
                        if (Globals.LevelBlocks[1, x, y].Code == EBlockCode.LeverBlockRed)
                        {
                            Globals.LevelBlocks[1, x, y].IsSolid = (Globals.LeverRedOn == false ? ESolid.Yes : ESolid.No);
                        }
                        if (Globals.LevelBlocks[1, x, y].Code == EBlockCode.LeverBlockGreen)
                        {
                            Globals.LevelBlocks[1, x, y].IsSolid = (Globals.LeverGreenOn == false ? ESolid.Yes : ESolid.No);
                        }
                        if (Globals.LevelBlocks[1, x, y].Code == EBlockCode.LeverBlockYellow)
                        {
                            Globals.LevelBlocks[1, x, y].IsSolid = (Globals.LeverYellowOn == false ? ESolid.Yes : ESolid.No);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the sprite with the given code whose centre lies closest to the centre of
        /// SourceRectangle. It returns null if no sprite has that code, and on equal distances
        /// keeps the one met first in LevelSprites.
        /// </summary>
        public static CGameSprite GetNearestSprite(Rectangle SourceRectangle, ESpriteCode SearchSpriteCode)
        {
            CGameSprite MyResult = null;
            float MyDistance = Single.MaxValue;
            float MyNewDistance;
            foreach (CGameSprite MyGameSprite in Globals.LevelSprites)
            {
                if (MyGameSprite.Code == SearchSpriteCode)
                {
                    MyNewDistance = Vector2.Distance(new Vector2(SourceRectangle.Center.X, SourceRectangle.Center.Y), new Vector2(MyGameSprite.Rectangle.Center.X, MyGameSprite.Rectangle.Center.Y));
                    if (MyNewDistance < MyDistance)
                    {
                        MyDistance = MyNewDistance;
                        MyResult = MyGameSprite;
                    }
                }
            }

            return MyResult;
        }

        /// <summary>
        /// Searches layer 1 of every section, column by column, for a door block with this name,
        /// and the first match wins. On failure both out values are null and the result is false.
        /// </summary>
        public static Boolean GetDoorSectionAndBlock(string DoorName, out CLevelSection DoorSection, out CGameBlock DoorBlock)
        {
            foreach (CLevelSection MySection in Globals.LevelSections)
            {
                // Dimension 1 of a section's Blocks is x and dimension 2 is y, matching the
                // [layer, x, y] order of LevelBlocks.
                for (int x = 0; x <= MySection.Blocks.GetUpperBound(1); x++)
                {
                    for (int y = 0; y <= MySection.Blocks.GetUpperBound(2); y++)
                    {
                        if (MySection.Blocks[1, x, y] != null)
                        {
                            if (MySection.Blocks[1, x, y].IsDoor)
                            {
                                if (MySection.Blocks[1, x, y].DoorName == DoorName)
                                {
                                    DoorSection = MySection;
                                    DoorBlock = MySection.Blocks[1, x, y];
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            DoorSection = null;
            DoorBlock = null;

            return false;
        }

        /// <summary>
        /// Gives the door the open-door texture and code, and gives the block beneath it, its lower
        /// half, the Door2 texture while also setting that block's code to Door.
        /// </summary>
        public static void OpenDoor(CGameBlock Door)
        {
            Door.Texture2D = GameElements.GetGameBlockByCode(EBlockCode.Door).Texture2D;
            Door.Code = EBlockCode.Door;
            if (Globals.LevelBlocksFilter(Door.BlockX, Door.BlockY + 1) != null)
            {
                Globals.LevelBlocks[Door.BlockLayer, Door.BlockX, Door.BlockY + 1].Texture2D = GameElements.GetGameBlockByCode(EBlockCode.Door2).Texture2D;
                Globals.LevelBlocks[Door.BlockLayer, Door.BlockX, Door.BlockY + 1].Code = EBlockCode.Door;
            }
        }

        /// <summary>
        /// Clearing DoorDestination leaves the door leading nowhere; only textures change here, so
        /// the Code of both halves stays as it was.
        /// </summary>
        public static void CloseDoor(CGameBlock Door)
        {
            Door.DoorDestination = "";
            Door.Texture2D = GameElements.GetGameBlockByCode(EBlockCode.DoorClosed).Texture2D;
            if (Globals.LevelBlocksFilter(Door.BlockLayer, Door.BlockX, Door.BlockY + 1) != null)
            {
                Globals.LevelBlocks[Door.BlockLayer, Door.BlockX, Door.BlockY + 1].Texture2D = GameElements.GetGameBlockByCode(EBlockCode.DoorClosed2).Texture2D; 
            }
            // The close sound is positioned at the door's rectangle, not at the robot.
            Sounds.PlayInRectangle(Sounds.DoorClose, Door.Rectangle);
        }

        /// <summary>
        /// Linear scan by code; a sprite whose code is already held is ignored, so the first one
        /// added stays.
        /// </summary>
        public static void AddToInventory(CGameSprite Sprite)
        {
            Boolean Found = false;
            foreach (CGameSprite MyInventorySprite in Globals.Inventory)
            {
                if (MyInventorySprite.Code == Sprite.Code)
                {
                    Found = true;
                    break;
                }
            }
            if (!Found)
            {
                Globals.Inventory.Add(Sprite);
            }
        }

        /// <summary>
        /// Item numbers cycle through score, lives and chips: 1, 4 and 7 give 5000, 10000 and 1000
        /// points; 2, 5 and 8 give 1, 2 and 3 lives; 3, 6 and 9 give 75, 50 and 25 chips. Any other
        /// number awards nothing. Each sound plays at the robot's position.
        /// </summary>
        public static void GetPointsAndBonusForEndMonitorItem(int MonitorItem)
        {
            // Marked before the switch, so the bonus counts as given even when the item number
            // matches no case.
            EndBonusGiven = true;
            switch (MonitorItem)
            {
                case 1:
                    Globals.GameData.Score += 5000;
                    Sounds.PlayInRectangle(Sounds.EndMonitorPoints, Robot.Rectangle);
                    break;
                case 2:
                    Globals.GameData.Lives += 1;
                    Sounds.PlayInRectangle(Sounds.Live, Robot.Rectangle);
                    break;
                case 3:
                    Globals.GameData.Chips += 75;
                    Sounds.PlayInRectangle(Sounds.ChipX10, Robot.Rectangle);
                    break;
                case 4:
                    Globals.GameData.Score += 10000;
                    Sounds.PlayInRectangle(Sounds.EndMonitorPoints, Robot.Rectangle);
                    break;
                case 5:
                    Globals.GameData.Lives += 2;
                    Sounds.PlayInRectangle(Sounds.Live, Robot.Rectangle);
                    break;
                case 6:
                    Globals.GameData.Chips += 50;
                    Sounds.PlayInRectangle(Sounds.ChipX10, Robot.Rectangle);
                    break;
                case 7:
                    Globals.GameData.Score += 1000;
                    Sounds.PlayInRectangle(Sounds.EndMonitorPoints, Robot.Rectangle);
                    break;
                case 8:
                    Globals.GameData.Lives += 3;
                    Sounds.PlayInRectangle(Sounds.Live, Robot.Rectangle);
                    break;
                case 9:
                    Globals.GameData.Chips += 25;
                    Sounds.PlayInRectangle(Sounds.ChipX10, Robot.Rectangle);
                    break;
            }
        }

        public static void GetPointsForBrick()
        {
            Globals.GameData.Score += 10;
        }

        public static void GetPointsForBadRobot()
        {
            Globals.GameData.Score += 10000;
        }

        /// <summary>
        /// A null sprite scores nothing. A bonus sprite other than BonusChip earns 1000 before the
        /// switch adds its code's own amount, so a bonus sprite coded BonusChipX10 ends with 2000,
        /// while BonusChip earns only its 200.
        /// </summary>
        public static void GetPointsForSprite(CGameSprite Sprite)
        {
            if (Sprite != null)
            {
                if (Sprite.IsBonus && Sprite.Code != ESpriteCode.BonusChip) { Globals.GameData.Score += 1000; }
                switch (Sprite.Code)
                {
                    case ESpriteCode.Chip: Globals.GameData.Score += 100; break;
                    case ESpriteCode.BonusChip: Globals.GameData.Score += 200; break;
                    case ESpriteCode.ChipX10:
                    case ESpriteCode.BonusChipX10: Globals.GameData.Score += 1000; break;
                    case ESpriteCode.Tank: Globals.GameData.Score += 1000; break;
                    case ESpriteCode.ShooterTank: Globals.GameData.Score += 2000; break;
                    case ESpriteCode.SpikesTank:
                    case ESpriteCode.Submarine: Globals.GameData.Score += 3000; break;
                    case ESpriteCode.CardRed:
                    case ESpriteCode.CardGreen:
                    case ESpriteCode.CardYellow: Globals.GameData.Score += 1000; break;
                    case ESpriteCode.HelicopterYellow: Globals.GameData.Score += 4000; break;
                    case ESpriteCode.HelicopterRed: Globals.GameData.Score += 5000; break;
                }
            }
        }

        /// <summary>
        /// Reads an XML file of type t from the game's storage container into the out value. It
        /// throws when no storage device is set, when the file is missing or when the XML doesn't
        /// match t, and the Load methods turn each of those into defaults. Unlike SerializeToFile,
        /// it takes no lock.
        /// </summary>
        public static void DeserializeFromFile<t>(string FileName, out t ObjectToDeserialize)
        {
            GameInstance.ResetElapsedTime();    //Sin esto da una pausa en los cálculos de DeltaT
            if (MyStorageDevice.Device == null) { throw new Exception(); }
            using (StorageContainer container = MyStorageDevice.Device.OpenContainer(Texts.GameName))
            {
                // FileName is taken relative to the container's folder.
                FileName = Path.Combine(container.Path, FileName);
                using FileStream fileStream = File.OpenRead(FileName);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(t));

                ObjectToDeserialize = (t)xmlSerializer.Deserialize(fileStream);

                fileStream.Close();
            }
        }

        /// <summary>
        /// Writes the object as XML to a file in the storage container, overwriting any earlier
        /// file of that name; with no storage device it returns without writing. The lock keeps
        /// writes from overlapping and keeps HighScores from changing while it is being written.
        /// </summary>
        public static void SerializeToFile(string FileName, object ObjectToSerialize)
        {
            lock (SerializeToFileLock) 
            {
                if (MyStorageDevice.Device == null) { return; }
                GameInstance.ResetElapsedTime();    //Sin esto da una pausa en los cálculos de DeltaT
                using (StorageContainer container = MyStorageDevice.Device.OpenContainer(Texts.GameName))
                {
                    FileName = Path.Combine(container.Path, FileName);
                    using FileStream fileStream = File.Create(FileName);
                    // The serializer is built from the object's runtime type, not the object
                    // parameter's declared type.
                    XmlSerializer xmlSerializer = new XmlSerializer(ObjectToSerialize.GetType());

                    xmlSerializer.Serialize(fileStream, ObjectToSerialize);

                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Every exception is swallowed here, so a failed save leaves the in-memory data as it is
        /// and reports nothing.
        /// </summary>
        public static void SaveSavedGames()
        {
            try
            {
                Globals.SerializeToFile("SavedGames.dat", Globals.SavedGames);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called on its own thread by AddHighScoreAndSave; swallowing exceptions matters there
        /// because one escaping a thread would end the process.
        /// </summary>
        public static void SaveHighScores()
        {
            try
            {
                Globals.SerializeToFile("HighScores.dat", Globals.HighScores);
            }
            catch
            {
            }
        }

        public static void SaveOptions()
        {
            try
            {
                Globals.SerializeToFile("Options.dat", Globals.GameOptions);
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Any read failure, including having no storage device, resets the data to five empty save
        /// slots.
        /// </summary>
        public static void LoadSavedGames()
        {
            try
            {
                Globals.DeserializeFromFile<CGameData[]>("SavedGames.dat", out Globals.SavedGames);
            }
            catch
            {
                Globals.SavedGames = new CGameData[5] { new CGameData(), new CGameData(), new CGameData(), new CGameData(), new CGameData() };
            }
        }

        /// <summary>
        /// Falls back to an empty list on any failure.
        /// </summary>
        public static void LoadHighScores()
        {
            try
            {
                Globals.DeserializeFromFile<List<CGameData>>("HighScores.dat", out Globals.HighScores);
            }
            catch 
            {
                Globals.HighScores = new List<CGameData>();
            }
        }

        /// <summary>
        /// Falls back to default options on any failure.
        /// </summary>
        public static void LoadOptions()
        {
            try
            {
                Globals.DeserializeFromFile<CGameOptions>("Options.dat", out Globals.GameOptions);
            }
            catch 
            {
                Globals.GameOptions = new CGameOptions();
            }
        }

        /// <summary>
        /// Stores a copy of the game's result in the high-score list, which is kept in descending
        /// score order, and saves the list on a new thread; returns true only if the entry was
        /// kept.
        /// </summary>
        public static Boolean AddHighScoreAndSave(CGameData GameData, Boolean GamePreviouslyCompleted)
        {
            // Works on a clone, so later changes to the caller's live game data don't alter the
            // stored entry.
            GameData = (CGameData)GameData.Clone();
            // Zero scores, the demo world 0 and games that were already completed before are never
            // recorded.
            if (GameData.Score == 0) { return false; }
            if (GameData.World == 0) { return false; }
            if (GamePreviouslyCompleted) { return false; }
            try
            {
                // Any failure to read the signed-in gamer's tag falls back to the text Player
                // followed by the player index.
                GameData.Gamertag = Gamer.SignedInGamers[GameInput.LastUsedPlayerIndex].Gamertag;
            }
            catch 
            {
                GameData.Gamertag = "Player " + GameInput.LastUsedPlayerIndex;
            }
            for (int i = 0; i < Globals.HighScores.Count; i++)
            {
                // The entry goes before the first strictly lower score, so a tie lands after the
                // existing equal entries. Example, if the limit were 3 with scores 9000, 5000 and
                // 4000: 6000 goes in at index 1 and 4000 drops off the end.
                if (GameData.Score > Globals.HighScores[i].Score)
                {
                    // The list is serialized on another thread, so it is changed under the
                    // save's lock.
                    lock (SerializeToFileLock)
                    {
                        Globals.HighScores.Insert(i, GameData);
                        if (Globals.HighScores.Count > Constants.MaxHighScoresCount)
                        {
                            Globals.HighScores.RemoveAt(Globals.HighScores.Count - 1);
                        }
                    }
                    RunInTheBackground(new ThreadStart(SaveHighScores));
                    return true;
                }
            }
            // A score no higher than any entry is appended only while the list has room; with a
            // full list it is dropped and the method returns false.
            if (Globals.HighScores.Count < Constants.MaxHighScoresCount)
            {
                lock (SerializeToFileLock) { Globals.HighScores.Add(GameData); }
                RunInTheBackground(new ThreadStart(SaveHighScores));
                return true;
            }
            return false;
        }

        public static Boolean AddHighScoreAndSave(CGameData GameData)
        {
            // Uses the game's own GameCompleted flag as the already-completed test.
            return AddHighScoreAndSave(GameData, GameData.GameCompleted);
        }

        /// <summary>
        /// Starts a new dedicated thread per call without waiting for it; such threads are
        /// foreground by default, so the process keeps running until the work finishes.
        /// </summary>
        public static void RunInTheBackground(ThreadStart Method)
        {
            Thread MyThread = new Thread(Method);
            MyThread.Start();
        }
    }
}
