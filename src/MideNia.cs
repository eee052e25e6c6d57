/*
 * Runs a tile-and-sprite platform game on the XNA framework: it reads gzip-compressed level files
 * into level sections, places their blocks and sprites, advances the game logic one frame at a
 * time and renders the world, lighting, scoreboard and menus. Game logic is driven from Draw
 * through MyUpdate, which waits for a storage device, does one-time loading and then calls
 * GameUpdate, the menu, fades and vibration in turn. LoadLevelFromFile fills Globals.LevelSections
 * and snapshots them with SaveLevel; PlayLevel restores that snapshot with LoadSavedLevel, creates
 * both robots and enters the starting door through LoadSection, which swaps the chosen section
 * into the shared Globals fields. Nearly all state lives in the static Globals class, so these
 * methods mostly talk to each other by reading and writing its fields rather than by passing
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace ZenleMex
{
    /// <summary>
    /// Game subclass holding the sprite batch, render targets, camera smoothing state and input
    /// history that the loading, update and drawing methods below use; the rest of the game state
    /// is kept in Globals.
    /// </summary>
    public class MideNia : Game
    {
        // XNA 4.0 Update(): The game timer and the rest of the game logic is called from Draw() for high-performance timers in Windows Phone (XNA 4.0 did not call Update() if the rest of the code was in Draw())
        const bool UpdateOnDraw = true;

        /// <summary>
        /// One sprite batch reused by every drawing pass; each pass wraps its draws in its own
        /// Begin and End, and a pass must end before the next Begin, since the XNA sprite batch
        /// throws when Begin is called twice.
        /// </summary>
        SpriteBatch MySpriteBatch;
        /// <summary>
        /// Target into which DrawDarkness renders the lighting layer every frame; Draw then lays it
        /// over the world as a single sprite.
        /// </summary>
        RenderTarget2D DarknessRenderTarget;
        /// <summary>
        /// Target holding the end door image after it has been scaled and masked; DrawSprites
        /// publishes it through Globals.EndDoorFinalTexture before any sprite is drawn.
        /// </summary>
        RenderTarget2D EndDoorRenderTarget;
        // XNA 3.1's Additive sprite blending (source alpha, one) under the blend function that
        // the lights and the end-door mask use, for colour and alpha alike.
        static readonly BlendState AdditiveReverseSubtract = new BlendState { ColorSourceBlend = Blend.SourceAlpha, AlphaSourceBlend = Blend.SourceAlpha, ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One, ColorBlendFunction = BlendFunction.ReverseSubtract, AlphaBlendFunction = BlendFunction.ReverseSubtract };
        /// <summary>
        /// Same source factors, but Max keeps, per channel, the larger of the incoming light and
        /// what is already in the target, so overlapping lights do not add up; DrawDarkness uses it
        /// in lit sections and AdditiveReverseSubtract in dark ones.
        /// </summary>
        static readonly BlendState AdditiveMax = new BlendState { ColorSourceBlend = Blend.SourceAlpha, AlphaSourceBlend = Blend.SourceAlpha, ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One, ColorBlendFunction = BlendFunction.Max, AlphaBlendFunction = BlendFunction.Max };

        /// <summary>
        /// Restart snapshot written by SaveLevel after a level file is read and at every save door;
        /// LoadSavedLevel copies from it on every PlayLevel, so it has to stay untouched by play or
        /// a restart would bring back changed sections.
        /// </summary>
        public CSavedLevel SavedLevel;
        /// <summary>
        /// Recreated on each PlayLevel with a shot interval chosen for the current world; the value
        /// its Update returns is the input given to Globals.BadRobot each frame.
        /// </summary>
        public CBadRobotController BadRobotController;
        /// <summary>
        /// Set only while Globals.EndSequenceMode is on; GameUpdate updates it each frame and, in
        /// that mode, drives the robot from its RobotController instead of the player's input.
        /// </summary>
        public CEndSequenceController EndSequenceController;

        /// <summary>
        /// One-shot flag set from the level file just before a sprite is created;
        /// SetSpriteLocationFromBlockLocation applies it to the next sprite it places, shifting
        /// that sprite 20 pixels right, and then clears it. Being static and cleared only on use,
        /// it stays set until some sprite is actually positioned.
        /// </summary>
        static bool PutRightNextSprite;

        /// <summary>
        /// Full back-buffer viewport taken at load time and restored at the end of every frame.
        /// </summary>
        Viewport DefaultViewport;
        /// <summary>
        /// Play-area viewport, Constants.ScreenWidth wide and 600 high, centred in the back buffer;
        /// world, scoreboard and menus are all drawn inside it.
        /// </summary>
        Viewport MyViewPort;

        /// <summary>
        /// Fractional vertical camera position used while a fixed camera scrolls from one
        /// screen-high page to another; Globals.CameraY is this value rounded.
        /// </summary>
        float CameraYMoving;
        /// <summary>
        /// Signed scroll speed in pixels per frame for that scrolling; it eases toward a target
        /// speed and is set to 0 whenever the camera is at rest.
        /// </summary>
        float CameraVelocity;

        /// <summary>
        /// Frame counter for the 120-frame toggle of Globals.LaserRedVisible; set back to 0
        /// whenever a level file is loaded.
        /// </summary>
        public int LaserFrames;

        /// <summary>
        /// Input of the current frame and of the frame before; comparing them finds the single
        /// frame on which Start goes from released to pressed.
        /// </summary>
        SInputState PressedState;
        SInputState PreviousPressedState;

        /// <summary>
        /// Result of MediaPlayer.GameHasControl this frame; a change from false to true makes
        /// MyUpdate restart the current song.
        /// </summary>
        bool MediaPlayerGameHasControl;
        /// <summary>
        /// Starts at -1 so that the first DrawLoadingScreen call, even for 0 percent, always draws.
        /// </summary>
        int LastPercent = -1;
        /// <summary>
        /// True until the first update with a storage device present, when options, saves and high
        /// scores are loaded and ResetGame runs exactly once.
        /// </summary>
        bool IsFirstUpdate = true;
        /// <summary>
        /// Starts true so that MyUpdate does not try to resume music on the very first frame; only
        /// a real change from false to true restarts the song.
        /// </summary>
        bool PreviousMediaPlayerGameHasControl = true;

        /// <summary>
        /// Creates the graphics device manager and asks for the back-buffer size; the device does
        /// not exist yet, so every drawing resource is created later in LoadContent.
        /// </summary>
        public MideNia()
        {
            Globals.MyGraphicsDeviceManager = new GraphicsDeviceManager(this);
            // Content.Load names such as MenuSpriteFont are looked up under this folder.
            Content.RootDirectory = "Content";

            Globals.MyGraphicsDeviceManager.PreferredBackBufferWidth = Constants.ScreenResolutionX;
            Globals.MyGraphicsDeviceManager.PreferredBackBufferHeight = Constants.ScreenResolutionY;

            // XNA 4.0. The GamerServicesComponent is no longer created automatically.
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Makes a level section the active one and puts the robot in the given door. It is called
        /// by PlayLevel with the starting door and by GameUpdate when a fade ends with a GoToDoor
        /// action. The Globals level fields are pointed at the section's own array and lists, not
        /// copies, so whatever changes during play is written into that entry of
        /// Globals.LevelSections and is still there when the section is entered again, until the
        /// next LoadSavedLevel replaces the list.
        /// </summary>
        public void LoadSection(CLevelSection LevelSection, CGameBlock LevelDoor)
        {
            // Sounds held by the sprites of the section being left are released before the active
            // sprite list is replaced by the new section's list.
            foreach (CGameSprite item in Globals.LevelSprites)
            {
                item.FreeSound();
            }

            // Passing through a save door makes it the new restart point; SaveLevel runs before
            // the Globals fields switch sections, so the snapshot holds every section as it is at
            // this moment, including changes made in the section being left.
            if (LevelDoor.IsSaveDoor)
            {
                Globals.LevelStartingDoor = LevelDoor.DoorName;

                SaveLevel();
            }

            Globals.LevelBlocks = LevelSection.Blocks;
            Globals.LevelSprites = LevelSection.Sprites;
            Globals.LevelMobilePlatformSprites = LevelSection.MobilePlatformSprites;
            Globals.LevelIlluminationSprites = LevelSection.IlluminationSprites;
            // Blocks is indexed [layer, x, y], so dimension 1 gives the width and dimension 2 the
            // height in blocks: an array of size [4, 300, 15] gives a level 300 blocks wide and 15
            // high.
            Globals.LevelWidth = LevelSection.Blocks.GetUpperBound(1) + 1;
            Globals.LevelHeight = LevelSection.Blocks.GetUpperBound(2) + 1;

            // Block and sprite textures depend on the section colour, so they are reloaded on
            // every section change.
            Textures.LoadSectionTextures(Content, LevelSection.Color);

            // Runs after LevelBlocks has been replaced, so it works on the blocks of the new
            // section.
            Globals.ChangeLeverBlocks();

            Globals.CameraYFixed = LevelSection.CameraYFixed;
            Globals.CameraYFixedOutOfCameraSounds = LevelSection.CameraYFixedOutOfCameraSounds;
            Globals.Darkness = LevelSection.Darkness;
            Globals.Background = LevelSection.Background;
            Globals.BackgroundAlternativeClouds = LevelSection.BackgroundAlternativeClouds;
            // Clearing CameraY makes SetCamera jump straight to the right place below instead of
            // scrolling there from the previous section's camera.
            Globals.CameraY = null;

            // The robot keeps its other state but loses its momentum; it is centred on the door
            // and its bottom is put 80 pixels below the door's top edge. For a door at X 400 that
            // is 40 wide and a robot 36 wide, X becomes 400 + (40 - 36) / 2 = 402.
            Globals.Robot.HorizontalVelocity = 0;
            Globals.Robot.VerticalVelocity = 0;
            Globals.Robot.Position.X = LevelDoor.Rectangle.X + (LevelDoor.Rectangle.Width - CRobot.Width) / 2;
            Globals.Robot.Position.Y = LevelDoor.Rectangle.Y + 80 - CRobot.Height;

            // Only layer 0 of the door's own cell is checked; a door standing in water starts the
            // robot in the water state.
            if (Globals.LevelBlocks[0, LevelDoor.BlockX, LevelDoor.BlockY] != null
                && (Globals.LevelBlocks[0, LevelDoor.BlockX, LevelDoor.BlockY].Code == EBlockCode.Water ||
                    Globals.LevelBlocks[0, LevelDoor.BlockX, LevelDoor.BlockY].Code == EBlockCode.WaterAnimation))
            {
                Globals.Robot.IsOnWater = true;
            }

            // The bad robot always starts at block column 25 standing two rows above the bottom;
            // it only takes part once GameUpdate finds a RoboticArmBase sprite, which sets the
            // flag cleared here.
            Globals.BadRobot.Position.X = Globals.Block2PixelX(25) + CRobot.ImageOffset.X;
            Globals.BadRobot.Position.Y = Globals.Block2PixelY(Globals.LevelHeight - 2) - CRobot.Height;
            Globals.LevelSectionHasBadRobot = false;

            // Random.Next excludes its upper bound, so the speed lies between 0.70 and 1.49; a
            // draw of 112 gives 1.12. Globals.Random is seeded with 0 in demo and test mode, so
            // the value is the same on every run there.
            Globals.WindTurbinesSpeed = Globals.Random.Next(70, 150) / 100f;

            // Doors without a destination and save doors are remembered so that GameUpdate closes
            // them once the in-game fade-out reaches 0; other doors are only opened.
            if (LevelDoor.DoorDestination == "" || LevelDoor.IsSaveDoor)
            {
                Globals.InGameFadeToBlackFadeOutCloseDoor = LevelDoor;
            }

            Globals.OpenDoor(LevelDoor);

            // Runs after the robot is placed and CameraY cleared, so the first frame of the
            // section already shows the robot.
            SetCamera();

            Song LevelSong;

            // Demo replay leaves whatever is playing, the title song that ResetGame starts;
            // otherwise a null song entry stops the music and a song that is already active is not
            // restarted, so sections sharing a song play it on without a break.
            if (!Globals.DemoReplayMode)
            {
                LevelSong = Songs.GameSongs[LevelSection.Song];

                if (LevelSong == null)
                {
                    MediaPlayer.Stop();
                }
                else
                {
                    if (MediaPlayer.Queue.ActiveSong != LevelSong)
                    {
                        MediaPlayer.Play(LevelSong);
                    }
                }

                // Kept so that MyUpdate can resume it when the game gets the media player back.
                Songs.CurrentSong = LevelSong;
            }

            // Keeps the game clock from trying to catch up on the time spent loading the section.
            ResetElapsedTime();
        }

        /// <summary>
        /// Takes a restart snapshot of the lever states, light bulb, starting door, inventory and
        /// all sections. Sections are deep-copied and inventory items cloned, so later play cannot
        /// change the snapshot, and LoadSavedLevel copies them back the same way. It runs at the
        /// end of LoadLevelFromFile and from LoadSection at every save door.
        /// </summary>
        public void SaveLevel()
        {
            SavedLevel = new CSavedLevel();
            SavedLevel.LevelStartingDoor = Globals.LevelStartingDoor;
            SavedLevel.HasLightBulb = Globals.HasLightBulb;

            SavedLevel.LeverGreenOn = Globals.LeverGreenOn;
            SavedLevel.LeverRedOn = Globals.LeverRedOn;
            SavedLevel.LeverYellowOn = Globals.LeverYellowOn;

            SavedLevel.LevelStartingDoor = Globals.LevelStartingDoor;

            // Null entries and the bonus laser are left out; PlayLevel adds the laser to the
            // inventory again from Globals.NextPlayLaser, so only the other items need saving.
            SavedLevel.Inventory = new List<CGameSprite>();

            // Cloned elements are created to include them in the save
            foreach (CGameSprite item in Globals.Inventory)
            {
                if (item != null && item.Code != ESpriteCode.BonusLaser)
                {
                    SavedLevel.Inventory.Add((CGameSprite)item.Clone());
                }
            }

            SavedLevel.LevelSections = new List<CLevelSection>();

            foreach (CLevelSection item in Globals.LevelSections)
            {
                SavedLevel.LevelSections.Add(item.DeepCopy());
            }
        }

        /// <summary>
        /// Restores the state captured by SaveLevel. Items and sections are cloned again rather
        /// than assigned, so SavedLevel itself stays untouched and the same snapshot can be
        /// restored after every death. PlayLevel calls it first, before it looks up
        /// Globals.LevelStartingDoor.
        /// </summary>
        public void LoadSavedLevel()
        {
            Globals.LevelStartingDoor = SavedLevel.LevelStartingDoor;
            Globals.HasLightBulb = SavedLevel.HasLightBulb;

            Globals.LeverGreenOn = SavedLevel.LeverGreenOn;
            Globals.LeverRedOn = SavedLevel.LeverRedOn;
            Globals.LeverYellowOn = SavedLevel.LeverYellowOn;

            Globals.LevelStartingDoor = SavedLevel.LevelStartingDoor;

            Globals.Inventory = new List<CGameSprite>();

            foreach (CGameSprite item in SavedLevel.Inventory)
            {
                Globals.Inventory.Add((CGameSprite)item.Clone());
            }

            Globals.LevelSections = new List<CLevelSection>();

            foreach (CLevelSection item in SavedLevel.LevelSections)
            {
                Globals.LevelSections.Add(item.DeepCopy());
            }
        }

        /// <summary>
        /// Reads a gzip-compressed binary level into Globals.LevelSections after resetting
        /// per-level counters, the inventory and the end-bonus state. Values are read strictly in
        /// file order, so adding or moving a read here without the same change in the writer shifts
        /// every later value. The file has no section count: sections are read until reading a
        /// section name reaches the end of the stream, and then the level is snapshotted with
        /// SaveLevel. GamePaused is left set, so no game logic runs until PlayLevel clears it.
        /// </summary>
        public void LoadLevelFromFile(string FileName)
        {
            // Test is debug mode to make repeatable the replay of scenes
            if (Globals.DemoReplayMode || Globals.TestLevelMode != null)
            {
                Globals.Random = new Random(0);
            }
            else
            {
                Globals.Random = new Random();
            }

            // PlayLevel gives the new robot NextPlayBatteries and NextPlayLaser, so a freshly
            // loaded level starts with the session's starting batteries and no laser.
            Globals.NextPlayLaser = false;
            Globals.NextPlayBatteries = Constants.SessionStartingBatteries;
            Globals.GamePaused = true;
            Globals.FramesSinceLevelStart = 0;
            Globals.HasLightBulb = false;

            Globals.Inventory.Clear();
            Globals.LevelSections.Clear();

            ResetEndDoorAndMonitor();

            LaserFrames = 0;
            Globals.LaserRedVisible = true;
            Globals.FrameNumberForAnimation = 0;
            Globals.BeltTextureFrame = 0;
            Globals.QuestionBlockTextureFrame = 1;
            Globals.WaterAndLavaAnimation = 0;

            // The GZipStream owns the file stream and the BinaryReader owns the GZipStream, so
            // disposing the reader at the end of the using block closes the file as well.
            GZipStream LevelStream = new GZipStream(File.Open(FileName, FileMode.Open, FileAccess.Read), CompressionMode.Decompress);
  
            // Lines must be read in the same order as they are defined in AZLevelEdit.cs
            using (BinaryReader MyReader = new BinaryReader(LevelStream))
            {
                // File format
                MyReader.ReadString();

                // Three integers follow the format string; they are only read to move past them.
                MyReader.ReadInt32();
                MyReader.ReadInt32();
                MyReader.ReadInt32();

                // Door where the robot enters the level, followed by the starting state of the
                // red, green and yellow levers.
                Globals.LevelStartingDoor = MyReader.ReadString();
                Globals.LeverRedOn = MyReader.ReadBoolean();
                Globals.LeverGreenOn = MyReader.ReadBoolean();
                Globals.LeverYellowOn = MyReader.ReadBoolean();

                // Each pass of this loop reads one section.
                while (true)
                {
                    CLevelSection MyLevelSection = new CLevelSection();

                    // The section name is the first value of a section, so an EndOfStreamException
                    // here is the normal end of the file; the same exception thrown by any later
                    // read is not caught and leaves the method.
                    try
                    {
                        MyLevelSection.Name = MyReader.ReadString();
                    }
                    catch (EndOfStreamException)
                    {
                        // End of file reached
                        SaveLevel();
                        ResetElapsedTime();

                        // Exits the endless level reading loop
                        break;
                    }

                    // Section header, read in this order: fixed camera, out-of-camera sounds,
                    // colour, background, alternative clouds, darkness and song.
                    MyLevelSection.CameraYFixed = MyReader.ReadBoolean();
                    MyLevelSection.CameraYFixedOutOfCameraSounds = MyReader.ReadBoolean();
                    MyLevelSection.Color = (ESectionColor)MyReader.ReadInt32();
                    MyLevelSection.Background = (EBackground)MyReader.ReadInt32();
                    MyLevelSection.BackgroundAlternativeClouds = MyReader.ReadBoolean();
                    MyLevelSection.Darkness = MyReader.ReadBoolean();
                    MyLevelSection.Song = (EGameSong)MyReader.ReadInt32();

                    // XNA 4.0, LoadSectionTextures() is called earlier to assign the content loader to the textures, even if the textures cannot be hadeld after the section color changes
                    Textures.LoadSectionTextures(Content, MyLevelSection.Color);

                    // The grid is stored row by row: for each y, each x, then every layer of that
                    // cell, followed by the cell's one optional sprite. Rows are read top to
                    // bottom and cells left to right, so the cells above and to the left are
                    // already filled when a cell is read, which the door and laser cases below
                    // rely on.
                    int HorizontalBlocks = MyReader.ReadInt32();
                    int VerticalBlocks = MyReader.ReadInt32();
                    // The array always has room for 4 layers; the loop below fills layers 0 to
                    // Constants.LastLayerIndex.
                    MyLevelSection.Blocks = new CGameBlock[4, HorizontalBlocks, VerticalBlocks];

                    for (int y = 0; y <= VerticalBlocks - 1; y++)
                    {
                        for (int x = 0; x <= HorizontalBlocks - 1; x++)
                        {
                            for (int LayerIndex = 0; LayerIndex <= Constants.LastLayerIndex; LayerIndex++)
                            {
                                EBlockCode BlockCode = (EBlockCode)MyReader.ReadInt32();
                                // GetGameBlockByCode gives a shared prototype, or null for an
                                // empty cell; the prototype is cloned before any position field is
                                // set, so blocks do not share state.
                                MyLevelSection.Blocks[LayerIndex, x, y] = GameElements.GetGameBlockByCode(BlockCode);

                                if (MyLevelSection.Blocks[LayerIndex, x, y] != null)
                                {
                                    MyLevelSection.Blocks[LayerIndex, x, y] = (CGameBlock)MyLevelSection.Blocks[LayerIndex, x, y].Clone();

                                    // Every block records its own rectangle, layer and grid
                                    // position so later code can locate and draw it without
                                    // searching the grid.
                                    MyLevelSection.Blocks[LayerIndex, x, y].ImageFileName = null;
                                    MyLevelSection.Blocks[LayerIndex, x, y].Rectangle = Globals.Block2Rectangle(x, y);
                                    MyLevelSection.Blocks[LayerIndex, x, y].BlockLayer = LayerIndex;
                                    MyLevelSection.Blocks[LayerIndex, x, y].BlockX = x;
                                    MyLevelSection.Blocks[LayerIndex, x, y].BlockY = y;

                                    // Door blocks carry two strings in the file: their name and
                                    // their destination.
                                    if (MyLevelSection.Blocks[LayerIndex, x, y].IsDoor)
                                    {
                                        MyLevelSection.Blocks[LayerIndex, x, y].DoorName = MyReader.ReadString();
                                        MyLevelSection.Blocks[LayerIndex, x, y].DoorDestination = MyReader.ReadString();

                                        // A save icon directly above the door in the same layer
                                        // marks a save door; that row was read earlier, so the
                                        // icon is already in the array. The destination is then
                                        // replaced with the door's own name: a door named 12 whose
                                        // stored destination is 30 ends up with destination 12.
                                        if (y - 1 >= 0
                                            && MyLevelSection.Blocks[LayerIndex, x, y - 1] != null
                                            && MyLevelSection.Blocks[LayerIndex, x, y - 1].Code == EBlockCode.DoorSaveIcon)
                                        {
                                            MyLevelSection.Blocks[LayerIndex, x, y].IsSaveDoor = true;
                                            // Saver doors are reciprocal to have only one door number for them
                                            MyLevelSection.Blocks[LayerIndex, x, y].DoorDestination = MyLevelSection.Blocks[LayerIndex, x, y].DoorName;
                                        }
                                    }

                                    // Some block types carry extra fields straight after their
                                    // code and some spawn sprites; a block code without a case
                                    // here has no extra data in the file.
                                    switch (BlockCode)
                                    {
                                        // Question blocks store which bonus sprite they release
                                        // and whether it moves to the right.
                                        case EBlockCode.QuestionBlock:
                                            MyLevelSection.Blocks[LayerIndex, x, y].BonusCode = (ESpriteCode)MyReader.ReadInt32();
                                            MyLevelSection.Blocks[LayerIndex, x, y].BonusGoRight = MyReader.ReadBoolean();
                                            break;

                                        // Every falling block gets a matching sprite cloned from
                                        // its prototype, placed at the block plus the sprite's
                                        // image offset and linked back through SourceBlock.
                                        case EBlockCode.FallingBlockFloor:
                                        case EBlockCode.FallingBlockCeiling:
                                            // A falling platform is added when the falling block is located
                                            CGameSprite FallingSprite = (CGameSprite)GameElements.GetGameSpriteByCode((BlockCode == EBlockCode.FallingBlockFloor ? ESpriteCode.FallingBlockFloor : ESpriteCode.FallingBlockCeiling)).Clone();
                                            FallingSprite.Rectangle.X = MyLevelSection.Blocks[LayerIndex, x, y].Rectangle.X + (int)FallingSprite.ImageOffset.X;
                                            FallingSprite.Rectangle.Y = MyLevelSection.Blocks[LayerIndex, x, y].Rectangle.Y + (int)FallingSprite.ImageOffset.Y;
                                            FallingSprite.SourceBlock = MyLevelSection.Blocks[LayerIndex, x, y];
                                            MyLevelSection.Sprites.Add(FallingSprite);
                                            break;

                                        // Lava stores whether it works as a refuel point.
                                        case EBlockCode.LavaAnimation:
                                            MyLevelSection.Blocks[LayerIndex, x, y].IsRefuelPoint = MyReader.ReadBoolean();
                                            break;

                                        // A bottom emitter fills the column above it with beam
                                        // sprites, cell by cell, up to but not including the
                                        // matching top emitter in the same layer: with the bottom
                                        // at y 5 and the top at y 2, beams go into rows 4 and 3.
                                        // Without a top emitter the beam runs up to row 0.
                                        // AddSprite is used, so in dark sections the beams also
                                        // become lights.
                                        case EBlockCode.LaserVerticalBottomRed:
                                            if (y - 1 >= 0)
                                            {
                                                for (int ii = y - 1; ii >= 0; ii += -1)
                                                {
                                                    if (MyLevelSection.Blocks[LayerIndex, x, ii] != null && MyLevelSection.Blocks[LayerIndex, x, ii].Code == EBlockCode.LaserVerticalTopRed)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        AddSprite(MyLevelSection, ESpriteCode.LaserVerticalRed, x, ii);
                                                    }
                                                }
                                            }
                                            break;

                                        // The horizontal red laser works the same way from the
                                        // right emitter leftwards to the left emitter of the same
                                        // row, which was read earlier because x increases along a
                                        // row.
                                        case EBlockCode.LaserHorizontalRightRed:
                                            if (x - 1 >= 0)
                                            {
                                                for (int ii = x - 1; ii >= 0; ii += -1)
                                                {
                                                    if (MyLevelSection.Blocks[LayerIndex, ii, y] != null && MyLevelSection.Blocks[LayerIndex, ii, y].Code == EBlockCode.LaserHorizontalLeftRed)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        AddSprite(MyLevelSection, ESpriteCode.LaserHorizontalRed, ii, y);
                                                    }
                                                }
                                            }
                                            break;

                                        // The green vertical laser is filled exactly like the red
                                        // one, with its own emitter and beam codes.
                                        case EBlockCode.LaserVerticalBottomGreen:
                                            if (y - 1 >= 0)
                                            {
                                                for (int ii = y - 1; ii >= 0; ii += -1)
                                                {
                                                    if (MyLevelSection.Blocks[LayerIndex, x, ii] != null && MyLevelSection.Blocks[LayerIndex, x, ii].Code == EBlockCode.LaserVerticalTopGreen)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        AddSprite(MyLevelSection, ESpriteCode.LaserVerticalGreen, x, ii);
                                                    }
                                                }
                                            }
                                            break;

                                        // The green horizontal laser is filled like the red
                                        // horizontal one.
                                        case EBlockCode.LaserHorizontalRightGreen:
                                            if (x - 1 >= 0)
                                            {
                                                for (int ii = x - 1; ii >= 0; ii += -1)
                                                {
                                                    if (MyLevelSection.Blocks[LayerIndex, ii, y] != null && MyLevelSection.Blocks[LayerIndex, ii, y].Code == EBlockCode.LaserHorizontalLeftGreen)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        AddSprite(MyLevelSection, ESpriteCode.LaserHorizontalGreen, ii, y);
                                                    }
                                                }
                                            }
                                            break;

                                        // A saw block stores a start angle, a rotation speed and
                                        // how many saws it holds. Each saw starts centred on the
                                        // block with a radius of (width + 10) times its index, so
                                        // the saws line up along one arm: for 40-pixel saws and a
                                        // length of 3 the radii are 0, 50 and 100. The stored
                                        // angle is shifted by -90 before use.
                                        case EBlockCode.Saw:
                                            double SawRotateInitialAngle = MyReader.ReadDouble();
                                            double SawRotateVelocity = MyReader.ReadDouble();
                                            int SawLength = MyReader.ReadInt32();

                                            for (int ii = 0; ii <= SawLength - 1; ii++)
                                            {
                                                CGameSprite MySaw = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.Saw).Clone();

                                                Rectangle SawBlockRectangle = MyLevelSection.Blocks[LayerIndex, x, y].Rectangle;

                                                MySaw.StartingPoint = new Point(SawBlockRectangle.X + ((SawBlockRectangle.Width - MySaw.Rectangle.Width) / 2), SawBlockRectangle.Y + ((SawBlockRectangle.Height - MySaw.Rectangle.Height) / 2));
                                                MySaw.Rectangle.Location = MySaw.StartingPoint;

                                                MySaw.Radius = (MySaw.Rectangle.Width + 10) * ii;
                                                MySaw.Angle = SawRotateInitialAngle - 90;
                                                MySaw.AngleVelocity = SawRotateVelocity;

                                                MyLevelSection.Sprites.Add(MySaw);
                                            }
                                            break;

                                        // A spikes ball uses the same three fields but creates a
                                        // single sprite whose radius is the stored length itself.
                                        case EBlockCode.CircularSpikesBall:
                                            double CircularSpikesBallRotateInitialAngle = MyReader.ReadDouble();
                                            double CircularSpikesBallRotateVelocity = MyReader.ReadDouble();
                                            int CircularSpikesBallLength = MyReader.ReadInt32();

                                            CGameSprite MyCircularSpikesBall = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.CircularSpikesBall).Clone();

                                            Rectangle CircularSpikesBallBlockRectangle = MyLevelSection.Blocks[LayerIndex, x, y].Rectangle;

                                            MyCircularSpikesBall.StartingPoint = new Point(CircularSpikesBallBlockRectangle.X + ((CircularSpikesBallBlockRectangle.Width - MyCircularSpikesBall.Rectangle.Width) / 2), CircularSpikesBallBlockRectangle.Y + ((CircularSpikesBallBlockRectangle.Height - MyCircularSpikesBall.Rectangle.Height) / 2));
                                            MyCircularSpikesBall.Rectangle.Location = MyCircularSpikesBall.StartingPoint;

                                            MyCircularSpikesBall.Radius = CircularSpikesBallLength;
                                            MyCircularSpikesBall.Angle = CircularSpikesBallRotateInitialAngle - 90;
                                            MyCircularSpikesBall.AngleVelocity = CircularSpikesBallRotateVelocity;

                                            MyLevelSection.Sprites.Add(MyCircularSpikesBall);
                                            break;
                                    }
                                }
                            }

                            // After all layers of a cell comes the cell's sprite code; 0 means no
                            // sprite and no more data for the cell.
                            ESpriteCode MySpriteCode = (ESpriteCode)MyReader.ReadInt32();

                            if (MySpriteCode != 0)
                            {
                                // The put-right flag goes into the static field so that
                                // SetSpriteLocationFromBlockLocation applies it while AddSprite
                                // places this sprite, and is also kept locally for the PutRight
                                // property.
                                bool MyPutRight = PutRightNextSprite = MyReader.ReadBoolean();
                                CGameSprite MySprite2 = null;
                                CGameSprite MySprite3 = null;

                                // MySprite2 and MySprite3 come back filled only for spotlights,
                                // holding their light and their mobile part.
                                CGameSprite MySprite = AddSprite(MyLevelSection, MySpriteCode, x, y, ref MySprite2, ref MySprite3);

                                MySprite.ImageFileName = null;
                                // Fields shared by every sprite, in file order: horizontal speed,
                                // vertical speed, facing, active, timer and interval.
                                MySprite.HorizontalVelocity = MyReader.ReadSingle();
                                MySprite.VerticalVelocity = MyReader.ReadSingle();
                                MySprite.LookingRight = MyReader.ReadBoolean();
                                MySprite.Active = MyReader.ReadBoolean();
                                MySprite.Timer = MyReader.ReadInt32();
                                MySprite.Interval = MyReader.ReadInt32();

                                MySprite.PutRight = MyPutRight;

                                // Spotlights then store one angle and one angle speed, shared by
                                // their light and mobile part, which both keep a reference to the
                                // spotlight body; info monitors store which panel bitmap they
                                // show.
                                switch (MySprite.Code)
                                {
                                    case ESpriteCode.SpotlightTop:
                                    case ESpriteCode.SpotlightBottom:
                                    case ESpriteCode.SpotlightLeft:
                                    case ESpriteCode.SpotlightRight:
                                        MySprite2.Angle = MySprite3.Angle = MyReader.ReadDouble();
                                        MySprite2.AngleVelocity = MySprite3.AngleVelocity = MyReader.ReadDouble();

                                        MySprite2.SourceSprite = MySprite3.SourceSprite = MySprite;
                                        break;
                                    case ESpriteCode.InfoMonitor:
                                        MySprite.InfoPanelBitmap = (EInfoPanelBitmap)MyReader.ReadInt32();
                                        break;
                                }
                                // The starting speeds are copied only after every speed field has
                                // been read, so they hold the values from the file.
                                MySprite.StartingHorizontalVelocity = MySprite.HorizontalVelocity;
                                MySprite.StartingVerticalVelocity = MySprite.VerticalVelocity;

                                // Whether a gear uses its inverse code depends only on x + y: the
                                // inverse is used where (x + y) mod 4 is 0 or 3. For x + y of 3
                                // and 4 the gear is inverse, for 5 and 6 it is not, and for 7 and
                                // 8 it is again.
                                if (MySprite.Code == ESpriteCode.Gear || MySprite.Code == ESpriteCode.GearDark)
                                {
                                    if ((x + y) % 4 == 0 || (x + y + 1) % 4 == 0)
                                    {
                                        MySprite.Code = (MySprite.Code == ESpriteCode.Gear) ? ESpriteCode.GearInverse : ESpriteCode.GearDarkInverse;
                                    }
                                }

                                // For submarines and yellow helicopters that move vertically, the
                                // stored horizontal speed only decides the facing and is then
                                // cleared, so a value of -2 makes the sprite face left and move
                                // only up and down. StartingHorizontalVelocity was already copied
                                // from the file value above.
                                if (MySprite.Code == ESpriteCode.Submarine || MySprite.Code == ESpriteCode.HelicopterYellow)
                                {
                                    if (MySprite.VerticalVelocity != 0)
                                    {
                                        MySprite.LookingRight = (MySprite.HorizontalVelocity >= 0);
                                        MySprite.HorizontalVelocity = 0;
                                    }
                                }
                            }
                        }
                    }

                    // A section is added to the level only after its whole grid has been read.
                    Globals.LevelSections.Add(MyLevelSection);
                }
            }
        }

        /// <summary>
        /// Places a sprite given the pixel coordinates of a block's top-left corner, using a rule
        /// per sprite code: centred on the block, standing on it, shifted by fixed amounts, or
        /// moved by the prototype's ImageOffset for any other code. LightWeak and LeverLight treat
        /// the point as their centre instead. A null sprite is ignored and leaves
        /// PutRightNextSprite set.
        /// </summary>
        public static void SetSpriteLocationFromBlockLocation(CGameSprite Sprite, int X, int Y)
        {
            if (Sprite == null)
                return;

            switch (Sprite.Code)
            {
                // Big sprites are centered in a small 40x40 block
                case ESpriteCode.SpikesTank:
                case ESpriteCode.LavaDrop:
                case ESpriteCode.SpikesBall:
                case ESpriteCode.MobilePlatform:
                case ESpriteCode.Saw:
                case ESpriteCode.CircularSpikesBall:
                case ESpriteCode.GoldenGateBridge5:
                    // Centring: with the 40-pixel block of the comment above and a 120-pixel
                    // sprite, X moves 40 to the left, so the sprite overhangs the block by 40 on
                    // each side.
                    Sprite.Rectangle.X = X - (Sprite.Rectangle.Width - Constants.BlockSize) / 2;
                    Sprite.Rectangle.Y = Y - (Sprite.Rectangle.Height - Constants.BlockSize) / 2;
                    break;

                case ESpriteCode.RollingSpikesBall:
                    Sprite.Rectangle.X = X - (Sprite.Rectangle.Width - Constants.BlockSize) / 2;
                    // Centred like the group above, then lowered by 2 pixels.
                    Sprite.Rectangle.Y = Y - (Sprite.Rectangle.Height - Constants.BlockSize) / 2 + 2;
                    break;

                case ESpriteCode.Cannon:
                    Sprite.Rectangle.X = X;
                    // The image offset is applied twice, and on the vertical axis only.
                    Sprite.Rectangle.Y = Y + (int)Sprite.ImageOffset.Y * 2;
                    break;

                case ESpriteCode.EndMonitor:
                    Sprite.Rectangle.X = X + 20;
                    // Starts 20 pixels right of the block's left edge, with its bottom edge on the
                    // block's bottom edge.
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.InfoMonitor:
                case ESpriteCode.StreetLight:
                case ESpriteCode.StreetLightModern1:
                case ESpriteCode.StreetLightModern1B:
                case ESpriteCode.StreetLightModern1C:
                case ESpriteCode.StreetLightModern2:
                case ESpriteCode.ClassicColumn6:
                case ESpriteCode.ClassicColumn8:
                case ESpriteCode.ClassicColumn10:
                case ESpriteCode.ClassicColumn12:
                case ESpriteCode.WarningSign:
                case ESpriteCode.WindTurbine1:
                case ESpriteCode.PalmTree:
                case ESpriteCode.Cactus:
                    Sprite.Rectangle.X = X - (Sprite.Rectangle.Width - Constants.BlockSize) / 2;
                    // Centred horizontally and standing on the block: the bottom edge matches the
                    // block's bottom, so tall sprites such as columns reach upwards.
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.SpotlightBottom:
                case ESpriteCode.LeverRed:
                case ESpriteCode.LeverGreen:
                case ESpriteCode.LeverYellow:
                case ESpriteCode.StreetLightModern1Right:
                case ESpriteCode.StreetLightModern1BRight:
                case ESpriteCode.SafetyCone:
                    Sprite.Rectangle.X = X;
                    // Left edge on the block's left edge, standing on the block.
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.SpotlightRight:
                    // Right edge on the block's right edge, top edge on the block's top.
                    Sprite.Rectangle.X = X + Constants.BlockSize - Sprite.Rectangle.Width;
                    Sprite.Rectangle.Y = Y;
                    break;

                case ESpriteCode.StreetLightModern1Left:
                case ESpriteCode.StreetLightModern1BLeft:
                    // Right edge on the block's right edge and standing on the block, so the
                    // sprite extends to the left.
                    Sprite.Rectangle.X = X - Sprite.Rectangle.Width + Constants.BlockSize;
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.StreetLightLeft:
                    Sprite.Rectangle.X = X;
                    // Street lights with a side arm sit 80 pixels above the block, on its left
                    // edge here and with their right edge on the block's right edge below.
                    Sprite.Rectangle.Y = Y - 80;
                    break;

                case ESpriteCode.StreetLightRight:
                    Sprite.Rectangle.X = X - Sprite.Rectangle.Width + Constants.BlockSize;
                    Sprite.Rectangle.Y = Y - 80;
                    break;

                case ESpriteCode.Light1:
                case ESpriteCode.Light1B:
                    Sprite.Rectangle.X = X - (Sprite.Rectangle.Width - Constants.BlockSize) / 2;
                    // Centred horizontally and 15 pixels below the point.
                    Sprite.Rectangle.Y = Y + 15;
                    break;

                case ESpriteCode.Light2:
                    Sprite.Rectangle.X = X - (Sprite.Rectangle.Width - Constants.BlockSize) / 2;
                    // Centred horizontally, with its vertical middle 55 pixels below the point.
                    Sprite.Rectangle.Y = Y + 55 - Sprite.Rectangle.Height / 2;
                    break;

                case ESpriteCode.LightWeak:
                case ESpriteCode.LeverLight:
                    // Centred on the point itself; AddSpritePixel passes these lights points
                    // worked out from a parent sprite such as a lever or a spotlight.
                    Sprite.Rectangle.X = X - Sprite.Rectangle.Width / 2;
                    Sprite.Rectangle.Y = Y - Sprite.Rectangle.Height / 2;
                    break;

                case ESpriteCode.BalancedLampStandRight:
                    // Balanced lamp parts use fixed offsets up and to the left of the block
                    // corner.
                    Sprite.Rectangle.X = X - 40;
                    Sprite.Rectangle.Y = Y - 40;
                    break;

                case ESpriteCode.BalancedLampStandLeft:
                    Sprite.Rectangle.X = X - 0;
                    Sprite.Rectangle.Y = Y - 40;
                    break;

                case ESpriteCode.BalancedLampRight:
                    Sprite.Rectangle.X = X - 40;
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.BalancedLampLeft:
                    Sprite.Rectangle.X = X - 80;
                    Sprite.Rectangle.Y = Y + Constants.BlockSize - Sprite.Rectangle.Height;
                    break;

                case ESpriteCode.Gear:
                case ESpriteCode.GearInverse:
                case ESpriteCode.GearDark:
                case ESpriteCode.GearDarkInverse:
                case ESpriteCode.MeccanoBelt1:
                case ESpriteCode.MeccanoBelt2:
                case ESpriteCode.MeccanoBelt1Dark:
                case ESpriteCode.MeccanoBelt2Dark:
                    // Gears and meccano belts sit 20 pixels right of and below the block corner.
                    Sprite.Rectangle.X = X + 20;
                    Sprite.Rectangle.Y = Y + 20;
                    break;

                default:
                    Sprite.Rectangle.X = X + (int)Sprite.ImageOffset.X;
                    Sprite.Rectangle.Y = Y + (int)Sprite.ImageOffset.Y;
                    break;
            }

            // The put-right shift is applied after whichever rule placed the sprite, and the flag
            // is cleared before AddSpritePixel creates any child sprite, so only the parent is
            // shifted directly.
            if (PutRightNextSprite)
            {
                Sprite.Rectangle.X += 20;
                PutRightNextSprite = false;
            }
        }

        /// <summary>
        /// Creates a sprite at a pixel position and files it into the section lists, returning null
        /// when the code has no prototype. The clone is placed first, then added to Sprites,
        /// IlluminationSprites or both, and then any companion sprites it needs are created through
        /// this same method from its final rectangle. Sprite2 and Sprite3 are filled only for
        /// spotlights, so the caller can set up their light and mobile part.
        /// </summary>
        public static CGameSprite AddSpritePixel(CLevelSection LevelSection, ESpriteCode SpriteCode, int X, int Y, ref CGameSprite Sprite2, ref CGameSprite Sprite3)
        {
            CGameSprite MySprite = GameElements.GetGameSpriteByCode(SpriteCode);

            if (MySprite != null)
            {
                MySprite = (CGameSprite)MySprite.Clone();
                SetSpriteLocationFromBlockLocation(MySprite, X, Y);

                // In dark sections laser beams also go into the lighting list; in lit sections
                // they are only ordinary sprites.
                switch (MySprite.Code)
                {
                    case ESpriteCode.LaserHorizontalRed:
                    case ESpriteCode.LaserVerticalRed:
                    case ESpriteCode.LaserHorizontalGreen:
                    case ESpriteCode.LaserVerticalGreen:
                        if (LevelSection.Darkness)
                        {
                            LevelSection.IlluminationSprites.Add(MySprite);
                        }
                        break;
                }

                // Light sprites go only into IlluminationSprites, so DrawDarkness draws them into
                // the lighting layer and DrawSprites never sees them.
                switch (MySprite.Code)
                {
                    case ESpriteCode.MobilePlatform:
                        LevelSection.MobilePlatformSprites.Add(MySprite);
                        LevelSection.Sprites.Add(MySprite);
                        break;

                    case ESpriteCode.Light1:
                    case ESpriteCode.Light1B:
                    case ESpriteCode.Light2:
                    case ESpriteCode.LightWeak:
                    case ESpriteCode.BalancedLampLightRight:
                    case ESpriteCode.BalancedLampLightLeft:
                    case ESpriteCode.FluorescentLampLight:
                    case ESpriteCode.SpotlightLight:
                    case ESpriteCode.LeverLight:
                    case ESpriteCode.SubmarineLight:
                        LevelSection.IlluminationSprites.Add(MySprite);
                        break;

                    case ESpriteCode.SpikesTank:
                    case ESpriteCode.RollingSpikesBall:
                        // Sprites are put in top of all sprites, so the big spikes balls are drawn over tanks
                        LevelSection.Sprites.Insert(0, MySprite);
                        break;

                    default:
                        LevelSection.Sprites.Add(MySprite);
                        break;
                }

                // Companion sprites are placed from the parent's final rectangle, so the parent's
                // per-code offset and any put-right shift carry over to them.
                switch (MySprite.Code)
                {
                    case ESpriteCode.StreetLight:
                    case ESpriteCode.StreetLightRight:
                        AddSpritePixel(LevelSection, ESpriteCode.Light2, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightLeft:
                        // The left-armed street light gets its lamp 40 pixels into the sprite.
                        AddSpritePixel(LevelSection, ESpriteCode.Light2, MySprite.Rectangle.X + 40, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1:
                    case ESpriteCode.StreetLightModern1C:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1B:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1B, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1Left:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1BLeft:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1B, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1Right:
                        // Right-armed lights get their lamp 40 pixels in from the sprite's right
                        // edge.
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.Right - 40, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.StreetLightModern1BRight:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1B, MySprite.Rectangle.Right - 40, MySprite.Rectangle.Y);
                        break;

                    // Three lamps: at the left edge, in the middle for a 40-wide lamp, and 40 in
                    // from the right edge; for a 200-wide sprite at X 100 they are at 100, 180 and
                    // 260.
                    case ESpriteCode.StreetLightModern2:
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.X + (MySprite.Rectangle.Width - 40) / 2, MySprite.Rectangle.Y);
                        AddSpritePixel(LevelSection, ESpriteCode.Light1, MySprite.Rectangle.Right - 40, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.BalancedLampRight:
                        // A weak glow and the lamp's light at fixed offsets from the lamp; the
                        // left-facing lamp below takes the same kind of offsets from its right
                        // edge.
                        AddSpritePixel(LevelSection, ESpriteCode.LightWeak, MySprite.Rectangle.X + 110, MySprite.Rectangle.Y + 43);
                        AddSpritePixel(LevelSection, ESpriteCode.BalancedLampLightRight, MySprite.Rectangle.X - 40, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.BalancedLampLeft:
                        AddSpritePixel(LevelSection, ESpriteCode.LightWeak, MySprite.Rectangle.Right - 110, MySprite.Rectangle.Y + 43);
                        AddSpritePixel(LevelSection, ESpriteCode.BalancedLampLightLeft, MySprite.Rectangle.Right + 40 - 480, MySprite.Rectangle.Y);
                        break;

                    case ESpriteCode.FluorescentLamp:
                        // The light's size is read from its prototype so the light can be centred
                        // horizontally under the lamp, with its vertical middle on the lamp's
                        // bottom edge.
                        Rectangle FluorescentLampLightRectangle = GameElements.GetGameSpriteByCode(ESpriteCode.FluorescentLampLight).Rectangle;
                        AddSpritePixel(LevelSection, ESpriteCode.FluorescentLampLight, MySprite.Rectangle.X - (FluorescentLampLightRectangle.Width - MySprite.Rectangle.Width) / 2, MySprite.Rectangle.Bottom - FluorescentLampLightRectangle.Height / 2);
                        break;

                    case ESpriteCode.WindTurbine1:
                        // Turbine blades and fan parts start at a random angle; this draws from
                        // Globals.Random, which is seeded with 0 in demo and test mode, so those
                        // runs stay repeatable only while sprites are created in the same order.
                        CGameSprite WindTurbine2 = AddSpritePixel(LevelSection, ESpriteCode.WindTurbine2, MySprite.Rectangle.X + 20, MySprite.Rectangle.Y + 20);
                        WindTurbine2.DrawAngle = Globals.Random.NextDouble() * 2 * Math.PI;
                        break;

                    case ESpriteCode.SpotlightBottom:
                    case ESpriteCode.SpotlightTop:
                        // Each spotlight gets a weak glow, a rotating light and a mobile part,
                        // anchored at the same point of the body; the last two are handed back
                        // through Sprite2 and Sprite3 so LoadLevelFromFile can give them their
                        // shared angle.
                        AddSpritePixel(LevelSection, ESpriteCode.LightWeak, MySprite.Rectangle.X + 20, MySprite.Rectangle.Y + 40);
                        Sprite2 = AddSpritePixel(LevelSection, ESpriteCode.SpotlightLight, MySprite.Rectangle.X + 20, MySprite.Rectangle.Y + 40);
                        Sprite3 = AddSpritePixel(LevelSection, ESpriteCode.SpotlightMobilePart, MySprite.Rectangle.X + 20, MySprite.Rectangle.Y + 40);
                        break;

                    case ESpriteCode.SpotlightLeft:
                    case ESpriteCode.SpotlightRight:
                        AddSpritePixel(LevelSection, ESpriteCode.LightWeak, MySprite.Rectangle.X + 40, MySprite.Rectangle.Y + 20);
                        Sprite2 = AddSpritePixel(LevelSection, ESpriteCode.SpotlightLight, MySprite.Rectangle.X + 40, MySprite.Rectangle.Y + 20);
                        Sprite3 = AddSpritePixel(LevelSection, ESpriteCode.SpotlightMobilePart, MySprite.Rectangle.X + 40, MySprite.Rectangle.Y + 20);
                        break;

                    case ESpriteCode.Fan1:
                        CGameSprite Fan2 = AddSpritePixel(LevelSection, ESpriteCode.Fan2, MySprite.Rectangle.X + MySprite.Rectangle.Width / 2, MySprite.Rectangle.Y + MySprite.Rectangle.Height / 2);
                        Fan2.DrawAngle = Globals.Random.NextDouble() * 2 * Math.PI;
                        break;

                    case ESpriteCode.Submarine:
                        // The submarine light keeps a reference to its submarine through
                        // SourceSprite.
                        CGameSprite SubmarineLight = AddSpritePixel(LevelSection, ESpriteCode.SubmarineLight, MySprite.Rectangle.X, MySprite.Rectangle.Y);
                        SubmarineLight.SourceSprite = MySprite;
                        break;

                    case ESpriteCode.LeverRed:
                    case ESpriteCode.LeverGreen:
                    case ESpriteCode.LeverYellow:
                        // Each lever gets a light 32 pixels right and 19 down from its corner,
                        // linked back to the lever through SourceSprite.
                        CGameSprite LeverLight = AddSpritePixel(LevelSection, ESpriteCode.LeverLight, MySprite.Rectangle.X + 32, MySprite.Rectangle.Y + 19);
                        LeverLight.SourceSprite = MySprite;
                        break;
                }

                // The start point is taken after all placement, so it includes the put-right
                // shift.
                MySprite.StartingPoint = MySprite.Rectangle.Location;
                MySprite.Angle = Globals.Pixel2BlockX(X * 90);
            }

            return MySprite;
        }

        public static CGameSprite AddSpritePixel(CLevelSection LevelSection, ESpriteCode SpriteCode, int X, int Y)
        {
            // Alternative overload without sprite2 and sprite3 references
            CGameSprite Sprite2 = null;
            CGameSprite Sprite3 = null;

            return AddSpritePixel(LevelSection, SpriteCode, X, Y, ref Sprite2, ref Sprite3);
        }

        /// <summary>
        /// Block-grid form of AddSpritePixel that turns block coordinates into pixels before
        /// placing the sprite. The range tests rely on the medium block codes being consecutive in
        /// ESpriteCode; for a sprite in one of those ranges, the block in every layer of the same
        /// cell is marked unbreakable.
        /// </summary>
        public CGameSprite AddSprite(CLevelSection LevelSection, ESpriteCode SpriteCode, int BlockX, int BlockY, ref CGameSprite Sprite2, ref CGameSprite Sprite3)
        {
            // Blocks under wind turbine belts can't be broken
            if ((SpriteCode >= ESpriteCode.BlockMedium1 && SpriteCode <= ESpriteCode.BlockMedium16)
                || (SpriteCode >= ESpriteCode.BlockMediumAlt1 && SpriteCode <= ESpriteCode.BlockMediumAlt16)
                || (SpriteCode >= ESpriteCode.BlockMediumExtra1 && SpriteCode <= ESpriteCode.BlockMediumExtra4))
            {
                for (int LayerIndex = 0; LayerIndex <= Constants.LastLayerIndex; LayerIndex++)
                {
                    if (LevelSection.Blocks[LayerIndex, BlockX, BlockY] != null)
                    {
                        LevelSection.Blocks[LayerIndex, BlockX, BlockY].IsBreakable = false;
                    }
                }
            }

            return AddSpritePixel(LevelSection, SpriteCode, Globals.Block2PixelX(BlockX), Globals.Block2PixelY(BlockY), ref Sprite2, ref Sprite3);
        }

        public CGameSprite AddSprite(CLevelSection LevelSection, ESpriteCode SpriteCode, int BlockX, int BlockY)
        {
            // Alternative overload without sprite2 and sprite3 references
            CGameSprite Sprite2 = null;
            CGameSprite Sprite3 = null;

            return AddSprite(LevelSection, SpriteCode, BlockX, BlockY, ref Sprite2, ref Sprite3);
        }

        /// <summary>
        /// Puts the end-door bonus back to its start: no nearest door or monitor, not activated,
        /// door closed at angle 0, monitor showing item 1 and stepping at the starting interval.
        /// GameUpdate advances this state every frame. LoadLevelFromFile always resets it;
        /// PlayLevel resets it again only when the bonus was started but not paid out, so a
        /// finished bonus survives a restart.
        /// </summary>
        public void ResetEndDoorAndMonitor()
        {
            Globals.NearestEndDoor = null;
            Globals.NearestEndMonitor = null;

            Globals.EndBonusActivated = false;
            Globals.EndBonusGiven = false;
            Globals.EndBonusBlinking = false;
            Globals.EndBonusMonitorItem = 1;
            Globals.EndBonusIntervalFrames = Constants.EndBonusStartingIntarvalFrames;
            Globals.EndBonusChangeIntervalFrames = 0;

            Globals.EndDoorOpen = false;
            Globals.EndDoorAngle = 0;
            Globals.EndBonusFrame = 0;
            Globals.EndBonusWonItem = 0;
            Globals.EndBonusBlinkingCounter = 0;
            Globals.EndBonusBlinkingFrames = 0;
        }

        /// <summary>
        /// Loads the English texts, lets the base class create the device and run LoadContent, sets
        /// a fixed time step and counts the level files present on disk.
        /// </summary>
        protected override void Initialize()
        {
            string GameLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            Texts.LoadEnglish();

            base.Initialize();

            // XNA 4.0 - Update() is called 120 times per second even if it is lagged
            TargetElapsedTime = TimeSpan.FromTicks(833333 / 10);

            // StagesPerWorld[w] becomes the highest stage number found for world w, and entry 0
            // stands for world 0 with one stage. For worlds 1 to 9, stage 1 must exist or the
            // search stops; later stages only raise the count, so with stages 1, 2 and 4 on disk
            // the world counts 4 stages although stage 3 is absent. Entries are appended in world
            // order, which is what makes indexing by WorldNumber valid.
            Globals.StagesPerWorld = new List<int>();
            Globals.StagesPerWorld.Add(1);
            bool NoMoreWorlds = false;
            for (int WorldNumber = 1; WorldNumber <= 9 && !NoMoreWorlds; WorldNumber++)
            {
                for (int StageNumber = 1; StageNumber <= 9; StageNumber++)
                {
                    if (File.Exists(Globals.GetLevelFileString(WorldNumber, StageNumber)))
                    {
                        if (StageNumber == 1)
                        {
                            Globals.StagesPerWorld.Add(StageNumber);
                        }
                        Globals.StagesPerWorld[WorldNumber] = StageNumber;
                    }
                    else
                    {
                        if (StageNumber <= 1)
                        {
                            // A world without its first stage ends the search
                            NoMoreWorlds = true;
                            break;
                        }
                    }
                }
            }

            // With level files for worlds 1 and 2 only, the list holds 3 entries and LastWorld is
            // 2.
            Globals.LastWorld = Globals.StagesPerWorld.Count - 1;
        }

        /// <summary>
        /// Returns to the starting state: outside test mode a demo replay runs behind the main menu
        /// with the title song; with a test level, that level is loaded and played and the menu is
        /// disabled. In demo replay PlayLevel does not stop the music and LoadSection does not
        /// change it, so the title song started here keeps playing over the demo.
        /// </summary>
        public void ResetGame()
        {
            // Sounds Volume is not reset in the inner XNA 4.0 SoundEffect.MasterVolume
            SoundEffect.MasterVolume = Globals.GameOptions.SoundVolumeFactor;
            MediaPlayer.IsRepeating = true;

            Globals.EndSequenceMode = false;
            EndSequenceController = null;

            if (Globals.TestLevelMode == null)
            {
                StartDemoReplay();

                Globals.GameMenu.LoadMainMenu();

                MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor;
                MediaPlayer.Play(Songs.GameSongs[EGameSong.Title]);
                Songs.CurrentSong = Songs.GameSongs[EGameSong.Title];
            }
            else
            {
                // If TestLevel parameter is used, then load the desired level
                StartTestLevel();

                Globals.GameMenu.DisableMenu();
            }
        }

        /// <summary>
        /// Plays the end sequence level. The game data is cloned before its world and stage are set
        /// to 9, so the object Globals.GameData pointed to before keeps its own values.
        /// </summary>
        public void StartEndSequence()
        {
            Globals.GameData = (CGameData)Globals.GameData.Clone();
            Globals.GameData.World = 9;
            Globals.GameData.Stage = 9;

            Globals.EndSequenceMode = true;
            EndSequenceController = new CEndSequenceController();

            LoadLevelFromFile(Path.Combine(Constants.LevelsDirectory, Constants.EndSequenceLevelFileName));
            PlayLevel();
        }

        /// <summary>
        /// Runs the recorded demo as world 0, stage 0: the recorded input is read first so
        /// GameUpdate can feed it to the robot frame by frame, then the level is loaded and played
        /// at once.
        /// </summary>
        public void StartDemoReplay()
        {
            Globals.GameData = new CGameData();
            Globals.GameData.World = 0;
            Globals.GameData.Stage = 0;

            Globals.DemoReplayMode = true;

            GameInput.ReadRecordedInputState();
            LoadLevelFromFile(Globals.GetLevelFileString());
            PlayLevel();
        }

        /// <summary>
        /// Uses the given save as the game data, drops any recorded demo input so it cannot drive
        /// the robot, loads the level for that world and stage and shows the level intro screen;
        /// PlayLevel is not called here.
        /// </summary>
        public void StartNormalGame(CGameData SaveGame)
        {
            Globals.GameData = SaveGame;
            Globals.DemoReplayMode = false;

            if (GameInput.RecordedInputState != null)
            {
                GameInput.RecordedInputState.Clear();
                GameInput.RecordedInputState = null;
            }

            LoadLevelFromFile(Globals.GetLevelFileString());
            Globals.GameMenu.LoadLevelIntroScreen();
        }

        /// <summary>
        /// Starts world 0, stage 0 as an ordinary game with new game data.
        /// </summary>
        public void StartDemoLevelGame()
        {
            CGameData MyGameData = new CGameData();
            MyGameData.World = 0;
            MyGameData.Stage = 0;

            StartNormalGame(MyGameData);
        }

        /// <summary>
        /// Loads the level whose path is held in Globals.TestLevelMode and plays it straight away;
        /// in this mode GameUpdate records every input state, and reaching the end door writes the
        /// recording and exits.
        /// </summary>
        public void StartTestLevel()
        {
            Globals.GameData = new CGameData();
            Globals.GameData.World = 0;
            Globals.GameData.Stage = 0;

            Globals.DemoReplayMode = false;

            LoadLevelFromFile(Globals.TestLevelMode);
            PlayLevel();
        }

        /// <summary>
        /// Starts or restarts play from the SavedLevel snapshot: restores it, creates new robots,
        /// enters the starting door and starts a fade from black. LoadLevelFromFile must have run
        /// first, since SavedLevel and LevelStartingDoor come from it or from the last save door.
        /// GamePaused is cleared only at the very end, so GameUpdate does nothing while this runs.
        /// </summary>
        public void PlayLevel()
        {
            if (!Globals.DemoReplayMode)
            {
                Songs.CurrentSong = null;
                MediaPlayer.Stop();
            }

            LoadSavedLevel();

            InfoPanel.Initialize();

            // The new robot takes its batteries and laser from the Next values, which GameUpdate
            // sets back to the defaults once a dead robot has fallen far enough.
            Globals.Robot = new CRobot(Content, false);
            Globals.Robot.Batteries = Globals.NextPlayBatteries;
            Globals.Robot.HasLaser = Globals.NextPlayLaser;

            // The bonus Laser remains in the inventory
            if (Globals.Robot.HasLaser)
            {
                Globals.AddToInventory(GameElements.GetGameSpriteByCode(ESpriteCode.BonusLaser));
            }

            // The bad robot always starts fully charged and armed; whether it plays at all is
            // decided later by the section's sprites.
            Globals.BadRobot = new CRobot(Content, true);
            Globals.BadRobot.Batteries = Constants.BadRobotMaxBatteries;
            Globals.BadRobot.HasLaser = true;

            BadRobotController = new CBadRobotController(Globals.GetWorldDifficultyInteger(Constants.BadRobotRandomShotFramesFirstWorld, Constants.BadRobotRandomShotFramesLastWorld));

            CGameSprite.RAFirstRun = true;

            CLevelSection MySection;
            CGameBlock MyDoor;

            // Throws when no section holds the starting door, since the robot would have nowhere
            // to appear.
            if (Globals.GetDoorSectionAndBlock(Globals.LevelStartingDoor, out MySection, out MyDoor))
            {
                LoadSection(MySection, MyDoor);
            }
            else
            {
                throw new Exception("AZERROR - No existe la puerta inicial.");
            }

            if (Globals.EndBonusActivated && !Globals.EndBonusGiven)
            {
                ResetEndDoorAndMonitor();
            }

            // Starting a fade-out at its full level shows the level coming out of black; the
            // action after it is None, so GameUpdate only brings the picture and music back.
            Globals.InGameFadeToBlackLevel = Constants.FadeToBlackFramesLength;
            Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.FadeOut;
            Globals.InGameFadeToBlackFull = true;
            Globals.InGameFadeToBlackMusic = true;
            Globals.InGameFadeToBlackActionAfter = EInGameFadeToBlackActionAfter.None;

            // Garbage collection is forced when a new level section is loaded to avoid serious lags
            GC.Collect();

            // XNA 4.0 - Keep the timer in sync with real time
            ResetElapsedTime();

            // Copy of the game data as it was when play started.
            Globals.GameDataBeforePlayLevel = (CGameData)Globals.GameData.Clone();

            Globals.GamePaused = false;
        }

        /// <summary>
        /// Sets up the viewports, sprite batch and render targets and loads the font, textures,
        /// info panel content, sounds and songs.
        /// </summary>
        protected override void LoadContent()
        {
            DefaultViewport = GraphicsDevice.Viewport;

            MyViewPort = GraphicsDevice.Viewport;

            MyViewPort.Width = Constants.ScreenWidth;
            MyViewPort.Height = 600;
            // The play area is centred in the back buffer: with a 1280x720 back buffer and a
            // 1200-wide play area it would start at (40, 60).
            MyViewPort.X = (Constants.ScreenResolutionX - MyViewPort.Width) / 2;
            MyViewPort.Y = (Constants.ScreenResolutionY - MyViewPort.Height) / 2;

            MySpriteBatch = new SpriteBatch(GraphicsDevice);
            // The darkness target matches the play area so it can be drawn over it pixel for
            // pixel; the end door target matches the 40x80 door.
            DarknessRenderTarget = new RenderTarget2D(GraphicsDevice, Constants.ScreenWidth, Constants.ScreenHeight, false, SurfaceFormat.Color, DepthFormat.None);
            EndDoorRenderTarget = new RenderTarget2D(GraphicsDevice, 40, 80, false, SurfaceFormat.Color, DepthFormat.None);

            Textures.MenuSpriteFont = Content.Load<SpriteFont>("MenuSpriteFont");
            Textures.LoadTextures(Content);

            InfoPanel.LoadContent(Content);

            Sounds.LoadSounds(Content);
            Songs.LoadSongs(Content);

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void Update(GameTime MyGameTime)
        {
            base.Update(MyGameTime);
        }

        /// <summary>
        /// Works out CameraX and CameraY from the robot, then clamps both to the level.
        /// Horizontally the camera follows the robot at a fixed offset, CameraX = X + 18 - 600 = X
        /// - 582. Vertically, a section with a fixed camera shows whole screen-high pages and
        /// scrolls between them; otherwise CameraY follows the robot directly. While the robot is
        /// dead neither vertical target is updated, so the camera stays where the robot died.
        /// </summary>
        private void SetCamera()
        {
            // X horizontal camera
            Globals.CameraX = Convert.ToInt32(Globals.Robot.Position.X) + 18 - 600;

            // Y vertical camera
            if (Globals.CameraYFixed)
            {
                bool RobotFallingBelowCameraArea;

                if (!Globals.Robot.IsDead)
                {
                    // Finds the page containing the robot's centre by stepping down one screen
                    // height at a time until past it, then stepping back: with a screen height of
                    // 560 and the centre at 900, CameraNewY goes 0, 560, 1120 and ends at 560. A
                    // centre above 0 gives minus one screen height, which the clamp at the end
                    // raises to 0.
                    Globals.CameraNewY = 0;

                    while (true)
                    {
                        if (Globals.CameraNewY > Globals.Robot.Rectangle.Y + Globals.Robot.Rectangle.Height / 2)
                        {
                            Globals.CameraNewY -= Constants.ScreenHeight;
                            break;
                        }
                        else
                        {
                            Globals.CameraNewY += Constants.ScreenHeight;
                        }
                    }
                }

                // First call after LoadSection: jump to the page without scrolling.
                if (Globals.CameraY == null)
                {
                    Globals.CameraY = Globals.CameraNewY;
                }

                // Scrolls only while the page differs and the game is not paused; a paused game
                // falls into the else branch, which holds the camera where it is.
                if (Globals.CameraY != Globals.CameraNewY && !Globals.GamePaused)
                {
                    RobotFallingBelowCameraArea = false;
                    float TargetCameraVelocity = 10f;

                    // When the robot's centre is below the bottom of the view and it falls faster
                    // than 10 pixels per frame, the target speed becomes its fall speed so the
                    // robot cannot outrun the camera.
                    if (!Globals.Robot.IsDead
                        && Globals.Robot.Rectangle.Y + Globals.Robot.Rectangle.Height / 2 > Globals.CameraY + Constants.ScreenHeight
                        && Globals.Robot.VerticalVelocity > TargetCameraVelocity)
                    {
                        TargetCameraVelocity = Globals.Robot.VerticalVelocity;
                        RobotFallingBelowCameraArea = true;
                    }

                    if (!RobotFallingBelowCameraArea && Math.Abs(Convert.ToInt32(Globals.CameraY) - Globals.CameraNewY) < 100)
                    {
                        // Sharper movement is performed when the robot is near the move area, in precision jumps
                        TargetCameraVelocity = 2;
                    }

                    // The target speed is signed: negative when the new page is above the current
                    // position.
                    if (Globals.CameraNewY < CameraYMoving)
                    {
                        TargetCameraVelocity = -TargetCameraVelocity;
                    }

                    // Speeding up: when catching a falling robot the speed grows by the fall speed
                    // minus 1; otherwise by 1 per frame while the robot's centre is more than a
                    // screen below CameraY, else by 0.5.
                    if (CameraVelocity < TargetCameraVelocity)
                    {
                        if (RobotFallingBelowCameraArea)
                        {
                            CameraVelocity += Globals.Robot.VerticalVelocity - 1;
                        }
                        else
                        {
                            CameraVelocity += ((Globals.Robot.Rectangle.Y + Globals.Robot.Rectangle.Height / 2) - Globals.CameraY > Constants.ScreenHeight ? 1f : 0.5f);
                        }
                    }

                    // Slowing down: when catching a fall the speed drops straight to the target,
                    // otherwise by 0.5 per frame.
                    if (CameraVelocity > TargetCameraVelocity)
                    {
                        if (RobotFallingBelowCameraArea)
                        {
                            CameraVelocity = TargetCameraVelocity;
                        }
                        else
                        {
                            CameraVelocity -= 0.5f;
                        }
                    }

                    // The position moves by the signed speed and is clamped at the target page
                    // from either side, so it never passes it.
                    if (CameraYMoving < Globals.CameraNewY)
                    {
                        CameraYMoving += CameraVelocity;
                        if (CameraYMoving > Globals.CameraNewY)
                        {
                            CameraYMoving = Globals.CameraNewY;
                        }
                    }

                    if (CameraYMoving > Globals.CameraNewY)
                    {
                        CameraYMoving += CameraVelocity;
                        if (CameraYMoving < Globals.CameraNewY)
                        {
                            CameraYMoving = Globals.CameraNewY;
                        }
                    }
                }
                else
                {
                    // At rest the speed is zeroed and the fractional position is resynchronised
                    // from CameraY, so the next scroll starts from the position shown.
                    CameraVelocity = 0;
                    CameraYMoving = Convert.ToSingle(Globals.CameraY);
                }

                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // one.
                Globals.CameraY = Convert.ToInt32(CameraYMoving);
            }
            else
            {
                if (!Globals.Robot.IsDead)
                {
                    // 38 - 280 - 2 puts the top of the camera 244 pixels above the robot's Y.
                    Globals.CameraY = Convert.ToInt32(Globals.Robot.Position.Y) + 38 - 280 - 2;
                }
            }

            // Lower bounds are applied before upper bounds, so in a level smaller than the screen
            // the upper bound wins and the camera value can end up negative.
            if (Globals.CameraX < 0)
                Globals.CameraX = 0;

            if (Globals.CameraX > Globals.LevelWidth * Constants.BlockSize - Constants.ScreenWidth)
                Globals.CameraX = Globals.LevelWidth * Constants.BlockSize - Constants.ScreenWidth;

            if (Globals.CameraY < 0)
                Globals.CameraY = 0;

            if (Globals.CameraY > Globals.LevelHeight * Constants.BlockSize - Constants.ScreenHeight)
                Globals.CameraY = Globals.LevelHeight * Constants.BlockSize - Constants.ScreenHeight;
        }

        /// <summary>
        /// Draws a loading text and the percentage straight to the back buffer and presents it at
        /// once. A call with the same percent as the previous one returns without drawing.
        /// </summary>
        public void DrawLoadingScreen(int Percent)
        {
            // The screen is only drawn when the percent changes        
            if (Percent == LastPercent)
            {
                return;
            }
            else
            {
                LastPercent = Percent;
            }

            GraphicsDevice.Clear(Color.Black);

            string PercentString = Percent.ToString();

            // The width of H serves as a fixed digit width so the number does not shift as digits
            // change; four such widths are reserved after the text when centring the line.
            float HorizontalPercentLetterWidth = Textures.MenuSpriteFont.MeasureString("H").X;
            float MyIntroWidth = Textures.MenuSpriteFont.MeasureString(Texts.Loading).X;

            Vector2 TextPosition = new Vector2((Globals.GameInstance.GraphicsDevice.Viewport.Width - MyIntroWidth - HorizontalPercentLetterWidth * 4) / 2, Globals.GameInstance.GraphicsDevice.Viewport.Height / 2);
            Vector2 PercentValueCenterPosition = new Vector2(TextPosition.X + MyIntroWidth + HorizontalPercentLetterWidth * 3, TextPosition.Y);
            Vector2 PercentPosition = new Vector2(PercentValueCenterPosition.X + HorizontalPercentLetterWidth, PercentValueCenterPosition.Y);

            // The new font is drawn based on a SpriteBatch to print a shaddow and to center a string in a point
            MySpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Globals.GameMenu.DrawStringWithShadow(MySpriteBatch, Texts.Loading, TextPosition, Color.White);

            for (int Position = 0; Position <= PercentString.Length - 1; Position++)
            {
                // Digits are laid out so the last one is centred on PercentValueCenterPosition and
                // each earlier one sits one width further left: for 42, the 4 is one width left of
                // that point and the 2 is on it, and the percent sign starts one width to the
                // right.
                Vector2 DigitCenterPoint = new Vector2(PercentValueCenterPosition.X - (PercentString.Length - 1) * HorizontalPercentLetterWidth + Position * HorizontalPercentLetterWidth, PercentValueCenterPosition.Y);
                Globals.GameMenu.DrawStringWithShadowCenteredInPoint(MySpriteBatch, PercentString[Position].ToString(), DigitCenterPoint, Color.White);
            }

            Globals.GameMenu.DrawStringWithShadow(MySpriteBatch, "%", PercentPosition, Color.White);

            MySpriteBatch.End();
            // Shows the frame right away instead of waiting for the end of a Draw call.
            GraphicsDevice.Present();
        }

        /// <summary>
        /// Draws a number as 20x40 cells cut from a strip texture, left-padded with spaces to
        /// Digits characters. A digit d uses the cell at x = 20 * d, found by subtracting the code
        /// of 0, which is 48; any other character uses the cell at x 0 when IlluminateAll is set
        /// and at x 200 otherwise. For 7 with 2 digits the text is a space then 7, drawing the cell
        /// at 200 (or 0) and then the cell at 140. Null draws only the cell at 200; numbers longer
        /// than Digits are not cut.
        /// </summary>
        public static void DrawLEDNumber(SpriteBatch SpriteBatch, int? Number, int Digits, bool IlluminateAll, Vector2 Position, Texture2D LEDNumbersTexture)
        {
            string NumberText;

            if (Number == null)
            {
                IlluminateAll = false;
                NumberText = "".PadLeft(Digits);
            }
            else
            {
                NumberText = Number.ToString().PadLeft(Digits);
            }

            for (int MyDigit = 0; MyDigit <= NumberText.Length - 1; MyDigit++)
            {
                if (char.IsDigit(NumberText[MyDigit]))
                {
                    SpriteBatch.Draw(LEDNumbersTexture, Position + new Vector2(20 * MyDigit, 0), new Rectangle(20 * (((int)NumberText[MyDigit]) - 48), 0, 20, 40), Color.White);
                }
                else
                {
                    SpriteBatch.Draw(LEDNumbersTexture, Position + new Vector2(20 * MyDigit, 0), new Rectangle(20 * (IlluminateAll ? 0 : 10), 0, 20, 40), Color.White);
                }
            }
        }

        /// <summary>
        /// Shows a frame count as minutes and seconds, counting 60 frames per second with integer
        /// division: 7325 frames is 122 seconds, shown as 2:02 with an unlit leading cell for the
        /// minutes and a lit 0 before the 2 seconds. From 100 minutes on it stays at 99:59.
        /// </summary>
        public static void DrawMinutesSecondsLEDClock(SpriteBatch MySpriteBatch, int Frames, Vector2 Position)
        {
            TimeSpan FramesTimeSpan = TimeSpan.FromSeconds((Frames / 60));

            int Mins = (int)FramesTimeSpan.TotalMinutes;
            int Secs = FramesTimeSpan.Seconds;

            if (Mins > 99)
            {
                Mins = 99;
                Secs = 59;
            }

            DrawLEDNumber(MySpriteBatch, Mins, 2, false, Position, Textures.LEDNumbersRed);

            MySpriteBatch.Draw(Textures.LEDDotsOnRed, Position + new Vector2(40, 0), Color.White);

            DrawLEDNumber(MySpriteBatch, Secs, 2, true, Position + new Vector2(60, 0), Textures.LEDNumbersRed);
        }

        /// <summary>
        /// Same for hours, minutes and seconds, capped at 99:59:59: 223500 frames is 3725 seconds,
        /// shown as 1:02:05 with an unlit leading hour cell. A null frame count draws only unlit
        /// cells and unlit separator dots.
        /// </summary>
        public static void DrawHoursMinutesSecondsLEDClock(SpriteBatch MySpriteBatch, int? Frames, Vector2 Position)
        {
            int? Hours, Mins, Secs;

            if (Frames == null)
            {
                Hours = null;
                Mins = null;
                Secs = null;
            }
            else
            {
                TimeSpan FramesTimeSpan = TimeSpan.FromSeconds((Frames.Value / 60));

                Hours = (int)FramesTimeSpan.TotalHours;
                Mins = FramesTimeSpan.Minutes;
                Secs = FramesTimeSpan.Seconds;

                if (Hours > 99)
                {
                    Hours = 99;
                    Mins = 59;
                    Secs = 59;
                }
            }

            DrawLEDNumber(MySpriteBatch, Hours, 2, false, Position, Textures.LEDNumbersRed);
            MySpriteBatch.Draw(Frames == null ? Textures.LEDDotsOffRed : Textures.LEDDotsOnRed, Position + new Vector2(40, 0), Color.White);

            DrawLEDNumber(MySpriteBatch, Mins, 2, (Frames != null), Position + new Vector2(60, 0), Textures.LEDNumbersRed);
            MySpriteBatch.Draw(Frames == null ? Textures.LEDDotsOffRed : Textures.LEDDotsOnRed, Position + new Vector2(100, 0), Color.White);

            DrawLEDNumber(MySpriteBatch, Secs, 2, (Frames != null), Position + new Vector2(120, 0), Textures.LEDNumbersRed);
        }

        /// <summary>
        /// Shows the world and stage as single digits around a hyphen, such as 3-2; if either is
        /// null, three unlit cells take the same space.
        /// </summary>
        public static void DrawLEDLevel(SpriteBatch MySpriteBatch, int? World, int? Stage, Vector2 Position)
        {
            if (World == null || Stage == null)
            {
                DrawLEDNumber(MySpriteBatch, null, 3, false, Position, Textures.LEDNumbersRed);
            }
            else
            {
                DrawLEDNumber(MySpriteBatch, World, 1, false, Position, Textures.LEDNumbersRed);
                MySpriteBatch.Draw(Textures.LEDHyphenRed, Position + new Vector2(20, 0), Color.White);
                DrawLEDNumber(MySpriteBatch, Stage, 1, false, Position + new Vector2(40, 0), Textures.LEDNumbersRed);
            }
        }

        /// <summary>
        /// Tiles a texture over the play area with parallax: the layer moves at 1/SpeedDivisor of
        /// the camera speed, shifted by the offsets. Width * (D / Width) - D is minus the remainder
        /// of D by the width, so tiling starts at or left of 0: for a 256-wide texture and D of
        /// 600, the first column is at -88. Looping to n + 1, where n whole tiles fit, draws n + 2
        /// tiles per axis so both partly visible edges are covered.
        /// </summary>
        private void DrawBackgroundLayer(Texture2D Texture, int SpeedDivisor, int OffsetX, int OffsetY)
        {
            int Displacement = (Globals.CameraX) / SpeedDivisor + OffsetX;

            int Displacement2 = (Globals.CameraY.Value) / SpeedDivisor + OffsetY;

            for (int IconX = 0; IconX <= Constants.ScreenWidth / Texture.Width + 1; IconX++)
            {
                for (int IconY = 0; IconY <= Constants.ScreenHeight / Texture.Height + 1; IconY++)
                {
                    MySpriteBatch.Draw(Texture, new Vector2(Texture.Width * (Displacement / Texture.Width) - Displacement + (Texture.Width * IconX), Texture.Height * (Displacement2 / Texture.Height) - Displacement2 + (Texture.Height * IconY)), Color.White);
                }
            }
        }

        /// <summary>
        /// Draws the base layer for the section's background, then the meccano and beam overlays
        /// its kind includes. Plain bricks scroll at 1/3 of the camera speed and bricks under
        /// overlays at 1/4; clouds scroll at 1/5. The caller's batch is Deferred, so overlays drawn
        /// after the base appear over it.
        /// </summary>
        private void DrawBackground()
        {
            switch (Globals.Background)
            {
                case EBackground.Bricks:
                case EBackground.BricksAndBeams:
                case EBackground.BricksAndBeamsHorizontal:
                case EBackground.BricksAndBeamsVertical:
                case EBackground.BricksAndMeccano:
                    int BrickSpeedDivisor;

                    if (Globals.Background == EBackground.Bricks)
                    {
                        BrickSpeedDivisor = 3;
                    }
                    else
                    {
                        BrickSpeedDivisor = 4;
                    }
                    DrawBackgroundLayer(Textures.BrickBackground, BrickSpeedDivisor, Constants.BricksBackgroundOffset, Constants.BricksBackgroundOffset);
                    break;

                case EBackground.Clouds:
                case EBackground.CloudsAndBeams:
                case EBackground.CloudsAndBeamsHorizontal:
                case EBackground.CloudsAndBeamsVertical:
                case EBackground.CloudsAndMeccano:
                    int CloudOffsets = (Globals.BackgroundAlternativeClouds ? Constants.AlternativeCloudsBackgroundOffset : 0);
                    DrawBackgroundLayer(Textures.CloudBackground, 5, CloudOffsets, CloudOffsets);
                    break;
            }

            if (Globals.Background == EBackground.BricksAndMeccano || Globals.Background == EBackground.CloudsAndMeccano)
            {
                DrawBackgroundLayer(Textures.MeccanoBackground, 2, 420, Constants.StandardBackgroundOffset);
            }

            if (Globals.Background == EBackground.BricksAndBeams || Globals.Background == EBackground.CloudsAndBeams || Globals.Background == EBackground.BricksAndBeamsHorizontal || Globals.Background == EBackground.CloudsAndBeamsHorizontal)
            {
                DrawBackgroundLayer(Textures.BeamsHorizontalBackground, 3, 420, Constants.StandardBackgroundOffset);
            }

            if (Globals.Background == EBackground.BricksAndBeams || Globals.Background == EBackground.CloudsAndBeams || Globals.Background == EBackground.BricksAndBeamsVertical || Globals.Background == EBackground.CloudsAndBeamsVertical)
            {
                DrawBackgroundLayer(Textures.BeamsVerticalBackground, 2, 420, Constants.StandardBackgroundOffset);
            }
        }

        /// <summary>
        /// Draws layers 0 to 2 of the visible cells only: the range runs from the camera's first
        /// block across as many blocks as fit on the screen, plus one to cover partly visible
        /// cells. A column outside the level ends the inner loop at once; rows outside are skipped.
        /// </summary>
        private void DrawBlocks()
        {
            int CameraYInteger = Convert.ToInt32(Globals.CameraY);

            // Only blocks inside the camera screen are drawn, just 21x15 blocks maximum instead 300x15 (top, middle and bottom layers)
            for (int x = Globals.Pixel2BlockX(Globals.CameraX); x <= Globals.Pixel2BlockX(Globals.CameraX) + Globals.Pixel2BlockX(Constants.ScreenWidth); x++)
            {
                for (int y = Globals.Pixel2BlockY(CameraYInteger); y <= Globals.Pixel2BlockY(CameraYInteger) + Globals.Pixel2BlockY(Constants.ScreenHeight); y++)
                {
                    if (x < 0 || x > Globals.LevelWidth - 1)
                    {
                        break;
                    }

                    if (y >= 0 && y <= Globals.LevelHeight - 1)
                    {
                        if (Globals.LevelBlocks[0, x, y] != null)
                        {
                            Globals.LevelBlocks[0, x, y].Draw(MySpriteBatch, Globals.CameraX, CameraYInteger);
                        }

                        if (Globals.LevelBlocks[1, x, y] != null)
                        {
                            Globals.LevelBlocks[1, x, y].Draw(MySpriteBatch, Globals.CameraX, CameraYInteger);
                        }

                        if (Globals.LevelBlocks[2, x, y] != null)
                        {
                            Globals.LevelBlocks[2, x, y].Draw(MySpriteBatch, Globals.CameraX, CameraYInteger);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each sprite a draw depth of its own Depth minus a running step, so sprites sharing
        /// a Depth still get distinct values set by their position in the list, which the
        /// BackToFront batch in Draw sorts by: the first sprite gets Depth - DEPTHINCREMENT, the
        /// second Depth - 2 * DEPTHINCREMENT, and so on. The end door target is stored in
        /// Globals.EndDoorFinalTexture before any sprite draws.
        /// </summary>
        private void DrawSprites()
        {
            Globals.EndDoorFinalTexture = EndDoorRenderTarget;

            float SpriteDepthModifier = 0f;

            foreach (CGameSprite MySprite in Globals.LevelSprites)
            {
                // Blocks are drawn in the background of the alpha color mask. Sprite x layer is -0.1
                SpriteDepthModifier += -Constants.DEPTHINCREMENT;
                MySprite.DrawDepth = MySprite.Depth + SpriteDepthModifier;
                MySprite.Draw(MySpriteBatch, Globals.CameraX, Globals.CameraY.Value);
            }
        }

        /// <summary>
        /// Draws the scoreboard on block row Constants.ScoreBlockY, using block columns as
        /// positions: the level at 1, lives icon and count at 4 to 6, chips at 7 to 9, four
        /// batteries from column 10, the 8-digit score at 15, the clock at 26.5, and from column 20
        /// either the bad robot's energy or the inventory.
        /// </summary>
        private void DrawScoreboard()
        {
            // XNA 4.0 port - workaround for old one blank line not cleared with clear
            for (int HorisontalDisplacement = 0; HorisontalDisplacement <= Globals.Pixel2BlockX(Constants.ScreenWidth); HorisontalDisplacement++)
            {
                // One black tile is drawn in every column of the block row found at the screen
                // height.
                MySpriteBatch.Draw(Textures.Black, Globals.Block2Pixel(HorisontalDisplacement, Globals.Pixel2BlockY(Constants.ScreenHeight)), Color.White);
            }

            // The new font is drawn from the sprite sheet
            DrawLEDLevel(MySpriteBatch, Globals.GameData.World, Globals.GameData.Stage, Globals.Block2Pixel(1, Constants.ScoreBlockY));

            MySpriteBatch.Draw(Textures.Lives, Globals.Block2Pixel(4, Constants.ScoreBlockY), Color.White);
            DrawLEDNumber(MySpriteBatch, Globals.GameData.Lives, 2, false, Globals.Block2Pixel(5, Constants.ScoreBlockY), Textures.LEDNumbersGreen);

            MySpriteBatch.Draw(Textures.Chip, Globals.Block2Pixel(7, Constants.ScoreBlockY), Color.White);
            DrawLEDNumber(MySpriteBatch, Globals.GameData.Chips, 2, false, Globals.Block2Pixel(8, Constants.ScoreBlockY), Textures.LEDNumbersGreen);

            DrawLEDNumber(MySpriteBatch, Globals.GameData.Score, 8, false, Globals.Block2Pixel(15, Constants.ScoreBlockY), Textures.LEDNumbersGreen);

            DrawMinutesSecondsLEDClock(MySpriteBatch, Globals.FramesSinceLevelStart, Globals.Block2PixelFloat(26.5f, Constants.ScoreBlockY));

            // Four battery cells 40 pixels apart; a cell is lit while the battery count is above
            // its index, so 2 batteries light the first two.
            for (int LedDisplacemet = 0; LedDisplacemet <= 3; LedDisplacemet++)
            {
                MySpriteBatch.Draw(Globals.Robot.Batteries < (LedDisplacemet + 1) ? Textures.BatteryBN : Textures.Battery, Globals.Block2Pixel(10, Constants.ScoreBlockY) + new Vector2(LedDisplacemet * 40, 0), Color.White);
            }

            if (Globals.LevelSectionHasBadRobot && !Globals.BadRobot.IsDead)
            {
                // Ten half-width cells 20 pixels apart for the bad robot; 6 batteries light the
                // first six.
                for (int LedDisplacemet = 0; LedDisplacemet <= 9; LedDisplacemet++)
                {
                    MySpriteBatch.Draw(Globals.BadRobot.Batteries < (LedDisplacemet + 1) ? Textures.BadRobotBatteryBN : Textures.BadRobotBattery, Globals.Block2Pixel(20, Constants.ScoreBlockY) + new Vector2(LedDisplacemet * 40 / 2, 0), Color.White);
                }
            }
            else
            {
                MySpriteBatch.Draw(Textures.ScoreContainer, Globals.Block2Pixel(20, Constants.ScoreBlockY), Color.Green);
                MySpriteBatch.Draw(Textures.ScoreContainer, Globals.Block2Pixel(21, Constants.ScoreBlockY), Color.Green);
                MySpriteBatch.Draw(Textures.ScoreContainer, Globals.Block2Pixel(22, Constants.ScoreBlockY), Color.Green);
                MySpriteBatch.Draw(Textures.ScoreContainer, Globals.Block2Pixel(23, Constants.ScoreBlockY), Color.Green);
                MySpriteBatch.Draw(Textures.ScoreContainer, Globals.Block2Pixel(24, Constants.ScoreBlockY), Color.Green);

                // Inventory items start at column 20, one column each, over the five green
                // containers; the laser and the light bulb use dedicated icons and every other
                // item its own texture.
                int BagDisplacement = 0;
                foreach (CGameSprite MyItem in Globals.Inventory)
                {
                    BagDisplacement++;
                    Texture2D MyItemTextures;
                    switch (MyItem.Code)
                    {
                        case ESpriteCode.BonusLaser:
                            MyItemTextures = Textures.InventoryLaser;
                            break;

                        case ESpriteCode.BonusLightBulb:
                            MyItemTextures = Textures.InventoryLightBulb;
                            break;

                        default:
                            MyItemTextures = MyItem.Texture2D;
                            break;
                    }
                    MySpriteBatch.Draw(MyItemTextures, Globals.Block2Pixel(19 + BagDisplacement, Constants.ScoreBlockY), Color.White);
                }
            }
        }

        /// <summary>
        /// Covers the play area with black whose alpha grows with the fade level: level 15 of a
        /// 30-frame fade gives 127. During the wait after a fade-in the level goes past the length,
        /// so alpha is capped at 255. A full fade also covers 40 more pixels below the screen
        /// height.
        /// </summary>
        private void DrawInGameFadeToBlack()
        {
            if (Globals.InGameFadeToBlackStatus != EFadeToBlackStatus.Inactive)
            {
                int BlackBackgroundAlpha = (Globals.InGameFadeToBlackLevel * 255) / Constants.FadeToBlackFramesLength;
                if (BlackBackgroundAlpha > 255)
                {
                    BlackBackgroundAlpha = 255;
                }

                int Height = Constants.ScreenHeight;
                if (Globals.InGameFadeToBlackFull)
                    Height += 40;

                MySpriteBatch.Draw(Textures.Black, new Rectangle(0, 0, Constants.ScreenWidth, Height), null, new Color((byte)0, (byte)0, (byte)0, (byte)BlackBackgroundAlpha));
            }
        }

        /// <summary>
        /// Renders the lighting layer into DarknessRenderTarget. In dark sections the target starts
        /// black with alpha 200 and every light subtracts from it, opening see-through areas; in
        /// lit sections it starts as fully transparent white and lights raise its alpha through
        /// Max, giving a white glow that does not add up. Weak and lever lights are drawn only in
        /// the dark. The render target is left set; Draw switches back afterwards.
        /// </summary>
        private void DrawDarkness()
        {
            GraphicsDevice.SetRenderTarget(DarknessRenderTarget);

            Color ItemIlluminationColor;
            BlendState LightsBlendState;
            int IlluminationMultiplicator = 2;
            if (Globals.Darkness)
            {
                GraphicsDevice.Clear(new Color(0, 0, 0, 200));
                LightsBlendState = AdditiveReverseSubtract;
                ItemIlluminationColor = Color.White;
            }
            else
            {
                GraphicsDevice.Clear(new Color(255, 255, 255, 0));
                LightsBlendState = AdditiveMax;
                ItemIlluminationColor = new Color(255, 255, 255, 70);
                IlluminationMultiplicator = 2;
            }

            MySpriteBatch.Begin(SpriteSortMode.Immediate, LightsBlendState);

            foreach (CGameSprite MySprite in Globals.LevelIlluminationSprites)
            {
                if (Globals.Darkness || (MySprite.Code != ESpriteCode.LightWeak && MySprite.Code != ESpriteCode.LeverLight))
                {
                    // A submarine light in a lit section is drawn at twice the item alpha, 140
                    // instead of 70.
                    MySprite.Draw(MySpriteBatch, Globals.CameraX, Globals.CameraY.Value, (MySprite.Code == ESpriteCode.SubmarineLight && !Globals.Darkness) ? new Color(ItemIlluminationColor.R, ItemIlluminationColor.G, ItemIlluminationColor.B, (byte)(ItemIlluminationColor.A * IlluminationMultiplicator)) : ItemIlluminationColor);
                }
            }

            // With the light bulb, an extra light is centred on the robot.
            if (Globals.HasLightBulb)
            {
                Globals.LightBulbLightSprite.Rectangle.Location = new Point(Globals.Robot.Rectangle.X - (Globals.LightBulbLightSprite.Rectangle.Width - Globals.Robot.Rectangle.Width) / 2, Globals.Robot.Rectangle.Y - (Globals.LightBulbLightSprite.Rectangle.Height - Globals.Robot.Rectangle.Height) / 2);
                Globals.LightBulbLightSprite.Draw(MySpriteBatch, Globals.CameraX, Globals.CameraY.Value, ItemIlluminationColor);
            }

            MySpriteBatch.End();
        }

        /// <summary>
        /// Runs one update, then renders the frame in passes: the end door into its target, the
        /// lighting into the darkness target, then, on the back buffer inside the play viewport,
        /// sky and background, the depth-sorted world with the lighting layer, and finally the
        /// scoreboard, fades and menus. Until a storage device exists only a black screen is drawn
        /// and base.Draw is skipped.
        /// </summary>
        protected override void Draw(GameTime MyGameTime)
        {
            // XNA 4.0 Update() is called from draw instead of the game class
            MyUpdate();

            // Nothing but black is drawn until MyStorageDevice has a device, the same condition
            // under which MyUpdate runs game logic.
            if (MyStorageDevice.Device != null)
            {
                SetCamera();

                // End door pass: the door is drawn squeezed to Globals.EndDoorWidth pixels and
                // darker the narrower it is, with grey level 15 + 6 * width, which is 255 at width
                // 40 and 15 at width 0; the mask is then subtracted with AdditiveReverseSubtract.
                GraphicsDevice.SetRenderTarget(EndDoorRenderTarget);
                GraphicsDevice.Clear(new Color(0, 0, 0, 0));
                MySpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                byte GrayScale = (byte)(15 + Globals.EndDoorWidth * 6);
                MySpriteBatch.Draw(Textures.EndDoorOriginal, new Rectangle(0, 0, Globals.EndDoorWidth, Textures.EndDoorOriginal.Height), new Color(GrayScale, GrayScale, GrayScale));
                MySpriteBatch.End();

                MySpriteBatch.Begin(SpriteSortMode.Immediate, AdditiveReverseSubtract);
                MySpriteBatch.Draw(Textures.EndDoorMask, new Vector2(0, 0), Color.White);
                MySpriteBatch.End();

                // Comes after the end door pass and before the back buffer is set again, since it
                // switches the render target itself.
                DrawDarkness();

                // Rendering target is restored to draw all the rest of the game objects
                GraphicsDevice.SetRenderTarget(null);

                GraphicsDevice.Clear(Color.Black);
                GraphicsDevice.Viewport = MyViewPort;
                // Only the play area is filled with sky blue, leaving the border black. MonoGame
                // clears the whole target whatever the viewport, so the fill is drawn.
                MySpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                MySpriteBatch.Draw(Textures.White, new Rectangle(0, 0, MyViewPort.Width, MyViewPort.Height), new Color(92, 148, 252));
                DrawBackground();
                MySpriteBatch.End();

                // This batch sorts by depth, so blocks, sprites, panel, robots and the lighting
                // layer are ordered by their depth values rather than by the order of the calls.
                MySpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                DrawBlocks();
                DrawSprites();
                InfoPanel.Draw(MySpriteBatch);
                Globals.Robot.Draw(MySpriteBatch, Globals.CameraX, Globals.CameraY.Value);
                if (Globals.LevelSectionHasBadRobot)
                {
                    Globals.BadRobot.Draw(MySpriteBatch, Globals.CameraX, Globals.CameraY.Value);
                }
                Texture2D DarknessTexture = DarknessRenderTarget;
                // 0.08f is used to ensure the darkness is the top layer, but not over HUD
                MySpriteBatch.Draw(DarknessTexture, new Rectangle(0, 0, DarknessTexture.Width, DarknessTexture.Height), null, Color.White, 0f, new Vector2(0f, 0f), SpriteEffects.None, Constants.DEPTHLIGTHS);
                MySpriteBatch.End();

                // Deferred batch drawn after the world, so the scoreboard, the in-game fade, the
                // menu and the full-screen fade each cover what was drawn before them.
                MySpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                DrawScoreboard();
                DrawInGameFadeToBlack();
                Globals.GameMenu.Draw(MySpriteBatch);
                FadeToBlack.Draw(MySpriteBatch);
                MySpriteBatch.End();

                // The full viewport is put back so the next frame's Clear and any drawing outside
                // Draw see the whole back buffer.
                GraphicsDevice.Viewport = DefaultViewport;
            }
            else
            {
                // No device warning
                GraphicsDevice.Clear(Color.Black);
                return;
            }

            base.Draw(MyGameTime);
        }

        /// <summary>
        /// Applies the queued removals. GameUpdate queues sprites instead of removing them while it
        /// loops over Globals.LevelSprites, since changing a List during foreach throws. In dark
        /// sections laser shots also leave the lighting list, mirroring AddSpritesToAdd, and every
        /// removed sprite's sound is released.
        /// </summary>
        public void RemoveSpritesToRemove()
        {
            foreach (CGameSprite item in Globals.LevelSpritesToRemove)
            {
                Globals.LevelSprites.Remove(item);

                if (Globals.Darkness)
                {
                    if (item.Code == ESpriteCode.EnemyLaser || item.Code == ESpriteCode.RobotLaser)
                    {
                        Globals.LevelIlluminationSprites.Remove(item);
                    }
                }

                item.FreeSound();
            }

            Globals.LevelSpritesToRemove.Clear();
        }

        /// <summary>
        /// Applies the queued additions: bonuses, spikes tanks and rolling spikes balls go to the
        /// start of the list, everything else to the end, and in dark sections laser shots also
        /// become lights.
        /// </summary>
        public void AddSpritesToAdd()
        {
            foreach (CGameSprite item in Globals.LevelSpritesToAdd)
            {
                if (item.IsBonus || item.Code == ESpriteCode.SpikesTank || item.Code == ESpriteCode.RollingSpikesBall)
                {
                    // This sprite is placed on the first element to draw it over other sprites
                    Globals.LevelSprites.Insert(0, item);
                }
                else
                {
                    Globals.LevelSprites.Add(item);
                }

                if (Globals.Darkness)
                {
                    if (item.Code == ESpriteCode.EnemyLaser || item.Code == ESpriteCode.RobotLaser)
                    {
                        Globals.LevelIlluminationSprites.Add(item);
                    }
                }
            }

            Globals.LevelSpritesToAdd.Clear();
        }

        /// <summary>
        /// Used whenever game logic is not running, while paused, inactive or behind the system
        /// guide: each sprite still refreshes its sound, and the static RA2Sound and RA4Sound
        /// instances are set to volume 0 unless disposed.
        /// </summary>
        private void MuteInGameSoundLoops()
        {
            // XNA 4.0 If the game is paused, all sounds are muted.
            if (Globals.LevelSprites != null)
            {
                foreach (CGameSprite MySprite in Globals.LevelSprites)
                {
                    // Each sprite must updates its sound position and volume
                    MySprite.UpdateSound();
                }
            }

            if (CGameSprite.RA2Sound != null && !CGameSprite.RA2Sound.IsDisposed)
            {
                CGameSprite.RA2Sound.Volume = 0;
            }

            if (CGameSprite.RA4Sound != null && !CGameSprite.RA4Sound.IsDisposed)
            {
                CGameSprite.RA4Sound.Volume = 0;
            }
        }

        /// <summary>
        /// Set when Start is pressed, or the controller is lost, while the in-game menu may open;
        /// the menu then opens on the first later frame on which Start is released.
        /// </summary>
        bool WaitStartReleased;
        /// <summary>
        /// Advances play by one frame in a fixed order: input, level timers, end bonus, animation
        /// counters, every sprite, the bad robot, queued sprite changes, the robot, queued changes
        /// again, the info panel, and finally the in-game fade with any action due at its darkest
        /// point. While GamePaused is set it only mutes sounds.
        /// </summary>
        public void GameUpdate()
        {
            if (Globals.GamePaused)
            {
                MuteInGameSoundLoops();
                return;
            }

            if (Globals.EndSequenceMode)
            {
                EndSequenceController.Update();
            }

            PreviousPressedState = PressedState;
            PressedState = GameInput.GetPressedState();

            // A new Start press, or a lost controller, opens the menu, but neither does so while
            // the robot is dead, in demo or end sequence, with a menu open or during any fade.
            if ((PressedState.MenuStart && !PreviousPressedState.MenuStart) || !GameInput.LastUsedPlayerIndexIsConnected)
            {
                // XNA 4.0 did not display the Game Menu when Start was pressed if the end sequence was still visible
                if (!Globals.Robot.IsDead && !Globals.DemoReplayMode && !Globals.EndSequenceMode && Globals.GameMenu.CurrentMenu == ECurrentMenu.None && Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.Inactive && FadeToBlack.FadeToBlackStatus == EFadeToBlackStatus.Inactive)
                {
                    WaitStartReleased = true;
                }
            }

            // Start must be released to avoid to show the menu contiguously when Start is released
            if (WaitStartReleased && !PressedState.MenuStart)
            {
                WaitStartReleased = false;
                // Menu is only showed if the game is still running
                Sounds.MenuSelect.Play();
                Globals.GameMenu.LoadInGameMenu();
                return;
            }

            // Level time and total play time advance only while no menu is open, or always in demo
            // replay, and never in the end sequence.
            if (Globals.GameMenu.CurrentMenu == ECurrentMenu.None || Globals.DemoReplayMode)
            {
                // The EndSequence replay mode doesnt add time nor movements. This mode finishes when the rover goes out of screen. This mode is based in the SequenceController but runs another game timer
                if (!Globals.EndSequenceMode)
                {
                    Globals.FramesSinceLevelStart += 1;
                    Globals.GameData.TotalFramesPlayed += 1;
                }
            }

            #region Special bonus for connecting the end floppy disk to the copper

            // Every EndBonusIntervalFrames frames the monitor moves to the next item, wrapping
            // from EndBonusCount back to 1, with a sound when the nearest monitor is in the
            // current section. An interval of 0 means the stepping has stopped.
            Globals.EndBonusFrame += 1;

            if (Globals.EndBonusIntervalFrames != 0 && Globals.EndBonusFrame >= Globals.EndBonusIntervalFrames)
            {
                Globals.EndBonusFrame = 0;

                // Once the interval has grown to the maximum, stepping stops on the current item,
                // which is won, and blinking begins.
                if (Globals.EndBonusIntervalFrames >= Constants.EndBonusMaxIntervalFrames)
                {
                    Globals.EndBonusIntervalFrames = 0;
                    Globals.EndBonusWonItem = Globals.EndBonusMonitorItem;
                    Globals.EndBonusBlinking = true;
                    Globals.EndBonusBlinkingCounter = 0;
                    Globals.EndBonusBlinkingFrames = 0;
                }
                else
                {
                    Globals.EndBonusMonitorItem++;
                    if (Globals.EndBonusMonitorItem > Constants.EndBonusCount)
                    {
                        Globals.EndBonusMonitorItem = 1;
                    }

                    if (Globals.NearestEndMonitor != null)
                    {
                        if (Globals.LevelSprites.Contains(Globals.NearestEndMonitor))
                        {
                            Sounds.PlayInRectangle(Sounds.EndMonitor, Globals.NearestEndMonitor.Rectangle);
                        }
                    }
                }
            }

            // After activation the interval grows by one frame every
            // EndBonusMaxChangeIntervalFrames frames, so the monitor slows down until it stops.
            if (Globals.EndBonusActivated && Globals.EndBonusIntervalFrames != 0)
            {
                Globals.EndBonusChangeIntervalFrames++;
                if (Globals.EndBonusChangeIntervalFrames >= Constants.EndBonusMaxChangeIntervalFrames)
                {
                    Globals.EndBonusChangeIntervalFrames = 0;
                    Globals.EndBonusIntervalFrames++;
                }
            }

            // Every 20 frames the won item is hidden (item 0) or shown again. Counting from the
            // start of blinking, it is hidden at 20, 60, 100 and 140 and shown at 40, 80, 120 and
            // 160; the reward is given at 160, when it reappears with the counter at 4. The
            // counter then rises every 20 frames without hiding, and at 240 frames it reaches 8,
            // blinking ends and the end door opens.
            if (Globals.EndBonusBlinking)
            {
                Globals.EndBonusBlinkingFrames++;
                if (Globals.EndBonusBlinkingFrames >= 20)
                {
                    Globals.EndBonusBlinkingFrames = 0;
                    if (Globals.EndBonusMonitorItem == 0)
                    {
                        Globals.EndBonusMonitorItem = Globals.EndBonusWonItem;
                        if (Globals.EndBonusBlinkingCounter == 4)
                        {
                            Globals.GetPointsAndBonusForEndMonitorItem(Globals.EndBonusWonItem);
                        }
                    }
                    else
                    {
                        Globals.EndBonusBlinkingCounter++;

                        if (Globals.EndBonusBlinkingCounter <= 4)
                        {
                            Globals.EndBonusMonitorItem = 0;
                        }

                        if (Globals.EndBonusBlinkingCounter == 8)
                        {
                            Globals.EndBonusBlinking = false;
                            Globals.EndDoorOpen = true;

                            if (Globals.NearestEndDoor != null)
                            {
                                Sounds.PlayInRectangle(Sounds.EndDoor, Globals.NearestEndDoor.Rectangle);
                            }
                        }
                    }
                }
            }

            // The open door turns by π/360 per frame and stops once it reaches π/2, after about
            // 180 frames.
            if (Globals.EndDoorOpen)
            {
                if (Globals.EndDoorAngle < Math.PI / 2)
                {
                    Globals.EndDoorAngle += Math.PI / 360;

                    if (Globals.EndDoorAngle == Math.PI / 2)
                    {
                        Globals.EndDoorAngle = Math.PI / 2;
                    }
                }
            }
#endregion

            // Animation clocks: a 60-frame cycle, a 40-frame water and lava cycle, the belt moving
            // every 2 frames through 6 images and the question block every 5 frames through images
            // 1 to 24. 60 is a multiple of both 2 and 5, so the steps stay evenly spaced across
            // the wrap.
            Globals.FrameNumberForAnimation++;

            if (Globals.FrameNumberForAnimation > 59)
            {
                Globals.FrameNumberForAnimation = 0;
            }

            Globals.WaterAndLavaAnimation++;
            if (Globals.WaterAndLavaAnimation > 39)
            {
                Globals.WaterAndLavaAnimation = 0;
            }

            //Every 2 frames, the belt is moved
            if (Globals.FrameNumberForAnimation % 2 == 0)
            {
                Globals.BeltTextureFrame++;

                if (Globals.BeltTextureFrame >= 6)
                {
                    Globals.BeltTextureFrame = 0;
                }
            }

            //Every 5 frames, the sprites in the question block are moved
            if (Globals.FrameNumberForAnimation % 5 == 0)
            {
                Globals.QuestionBlockTextureFrame++;

                if (Globals.QuestionBlockTextureFrame >= 25)
                {
                    Globals.QuestionBlockTextureFrame = 1;
                }
            }

            // Red lasers switch on or off every 120 frames.
            LaserFrames++;

            if (LaserFrames >= 120)
            {
                Globals.LaserRedVisible = !Globals.LaserRedVisible;
                LaserFrames = 0;
            }

            // Sprites are updated in list order, and additions or removals are only queued here
            // because the list is being looped over. Finding a robotic arm base turns the bad
            // robot on for this section.
            foreach (CGameSprite MySprite in Globals.LevelSprites)
            {
                if (!MySprite.IsFixed)
                {
                    MySprite.Update();
                }

                if (MySprite.Code == ESpriteCode.RoboticArmBase)
                {
                    Globals.LevelSectionHasBadRobot = true;
                }

                // A robot laser kills every destroyable, living sprite it overlaps this frame, not
                // just the first, and is then removed; hitting the bad robot damages it from the
                // side opposite the way it faces, and leaving the camera view also removes the
                // laser.
                if (MySprite.Code == ESpriteCode.RobotLaser)
                {
                    foreach (CGameSprite MyCollisionSprite in Globals.LevelSprites)
                    {
                        if (MyCollisionSprite.CanBeDestroyed() && !MyCollisionSprite.IsDead && MySprite.Rectangle.Intersects(MyCollisionSprite.Rectangle))
                        {
                            MySprite.RemoveOnNextUpdate = true;
                            MyCollisionSprite.Kill();
                        }
                    }

                    if (Globals.LevelSectionHasBadRobot && !Globals.BadRobot.IsDead && MySprite.Rectangle.Intersects(Globals.BadRobot.Rectangle))
                    {
                        MySprite.RemoveOnNextUpdate = true;
                        Globals.BadRobot.Damage(!Globals.BadRobot.LookingRight);
                    }

                    if (!MySprite.Rectangle.Intersects(Globals.GetCameraRectangle()))
                    {
                        MySprite.RemoveOnNextUpdate = true;
                    }
                }

                // Sprites more than 100 pixels past the left or right edge, or 560 below the
                // bottom of the level, are removed, except for the codes listed, which are always
                // kept.
                if (MySprite.Rectangle.Right < -100 || MySprite.Rectangle.X > (Globals.LevelWidth * Constants.BlockSize) + 100 || MySprite.Rectangle.Y > (Globals.LevelHeight * Constants.BlockSize) + 560)
                {
                    switch (MySprite.Code)
                    {
                        case ESpriteCode.Saw:
                        case ESpriteCode.CircularSpikesBall:
                        case ESpriteCode.RoboticArm3:
                        case ESpriteCode.RoboticArm4:
                        case ESpriteCode.RoboticArm5:
                        case ESpriteCode.MobilePlatform:
                            continue;
                    }

                    Globals.LevelSpritesToRemove.Add(MySprite);
                }
            }

            //**********************************************************
            // Robot and bad robot are updated after the sprites 
            //**********************************************************
            if (Globals.LevelSectionHasBadRobot && Globals.BadRobot.Rectangle.Y <= (Globals.LevelHeight * Constants.BlockSize) + 100)
            {
                Globals.BadRobot.Update(BadRobotController.Update());
            }

            // Changes queued by sprites and the bad robot are applied before the robot moves and
            // again after it, so everything queued this frame is in place before the next one.
            RemoveSpritesToRemove();
            AddSpritesToAdd();

            //**********************************************************
            // Robot and bad robot are updated after the sprites 
            //**********************************************************
            if (Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.Inactive)
            {
                // The robot moves only while no in-game fade runs. Its input is the player's,
                // except that test mode also records every state, demo replay plays recorded
                // states back in order and an empty state once they run out, and the end sequence
                // uses its controller.
                SInputState MyRobotController = PressedState;

                if (Globals.TestLevelMode != null)
                {
                    GameInput.RecordedInputState.Add(MyRobotController);
                }
                else if (Globals.DemoReplayMode)
                {
                    if (GameInput.RecordedInputState != null && GameInput.RecordedInputStatePlayingIndex < GameInput.RecordedInputState.Count())
                    {
                        MyRobotController = GameInput.RecordedInputState[GameInput.RecordedInputStatePlayingIndex];
                        GameInput.RecordedInputStatePlayingIndex++;
                    }
                    else
                    {
                        MyRobotController = new SInputState();
                    }
                }
                else if (Globals.EndSequenceMode)
                {
                    MyRobotController = EndSequenceController.RobotController;
                }

                Globals.Robot.Update(MyRobotController);

                // Falling below the level kills the robot once; the kill sound is played for a
                // rectangle moved to 7 blocks below the camera top rather than at the robot's real
                // position below the level.
                if (!Globals.Robot.IsDead && Globals.Robot.Position.Y > Globals.LevelHeight * Constants.BlockSize)
                {
                    Globals.Robot.IsDead = true;
                    Rectangle MyRobotKillRectangle = Globals.Robot.Rectangle;
                    MyRobotKillRectangle.Y = Globals.CameraY.Value + Constants.BlockSize * 7;
                    Sounds.PlayInRectangle(Sounds.RobotKill, MyRobotKillRectangle);

                    Vibration.CreateKillVibration();
                }

                // The bad robot dies the same way and gives points.
                if (Globals.LevelSectionHasBadRobot && !Globals.BadRobot.IsDead && Globals.BadRobot.Position.Y > Globals.LevelHeight * Constants.BlockSize)
                {
                    Globals.BadRobot.IsDead = true;
                    Rectangle MyBadRobotKillRectangle = Globals.BadRobot.Rectangle;
                    MyBadRobotKillRectangle.Y = Globals.CameraY.Value + Constants.BlockSize * 7;
                    Sounds.PlayInRectangle(Sounds.RobotKill, MyBadRobotKillRectangle);

                    Globals.GetPointsForBadRobot();
                }

                // Once the dead robot is 40 * 7 * 6 = 1680 pixels below the camera top, the next
                // robot's batteries and laser are reset; with one life left the game is over,
                // otherwise a fade starts whose action is Dead. The GameOver check keeps that menu
                // from being loaded again on later frames.
                if (Globals.Robot.IsDead)
                {
                    if (Globals.Robot.Position.Y > Globals.CameraY + 40 * 7 * 6)
                    {
                        Globals.NextPlayBatteries = Constants.SessionStartingBatteries;
                        Globals.NextPlayLaser = false;

                        if (Globals.GameMenu.CurrentMenu != ECurrentMenu.GameOver)
                        {
                            if (Globals.GameData.Lives == 1)
                            {
                                Globals.GameData.Lives = 0;
                                Globals.GameMenu.LoadGameOverMenu();
                            }
                            else
                            {
                                Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.FadeIn;
                                Globals.InGameFadeToBlackActionAfter = EInGameFadeToBlackActionAfter.Dead;
                                Globals.InGameFadeToBlackFull = true;
                                Globals.InGameFadeToBlackMusic = true;
                            }
                        }
                    }
                }

                // Once the robot's end door transparency reaches 30, test and demo modes fade to
                // the end door and a normal game shows the level completed menu if no menu is
                // open.
                if (Globals.Robot.UsingEndDoorTransparencyLevel >= 30)
                {
                    if (Globals.TestLevelMode != null || Globals.DemoReplayMode)
                    {
                        Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.FadeIn;
                        Globals.InGameFadeToBlackActionAfter = EInGameFadeToBlackActionAfter.GoToDoor;
                        Globals.InGameFadeToBlackFull = true;
                        Globals.InGameFadeToBlackMusic = true;
                    }
                    else if (Globals.GameMenu.CurrentMenu == ECurrentMenu.None)
                    {
                        Globals.GameMenu.LoadLevelCompletedMenu();
                    }
                }

                if (Globals.Robot.Position.Y > Globals.LevelHeight * Constants.BlockSize)
                {
                    Globals.Robot.HorizontalVelocity = 0;
                }
            }
            //     End Update if Globals.InGameFadeToBlackStatus == 0


            RemoveSpritesToRemove();
            AddSpritesToAdd();
            InfoPanel.Update();

            // If a game over messagebox is not loaded, check if this method can be executed
            if (Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.FadeOut)
            {
                if (Globals.InGameFadeToBlackLevel == Constants.FadeToBlackFramesLength)
                {
                    switch (Globals.InGameFadeToBlackActionAfter)
                    {
                        case EInGameFadeToBlackActionAfter.GoToDoor:
                            if (Globals.GoToDoor != null)
                            {
                                // The end door ends a test run, writing the recorded input and
                                // exiting, or restarts the demo in replay mode; both return at
                                // once because the level has changed under this method.
                                if (Globals.GoToDoor == Constants.EndDoorText)
                                {
                                    Globals.GoToDoor = null;

                                    // In testing mode, enf door exits the game test
                                    if (Globals.TestLevelMode != null)
                                    {
                                        GameInput.WriteRecordedInputState();
                                        Exit();
                                        return;
                                    }
                                    else if (Globals.DemoReplayMode)
                                    {  
                                        // If the end door is opened before the music ends, aa new game is started
                                        StartDemoReplay();
                                        return;
                                    }
                                }

                                CLevelSection MyLevelSection;
                                CGameBlock MyDoorBlock;
                                // Otherwise the section holding the target door is loaded; an
                                // unknown door name leaves the current section in place.
                                if (Globals.GetDoorSectionAndBlock(Globals.GoToDoor, out MyLevelSection, out MyDoorBlock))
                                {
                                    LoadSection(MyLevelSection, MyDoorBlock);
                                }

                                Globals.GoToDoor = null;
                            }

                            break;

                        case EInGameFadeToBlackActionAfter.Dead:

                            // A Dead robot looses a live
                            if (!Globals.GodMode)
                            {
                                Globals.GameData.Lives -= 1;
                            }

                            // The intro screen appears behind a full-screen fade-out.
                            Globals.GameMenu.LoadLevelIntroScreen();
                            FadeToBlack.StartFadeOut();
                            break;
                    }
                }

                Globals.InGameFadeToBlackLevel -= 1;

                if (Globals.InGameFadeToBlackMusic && !Globals.DemoReplayMode)
                {
                    MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor * Sounds.FadeToBlackVolume(Globals.InGameFadeToBlackLevel);
                }

                if (Globals.InGameFadeToBlackLevel == 0)
                {
                    Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.Inactive;
                    Globals.InGameFadeToBlackFull = true;
                    Globals.InGameFadeToBlackMusic = true;

                    if (Globals.InGameFadeToBlackFadeOutCloseDoor != null)
                    {
                        Globals.CloseDoor(Globals.InGameFadeToBlackFadeOutCloseDoor);
                        Globals.InGameFadeToBlackFadeOutCloseDoor = null;
                    }
                }
            }

            // Fade-in waits while the sound in InGameFadeToBlackWaitSound is still playing, then
            // rises one step per frame; after FadeToBlackFramesLength plus FadeToBlackFramesWait
            // steps it turns into a fade-out, so the screen stays fully black for the wait frames.
            if (Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.FadeIn)
            {
                // A delay is introduced when the sound was already playing
                if (Globals.InGameFadeToBlackWaitSound == null || Globals.InGameFadeToBlackWaitSound.State == SoundState.Stopped)
                {
                    Globals.InGameFadeToBlackWaitSound = null;
                    Globals.InGameFadeToBlackLevel += 1;
                    if (Globals.InGameFadeToBlackMusic && !Globals.DemoReplayMode)
                    {
                        MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor * Sounds.FadeToBlackVolume(Globals.InGameFadeToBlackLevel);
                    }
                    if (Globals.InGameFadeToBlackLevel == Constants.FadeToBlackFramesLength + Constants.FadeToBlackFramesWait)
                    {
                        Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.FadeOut;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame entry point, called from Draw. It restarts the current song when the game gets
        /// the media player back, ignoring any error. While the system guide is showing or the
        /// window is inactive it only mutes the sound loops. Otherwise it polls the storage device
        /// and, once one is present, does the first-time loading and then updates play, menu, fades
        /// and vibration in that order.
        /// </summary>
        public void MyUpdate()
        {
            MediaPlayerGameHasControl = MediaPlayer.GameHasControl;

            // Re-enables music playing
            if (MediaPlayerGameHasControl && !PreviousMediaPlayerGameHasControl && Songs.CurrentSong != null)
            {
                try
                {
                    MediaPlayer.Play(Songs.CurrentSong);
                }
                catch
                {
                }
            }
            PreviousMediaPlayerGameHasControl = MediaPlayerGameHasControl;

            if (Guide.IsVisible || !Globals.GameInstance.IsActive)
            {
                // If the shell appears or the game is not active, the in-game sound loops are muted
                MuteInGameSoundLoops();
                return;
            }
            else
            {
                MyStorageDevice.Update();

                if (MyStorageDevice.Device != null)
                {
                    // Options, saves and high scores are loaded only once a storage device is
                    // present, on the first such update, and ResetGame then starts the demo and
                    // main menu.
                    if (IsFirstUpdate)
                    {
                        Globals.LoadOptions();
                        // XNA 4.0 - Load the saved games.
                        Globals.LoadSavedGames();
                        Globals.LoadHighScores();
                        Textures.LoadSectionTextures(Content, ESectionColor.Brown, true);

                        ResetGame();
                        IsFirstUpdate = false;
                    }

                    // Game logic runs before the menu update, so a menu opened by this frame's
                    // logic is updated in the same frame.
                    GameUpdate();
                    Globals.GameMenu.Update();
                    FadeToBlack.Update();
                    Vibration.Update();
                }
            }
        }
    }
}
