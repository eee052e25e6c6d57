/*
 * Holds the compile-time constants shared across the game: version numbers, level file names,
 * screen and block geometry, gameplay limits, robot motion values, timer frame counts, audio bases
 * and the draw depths that order sprites. Because they are const, each value is built into the
 * code that reads it, so changing one requires rebuilding that code. CGameData takes StartingLives
 * from here, CGameOptions takes TotalVolumeBars and the base volumes, and InfoPanel takes
 * DEPTHINFOPANEL and the play-area size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZenleMex
{
   public class Constants
   {
      public const int GameVersionMajor = 1, GameVersionMinor = 2;

      public const int FileFormatVersionMajor = 1, FileFormatVersionMinor = 0, FileFormatVersionRevision = 0; 

      public const String LevelFileHeader = "JUMPER_ROBOT_LEVEL";
      public const String LevelsDirectory = "Levels";
      public const String EndSequenceLevelFileName = "endsequence.lvl";
      public const String DemoLevelFileName = "demo.lvl";
      public const String RecordedInputStateFileName = "demo.ris";

      /// <summary>
      /// Side of one block in pixels. The play area is a whole number of blocks: 30 times 40 is
      /// 1200 and 14 times 40 is 560.
      /// </summary>
      public const int BlockSize = 40;
      public const int ScreenResolutionX = 1280, ScreenResolutionY = 720;
      /// <summary>
      /// The play area is smaller than the resolution, leaving 80 pixels horizontally (1280 minus
      /// 1200) and 160 vertically (720 minus 560). InfoPanel centres its image within 1200 by 560,
      /// not within the full resolution.
      /// </summary>
      public const int ScreenWidth = 1200, ScreenHeight = 560; // 30 blocks wide, 14 blocks high
      public const int ScoreBlockY = 14; // score block in the game

      public const int MaxHighScoresCount = 10;

      public const int LeftAndRightSafeArea = 20;                                       // number of pixels left and right free

      public const int HideMenuSeconds = 7;

      /// <summary>
      /// Initial value of the private lives field in CGameData, so a new game starts with three
      /// lives, below the 99 cap that class enforces.
      /// </summary>
      public const int StartingLives = 3;

      
      
      public const int SessionStartingBatteries = 1;
      public const int MaxBatteries = 4;

      public const int BadRobotMaxBatteries = 10;
      public const int BadRobotRandomShotFramesFirstWorld = 150;
      public const int BadRobotRandomShotFramesLastWorld = 60;

      public const int RASpikesTankIntervalFirstWorld = 11;
      public const int RASpikesTankIntervalLastWorld = 5;

		/// <summary>
		/// Each FirstWorld and LastWorld pair gives a value for the first and for the last world.
		/// For speed the last world's value is higher, while for shot frames and the spikes tank
		/// interval it is lower.
		/// </summary>
		public const double RASpeedFirstWorld = 3;
		public const double RASpeedLastWorld = 10;

      public const float MaxVelocityWalking = 3f;
      public const float MaxVelocityUnderwater = 2f;
      public const float MaxVelocityOnSlope = 4;                                        // while being on a slope robot slides faster
      public const float MaxVelocityRunning = 6;
      public const float MaxVelocityOnLadder = 1f;             // up and down

      /// <summary>
      /// Jump velocities are negative because screen Y grows downward, while gravity and terminal
      /// velocities are positive. A running jump is stronger than a walking one, -8.5 against -7.1.
      /// </summary>
      public const float RobotJumpVelocityWalking = -7.1f;                
      public const float RobotJumpVelocityRunning = -8.5f;                 
      public const float RobotJumpVelocityOnWater = -2.02f;
      public const float RobotJumpVelocityToGoOutOfWater = -11f;



      public const float RobotUpAndDownVelocityOnLadder = 2f;

      public const float TerminalVelocity = 20f;                                        // velocity when falling
      public const float TerminalVelocityUnderwater = 2f;             // velocity when falling

      public const float RobotHorizontalAcceleration = 0.25f;                                  
      public const float RobotHorizontalAccelerationUnderwater = 0.0625f;   
      public const float RobotHorizontalAccelerationOnIce = 0.0625f;   

      /// <summary>
      /// Underwater gravity is 0.02 against 0.51 on land, about 25 times weaker, and it is paired
      /// with a terminal velocity of 2 instead of 20.
      /// </summary>
      public const float Gravity = 0.51f;                                               // makes the robot fall faster and faster proportionally 
      public const float GravityUnderwater = 0.02f; // makes the robot fall faster and faster proportionally

      public const int MaxFramesJumping = 20;
      public const int FramesBetweenFires = 40;
      public const int DisallowLadderAfterDamageFramesLength = 30;

      /// <summary>
      /// The 600 granted by a bonus is twice the 300 granted after damage, and the 120 warning span
      /// is shorter than either.
      /// </summary>
      public const int InvulnerabilityForDamageLength = 300;
      public const int InvulnerabilityForBonusLength = 600;
      public const int InvulnerabilityWarningLength = 120;

      public const byte CeroByte = 0;

      public const int FadeToBlackFramesLength = 30;
      public const int FadeToBlackFramesWait = 10;
      public const int WaitAndTurnFrames = 30;
      public const int WaitAndTurnFramesForMobylePlatform = 60;

      public const int QuestionBlockJumpVelocity = -4;

      public const float MakeSpritesJumpVerticalVelocity = -7f;
      public const int LaserVelocity = 15;

      public const int EndBonusCount = 9;
      public const int EndBonusStartingIntarvalFrames = 10;
      public const int EndBonusMaxIntervalFrames = 60;
      public const int EndBonusMaxChangeIntervalFrames = 10;

      public const int WaitToRepeatKeyLongPause = 25;
      public const int WaitToRepeatKeyMediumPause = 10;
      public const int WaitToRepeatKeyShortPause = 5;

      public const String EndDoorText = "[[[END_LEVEL_DOOR]]]";

      public const int AlternativeCloudsBackgroundOffset = 230;
      public const int StandardBackgroundOffset = 140;
      public const int BricksBackgroundOffset = 10;

      /// <summary>
      /// Volume is kept as a count of bars out of 30. CGameOptions divides the bar count by this
      /// value, so 30 bars gives the full base volume and 0 bars gives silence.
      /// </summary>
      public const int TotalVolumeBars = 30;
      public const float BackgroundSoundsVolumeFactor = 0.5f;

      /// <summary>
      /// These are the volume ceilings: at full bars, effects play at 0.5 and music at 0.35.
      /// </summary>
      public const float SoundEffectBaseVolume = 0.5f;
      public const float MediaPlayerBaseVolume = 0.35f;

      /// <summary>
      /// Draw depths lie between 0 and 1, the range SpriteBatch accepts for layer depth. The info
      /// panel at 0.04 and the lights at 0.08 sit at the 0 end, and the background at 1.00 sits at
      /// the other end.
      /// </summary>
      public const float DEPTHINFOPANEL = 0.04f;

      public const float DEPTHLAVAINDARKNESS = 0.06f;
      public const float DEPTHLIGTHS = 0.08f;

      public const float DEPTHGAMETOPMOST = 0.1f;

      // Layer 0

      public const float DEPTHLAYER0          = 0.20f;
      /// <summary>
      /// Water and lava share 0.20 with DEPTHLAYER0, which starts the layer 0 band; that band runs
      /// up to just under DEPTHLAYER1 at 0.60.
      /// </summary>
      public const float DEPTHWATERANDLAVA    = 0.20f;
      public const float DEPTHBRIDGESPRITES   = 0.21f;
      public const float DEPTHBRIDGEBLOCKS    = 0.22f;
      public const float DEPTHSAWS            = 0.23f;
      public const float DEPTHGEARS           = 0.25f;
      public const float DEPTHLASERS          = 0.26f;
      public const float DEPTHCIRCULARSPIKESBALL = 0.27f;
      public const float DEPTHMECCANODECORATIONA = 0.28f;
      public const float DEPTHGRASS           = 0.29f;
      public const float DEPTHROBOT           = 0.30f;
      public const float DEPTHBADROBOT        = 0.35f;
      public const float DEPTHSPIKESBALL      = 0.37f;
      public const float DEPTHROLLINGSPIKESBALL = 0.38f;
      public const float DEPTHSPIKESTANK      = 0.39f;
      public const float DEPTHSPRITES         = 0.40f;
      public const float DEPTHENEMYLASER      = 0.41f;
      public const float DEPTHFALLINGBLOCKS   = 0.42f;
      public const float DEPTHBONUSITEMS      = 0.43f;
      public const float DEPTHTCANNON         = 0.44f;
      public const float DEPTHCANNONBALL      = 0.45f;
      public const float DEPTHMOBILEPLATFORMS = 0.46f;
      public const float DEPTHROBOTICARM      = 0.47f;
      public const float DEPTHTRAMPOLINESANDLEVERS = 0.48f;
      public const float DEPTHCHIPS           = 0.49f;
      public const float DEPTHBALANCEDLAMP    = 0.57f;
      public const float DEPTHMECCANODECORATIONB = 0.58f;
      public const float DEPTHMECCANODECORATIONC = 0.59f;

      // Layer 1
      public const float DEPTHLAYER1          = 0.60f;
      public const float DEPTHBONUSITEMSCOMINGOUT = 0.61f;
      /// <summary>
      /// Layer 1 covers 0.60 up to just under DEPTHLAYER2 at 0.90, and layer 2 runs from 0.90 to
      /// below the background at 1.00.
      /// </summary>
      public const float DEPTHLADDERS         = 0.62f;
      public const float DEPTHGEARSDARK       = 0.65f;
      public const float DEPTHSTREETLIGHTS    = 0.75f;
      public const float DEPTHSTREETLIGHTS2   = 0.76f;
      public const float DEPTHCOLUMNS         = 0.80f;

      public const float DEPTHMECCANODECORATIONBACKA = 0.87f;
      public const float DEPTHMECCANODECORATIONBACKB = 0.88f;
      public const float DEPTHMECCANODECORATIONBACKC = 0.89f;

      // Layer 2
      public const float DEPTHLAYER2          = 0.90f;
      public const float DEPTHPLANTS          = 0.97f;
      public const float DEPTHWINDTURBINE2ANDFAN2 = 0.98f;
      public const float DEPTHWINDTURBINE1ANDFAN1 = 0.99f;
      //Layer 3
      public const float DEPTHBACKGROUND      = 1.00f;

      /// <summary>
      /// A tiny step, far below the 0.01 gap between neighbouring named depths: 10000 steps of
      /// 0.000001 add up to only 0.01, so small offsets keep a sprite inside its band.
      /// </summary>
      public const float DEPTHINCREMENT = 0.000001f;
   
      /// <summary>
      /// The three named layer indices below, 0, 2 and 3, all fall within 0 to this last index.
      /// </summary>
      public const int LastLayerIndex = 3;

      public const int WATERANDLAVALAYER = 0;
      public const int DECORATIONLAYER = 2;
      public const int SPRITESLAYER = 3;
   }
}
