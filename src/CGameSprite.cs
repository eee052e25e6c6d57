/*
 * Moves, collides, animates and draws every dynamic object in a level, with all behaviour chosen
 * by switching on Code instead of by subclassing. The constructor sets per-code defaults and
 * registers the instance in GameElements.GameSpritesList; objects placed during play are clones of
 * a template fetched by code, queued on Globals.LevelSpritesToAdd and removed through
 * Globals.LevelSpritesToRemove. Update runs per frame in a fixed order: sound, per-code logic,
 * delayed velocity changes, gravity, then a horizontal and a vertical block-collision pass, and
 * writes Rectangle only at the end. Draw picks the animation frame and rotation and issues a
 * single SpriteBatch.Draw. The multi-part arm is a static state machine stepped from the arm
 * base's Update, so its parts, counters and motor sounds are shared by all instances.
 */
#region using
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace ZenleMex
{
    /// <summary>
    /// Clone is a shallow MemberwiseClone, so references such as Texture2D, SourceSprite,
    /// SourceBlock and the private Sound instance are shared with the template until reassigned.
    /// </summary>
    public class CGameSprite : ICloneable, ICanDrawItself
    {
        #region code
        /// <summary>
        /// Selects behaviour in every switch of the constructor, Draw and Update; a clone keeps its
        /// template's code and therefore its behaviour.
        /// </summary>
        public ESpriteCode Code;
        public string ImageFileName;
        /// <summary>
        /// Collision box in level pixels. The image is drawn ImageOffset up and left of it, so one
        /// animation frame is Width + 2 * ImageOffset.X pixels wide.
        /// </summary>
        public Rectangle Rectangle; 
        public Vector2 ImageOffset;
        public object EditorImage;
        public object EditorToolBarImage;
        public Texture2D Texture2D;
        /// <summary>
        /// Each is 0 or 1 and picks a 20 by 20 quadrant of the block texture in Draw, for example
        /// (1, 0) gives the source rectangle (20, 0, 20, 20).
        /// </summary>
        public int BrokenBrickPieceX;
        public int BrokenBrickPieceY;
        public float VerticalVelocity;
        public float HorizontalVelocity;
        public bool IsDead;
        public bool IsBonus;
        public bool IsBonusComingOut;
        public bool IsShot;
        /// <summary>
        /// Set for bonuses and question-block animations; Update reads its Rectangle and
        /// BlockX/BlockY, so it must not be null for those codes or for falling blocks.
        /// </summary>
        public CGameBlock SourceBlock;
        /// <summary>
        /// Used by lever lights, the submarine light and spotlight parts in Draw, which dereference
        /// it without a null check.
        /// </summary>
        public CGameSprite SourceSprite;
        /// <summary>
        /// Held by a question-block animation and queued for adding only when that animation lands
        /// back on its block.
        /// </summary>
        public CGameSprite SpriteToAddAfterAnimation;
        /// <summary>
        /// Set during one Update; the next Update queues the sprite for removal and does nothing
        /// else.
        /// </summary>
        public bool RemoveOnNextUpdate;
        public bool FallingBlockIsFalling;
        /// <summary>
        /// Zero means idle. Standing on a floor falling block sets it to 1, after which Update
        /// counts it up every frame until the block drops.
        /// </summary>
        public int FallingBlockWaitBeforeFalling;
        /// <summary>
        /// Velocities applied when the matching WaitAndChange timer reaches zero, unless the sprite
        /// is dead by then.
        /// </summary>
        public float WaitAndChangeNewHorizontalVelocity;
        public float WaitAndChangeNewVerticalVelocity;
        /// <summary>
        /// Pixel displacement actually applied this update, written both by the platform path logic
        /// and when the arm carries the sprite; zero when blocked.
        /// </summary>
        public int MobilePlatformRealXMovement;
        public int MobilePlatformRealYMovement;
        /// <summary>
        /// Draw passes this as the SpriteBatch layer depth; the per-code Depth values set in this
        /// class are a separate field.
        /// </summary>
        public float DrawDepth;
        /// <summary>
        /// Centre of the circular path for saws and circular spike balls, cruising height for the
        /// red helicopter, and rest height for a bobbing spikes ball.
        /// </summary>
        public Point StartingPoint;
        public float StartingHorizontalVelocity;
        public float StartingVerticalVelocity;
        public double DrawAngle;
        /// <summary>
        /// Radius in pixels of the circular path; a saw with zero radius is treated as stationary
        /// and gets its own looping sound.
        /// </summary>
        public int Radius;
        /// <summary>
        /// Index of the horizontal strip frame drawn; Draw wraps it to zero once it reaches the
        /// frame count.
        /// </summary>
        public int TextureFrame;
        /// <summary>
        /// One-shot trigger for the trampoline animation; Draw clears it after the last frame.
        /// </summary>
        public bool Animate;
        /// <summary>
        /// Lets a sprite go beyond the left and right safe-area clamp, used for enemies that enter
        /// from past the level's right edge.
        /// </summary>
        public bool IgnoreLeftAndRightSafeArea;
        public bool IsFixed;
        /// <summary>
        /// Suppresses gravity in Update; the arm sets it while holding a sprite and clears it on
        /// release.
        /// </summary>
        public bool IsGravityDisabled;
        #endregion

        #region properties
        /// <summary>
        /// Stored in degrees: spotlight parts and circling sprites convert it to radians
        /// themselves.
        /// </summary>
        public double Angle { get { return PAngle; } set { PAngle = value; } }
        public double AngleVelocity { get { return PAngleVelocity; } set { PAngleVelocity = value; } }
        public EInfoPanelBitmap InfoPanelBitmap { get { return PInfoPanelBitmap; } set { PInfoPanelBitmap = value; } }
        /// <summary>
        /// A rolling spikes ball stays inactive, and is skipped by Update, until it first comes
        /// into camera view; an inactive mobile platform does not move.
        /// </summary>
        public bool Active { get { return PActive; } set { PActive = value; } }
        /// <summary>
        /// Frame counter compared with Interval by cannons and shooter tanks; reset to zero each
        /// time they fire.
        /// </summary>
        public int Timer { get { return PTimer; } set { PTimer = value; } }
        public int Interval { get { return PInterval; } set { PInterval = value; } }
        public bool PutRight { get { return PPutRight; } set { PPutRight = value; } }
        #endregion

        #region fields
        /// <summary>
        /// Update rewrites this on most frames (lava drops are hidden while rising or slow), and
        /// Draw overrides it for lasers and lever lights.
        /// </summary>
        public bool Visible = true;
        public int PTimer = 0;
        public bool PPutRight;
        EInfoPanelBitmap PInfoPanelBitmap;
        public bool PActive = true;
        double PAngle;
        double PAngleVelocity;
        public bool LookingRight = true;
        /// <summary>
        /// -1 means no change pending; a positive value counts down once per Update, and zero
        /// applies the new velocity on the following Update.
        /// </summary>
        public int WaitAndChangeHorizontalVelocityTimer = -1;
        public int WaitAndChangeVerticalVelocityTimer = -1;
        /// <summary>
        /// Per-code value set in the constructor; Kill and several spawn paths raise it to
        /// DEPTHGAMETOPMOST.
        /// </summary>
        public float Depth = Constants.DEPTHSPRITES;
        public Vector2 Origin = new Vector2(0, 0);
        /// <summary>
        /// When true only block layer 1 collides; when false layer 3 also blocks. The constructor
        /// clears it for tanks, helicopters, the spikes ball and the submarine.
        /// </summary>
        public bool IgnoreCollisionWithSpritesLayer = true;
        /// <summary>
        /// Default firing period of 120 frames for cannons and shooter tanks.
        /// </summary>
        public int PInterval = 10 * 12;
        /// <summary>
        /// Looping instance created lazily by UpdateSound and disposed by FreeSound.
        /// </summary>
        SoundEffectInstance Sound;
        #endregion

        /// <summary>
        /// Must be set true before the arm base updates; the next arm update then builds its parts
        /// and resets all arm state, and nothing in this class sets it true again.
        /// </summary>
        public static bool RAFirstRun;
        /// <summary>
        /// Arm parts and arm state are static, so every instance shares one arm; positions are
        /// recomputed from the base every update.
        /// </summary>
        public static CGameSprite RA1;
        public static CGameSprite RA2;
        public static CGameSprite RA3;
        public static CGameSprite RA4;
        public static CGameSprite RA5;
        public static CGameSprite RACarrySprite;
        /// <summary>
        /// Current step of the arm sequence: 0 to 10 loop while enemies are carried, 100 and above
        /// play the closing sequence.
        /// </summary>
        static int RAStep;
        /// <summary>
        /// Joint angles in radians, compared directly against each part's DrawAngle as step
        /// targets.
        /// </summary>
        const double RA1GrabEnemyAngle = 1.8692477260430784;
        const double RA2GrabEnemyAngle = 0.7382743116468191;
        const double RA1ReleaseEnemyAngle = 0.36128325231996494;
        const double RA2ReleaseEnemyAndWaitAngle = -0.07225666908577891;
        const double RA4OpenAngle = 1.4199998794225963;
        const double RA4ClosedAngle = 0 / 180 * Math.PI;
        /// <summary>
        /// Per-world speed factor that scales each joint's increment per frame and shortens the
        /// waits between steps.
        /// </summary>
        static double RASpeed;
        static int RAEnemySpeedBeforeGrab;
        static int RAEnemySpeedAfterRelease;
        /// <summary>
        /// Distance of the carried sprite from RA3's position, captured when the grip closes and
        /// reapplied each update.
        /// </summary>
        static Point RACarriedSpriteOffset;
        public static SoundEffectInstance RA2Sound;
        public static SoundEffectInstance RA4Sound;
        static int RACounter;
        static int RAEnemyCounter;
        /// <summary>
        /// Frames spent in each waiting step, computed as (int)(30 / RASpeed).
        /// </summary>
        static int RAWaitFramesBetweenSteps;

        /// <summary>
        /// Only these six enemy codes award points and play the kill sound when killed.
        /// </summary>
        public bool CanBeDestroyed()
        {
            switch (Code) {
                case ESpriteCode.Tank:
                case ESpriteCode.ShooterTank:
                case ESpriteCode.SpikesTank:
                case ESpriteCode.HelicopterYellow:
                case ESpriteCode.HelicopterRed:
                case ESpriteCode.Submarine:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the main constructor, then overrides IsFixed and the per-code Depth it chose.
        /// </summary>
        public CGameSprite(ESpriteCode Code, string ImageFileName, int Width, int Height, int ImageOffsetX, int ImageOffsetY, bool IsFixed, float Depth) : this(Code, ImageFileName, Width, Height, ImageOffsetX, ImageOffsetY)
        {
            this.IsFixed = IsFixed;
            this.Depth = Depth;
        }

        /// <summary>
        /// 61 means armed, 60 down to 1 means dropping lava, and 0 means finished and ready to
        /// descend for a refuel.
        /// </summary>
        int LavaCounter = 61;

        /// <summary>
        /// Every constructed sprite is appended to GameElements.GameSpritesList; clones made with
        /// Clone do not run a constructor and are not appended.
        /// </summary>
        public CGameSprite(ESpriteCode Code, string ImageFileName, int Width, int Height, int ImageOffsetX, int ImageOffsetY)
        {
            GameElements.GameSpritesList.Add(this);
            this.Code = Code;
            this.ImageFileName = ImageFileName;
            this.Rectangle.Width = Width;
            this.Rectangle.Height = Height;
            this.ImageOffset = new Vector2(ImageOffsetX, ImageOffsetY);

            // Chooses the per-code draw layer; any code not listed gets DEPTHSPRITES.
            switch (Code)
            {
                case ESpriteCode.BonusChip:
                case ESpriteCode.BonusChipX10:
                case ESpriteCode.BonusBattery:
                case ESpriteCode.BonusLives:
                case ESpriteCode.BonusInvulnerability:
                case ESpriteCode.BonusLaser:
                case ESpriteCode.BonusLightBulb:
                    this.Depth = Constants.DEPTHBONUSITEMS;
                    break;
                case ESpriteCode.Chip:
                case ESpriteCode.ChipX10:
                case ESpriteCode.CardRed:
                case ESpriteCode.CardGreen:
                case ESpriteCode.CardYellow:
                    this.Depth = Constants.DEPTHCHIPS;
                    break;
                case ESpriteCode.SpikesTank:
                    this.Depth = Constants.DEPTHSPIKESTANK;
                    break;
                case ESpriteCode.Cannon:
                    this.Depth = Constants.DEPTHTCANNON;
                    break;
                case ESpriteCode.EnemyLaser:
                    this.Depth = Constants.DEPTHENEMYLASER;
                    break;
                case ESpriteCode.CannonBall:
                    this.Depth = Constants.DEPTHCANNONBALL;
                    break;
                case ESpriteCode.RollingSpikesBall:
                    this.Depth = Constants.DEPTHROLLINGSPIKESBALL;
                    break;
                case ESpriteCode.SpikesBall:
                    this.Depth = Constants.DEPTHSPIKESBALL;
                    break;
                case ESpriteCode.LavaDrop:
                    this.Depth = 0.06f;
                    break;
                case ESpriteCode.CircularSpikesBall:
                    this.Depth = Constants.DEPTHCIRCULARSPIKESBALL;
                    break;
                case ESpriteCode.Saw:
                    this.Depth = Constants.DEPTHSAWS;
                    break;
                case ESpriteCode.LaserHorizontalRed:
                case ESpriteCode.LaserVerticalRed:
                case ESpriteCode.LaserHorizontalGreen:
                case ESpriteCode.LaserVerticalGreen:
                    this.Depth = Constants.DEPTHLASERS;
                    break;
                case ESpriteCode.LeverRed:
                case ESpriteCode.LeverGreen:
                case ESpriteCode.LeverYellow:
                case ESpriteCode.Trampoline:
                case ESpriteCode.EndTrampoline:
                    this.Depth = Constants.DEPTHTRAMPOLINESANDLEVERS;
                    break;
                case ESpriteCode.FallingBlockFloor:
                case ESpriteCode.FallingBlockCeiling:
                    this.Depth = Constants.DEPTHFALLINGBLOCKS;
                    break;
                case ESpriteCode.MobilePlatform:
                    this.Depth = Constants.DEPTHMOBILEPLATFORMS;
                    break;
                default:
                    this.Depth = Constants.DEPTHSPRITES;
                    break;
            }

            // These enemies also collide with block layer 3; everything else checks only layer 1.
            switch (this.Code)
            {
                case ESpriteCode.Tank:
                case ESpriteCode.ShooterTank:
                case ESpriteCode.SpikesTank:
                case ESpriteCode.HelicopterYellow:
                case ESpriteCode.HelicopterRed:
                case ESpriteCode.SpikesBall:
                case ESpriteCode.Submarine:
                    this.IgnoreCollisionWithSpritesLayer = false;
                    break;
                default:
                    this.IgnoreCollisionWithSpritesLayer = true;
                    break;
            }

            // Every sprite starts with a nonzero horizontal velocity, which drives the default
            // frame animation in Draw and is the speed StartBonus reuses for a bonus's direction.
            if (Code == ESpriteCode.HelicopterRed)
            {
                this.HorizontalVelocity = 2f;
            }
            else
            {
                this.HorizontalVelocity = 1f;
            }

            // Rotating sprites pivot around the centre of their full image rather than the
            // collision box.
            switch (Code)
            {
                case ESpriteCode.RollingSpikesBall:
                case ESpriteCode.BrokenBlockPiece:
                case ESpriteCode.Gear:
                case ESpriteCode.GearInverse:
                case ESpriteCode.GearDark:
                case ESpriteCode.GearDarkInverse:
                case ESpriteCode.Fan2:
                case ESpriteCode.MeccanoBelt1:
                case ESpriteCode.MeccanoBelt2:
                case ESpriteCode.MeccanoBelt1Dark:
                case ESpriteCode.MeccanoBelt2Dark:
                    // For example Width 36 and ImageOffset.X 2 give an image 40 wide, so Origin.X
                    // is 20.
                    this.Origin = new Vector2((this.Rectangle.Width + this.ImageOffset.X * 2) / 2, (this.Rectangle.Height + this.ImageOffset.Y * 2) / 2);
                    break;
                case ESpriteCode.SpotlightLight:
                    this.Origin = new Vector2((this.Rectangle.Width + this.ImageOffset.X * 2) / 2, this.Rectangle.Bottom);
                    break;
                case ESpriteCode.SpotlightMobilePart:
                    this.Origin = new Vector2(this.Rectangle.Width / 2, this.Rectangle.Bottom - 40);
                    break;
                case ESpriteCode.WindTurbine2:
                    this.Origin = new Vector2((this.Rectangle.Width + this.ImageOffset.X * 2) / 2, 180);
                    break;
            }

            // Shots skip the vertical collision pass, stop only at fully solid blocks and can be
            // halted by slopes in the horizontal pass.
            switch (Code)
            {
                case ESpriteCode.CannonBall:
                case ESpriteCode.RobotLaser:
                case ESpriteCode.EnemyLaser:
                    this.IsShot = true;
                    break;
                default:
                    this.IsShot = false;
                    break;
            }

            // Spotlight angles are in degrees, with a sweep rate of half a degree per frame.
            switch (Code)
            {
                case ESpriteCode.SpotlightTop:
                case ESpriteCode.SpotlightLeft:
                case ESpriteCode.SpotlightRight:
                    this.Angle = 180;
                    this.AngleVelocity = 0.5;
                    break;
                case ESpriteCode.SpotlightBottom:
                    this.Angle = 0;
                    this.AngleVelocity = 0.5;
                    break;
            }
        }

        /// <summary>
        /// Draws with no tint.
        /// </summary>
        public void Draw(SpriteBatch SpriteBatch, int CameraX, int CameraY)
        {
            Draw(SpriteBatch, CameraX, CameraY, Color.White);
        }

        /// <summary>
        /// Besides drawing, advances animation frames and rotation angles, so visual animation
        /// speed follows the number of Draw calls, and both stop while Globals.GamePaused is set.
        /// </summary>
        public void Draw(SpriteBatch SpriteBatch, int CameraX, int CameraY, Color SpriteColor)
        {
            // The end door always draws the texture held in Globals, replacing whatever it was
            // cloned with.
            if (Code == ESpriteCode.EndDoor)
            {
                Texture2D = Globals.EndDoorFinalTexture;
            }

            // Red and green lasers are shown alternately: red when Globals.LaserRedVisible is
            // true, green when it is false.
            switch (Code)
            {
                case ESpriteCode.LaserHorizontalRed:
                case ESpriteCode.LaserVerticalRed:
                    Visible = Globals.LaserRedVisible;
                    break;
                case ESpriteCode.LaserHorizontalGreen:
                case ESpriteCode.LaserVerticalGreen:
                    Visible = !Globals.LaserRedVisible;
                    break;
            }

            // Sprites face right in their texture, so a left-facing sprite is flipped unless its
            // code is listed below.
            bool DrawMirrored = !LookingRight;

            switch (Code)
            {
                case ESpriteCode.BonusChip:
                case ESpriteCode.Chip:
                case ESpriteCode.ChipX10:
                case ESpriteCode.CardRed:
                case ESpriteCode.CardGreen:
                case ESpriteCode.CardYellow:
                case ESpriteCode.RollingSpikesBall:
                case ESpriteCode.LavaDrop:
                case ESpriteCode.SpikesBall:
                case ESpriteCode.CircularSpikesBall:
                case ESpriteCode.CannonBall:
                case ESpriteCode.LeverRed:
                case ESpriteCode.LeverGreen:
                case ESpriteCode.LeverYellow:
                case ESpriteCode.Trampoline:
                case ESpriteCode.EndTrampoline:
                case ESpriteCode.MobilePlatform:
                case ESpriteCode.FallingBlockFloor:
                case ESpriteCode.FallingBlockCeiling:
                case ESpriteCode.BrokenBlockPiece:
                    DrawMirrored = false;
                    break;
                // A saw's picture is flipped whenever it turns with zero or positive
                // AngleVelocity, so the teeth match the direction of rotation.
                case ESpriteCode.Saw:
                    DrawMirrored = AngleVelocity >= 0;
                    break;
            }

            // Fixed and bonus sprites are never flipped.
            if (IsFixed || IsBonus)
            {
                DrawMirrored = false;
            }

            // The whole texture is the source for codes that do not choose a frame below, such as
            // the rotating parts and lever lights.
            Rectangle sourceRectangle = new Rectangle(0, 0, Texture2D.Width, Texture2D.Height);

            int TextureSpriteWidth = this.Rectangle.Width + (int)(this.ImageOffset.X * 2);

            // Frames are laid side by side; for example a 160-pixel texture with 40-pixel frames
            // has 4 frames. Integer division drops any leftover width.
            int TextureSpriteCount = Texture2D.Width / TextureSpriteWidth;

            switch (Code)
            {
                case ESpriteCode.BrokenBlockPiece:
                    DrawMirrored = false;
                    // Picks this piece's 20 by 20 quadrant of the broken block's texture.
                    sourceRectangle = new Rectangle(this.BrokenBrickPieceX * 20, this.BrokenBrickPieceY * 20, 20, 20);
                    break;
                case ESpriteCode.LeverLight:
                    // A lever light is visible only while its source lever's colour is switched
                    // on.
                    if (SourceSprite.Code == ESpriteCode.LeverRed) Visible = Globals.LeverRedOn;
                    if (SourceSprite.Code == ESpriteCode.LeverGreen) Visible = Globals.LeverGreenOn;
                    if (SourceSprite.Code == ESpriteCode.LeverYellow) Visible = Globals.LeverYellowOn;
                    break;
                case ESpriteCode.SubmarineLight:
                    // The light is placed here, at draw time, so it tracks the submarine's latest
                    // position.
                    this.Rectangle.Y = SourceSprite.Rectangle.Y;
                    if (SourceSprite.LookingRight)
                    {
                        this.Rectangle.X = SourceSprite.Rectangle.X;
                        DrawMirrored = false;
                    }
                    else
                    {
                        // Facing left, the light sits one full submarine image width to the left
                        // and is mirrored.
                        this.Rectangle.X = SourceSprite.Rectangle.X - (SourceSprite.Rectangle.Width + (int)SourceSprite.ImageOffset.X * 2);
                        DrawMirrored = true;
                    }
                    break;
                case ESpriteCode.SpotlightLight:
                case ESpriteCode.SpotlightMobilePart:
                case ESpriteCode.Fan2:
                case ESpriteCode.WindTurbine2:
                case ESpriteCode.Gear:
                case ESpriteCode.GearInverse:
                case ESpriteCode.GearDark:
                case ESpriteCode.GearDarkInverse:
                case ESpriteCode.MeccanoBelt1:
                case ESpriteCode.MeccanoBelt2:
                case ESpriteCode.MeccanoBelt1Dark:
                case ESpriteCode.MeccanoBelt2Dark:
                    // These parts rotate continuously; a full turn takes 2 *
                    // SpotRotationMultiplier frames, so 150 gives 300 frames and a negative value
                    // spins the other way.
                    if (!Globals.GamePaused)
                    {
                        float SpotRotationMultiplier = 150;

                        if (Code == ESpriteCode.Gear || Code == ESpriteCode.GearDark) SpotRotationMultiplier = 150;
                        if (Code == ESpriteCode.GearInverse || Code == ESpriteCode.GearDarkInverse) SpotRotationMultiplier = -150;
                        // Integer arithmetic: HorizontalVelocity 2 gives 75 and belt 2 gets 150 /
                        // 2 / 3 = 25; HorizontalVelocity 4 gives 37 and 12. Zero velocity is
                        // treated as 1.
                        if (Code == ESpriteCode.MeccanoBelt1 || Code == ESpriteCode.MeccanoBelt1Dark) SpotRotationMultiplier = 150 / (int)(this.HorizontalVelocity == 0 ? 1 : this.HorizontalVelocity);
                        if (Code == ESpriteCode.MeccanoBelt2 || Code == ESpriteCode.MeccanoBelt2Dark) SpotRotationMultiplier = 150 / (int)(this.HorizontalVelocity == 0 ? 1 : this.HorizontalVelocity) / 3;
                        // A wind-turbine speed of zero leaves the multiplier at zero, and the
                        // guard below then skips rotation.
                        if (Code == ESpriteCode.WindTurbine2) SpotRotationMultiplier = 150 * Globals.WindTurbinesSpeed;
                        if (Code == ESpriteCode.Fan2) SpotRotationMultiplier = -75;

                        // Spotlight parts swing back and forth instead of spinning, but only when
                        // their source is a top or bottom spotlight.
                        if (Code == ESpriteCode.SpotlightMobilePart || Code == ESpriteCode.SpotlightLight)
                        {
                            if (SourceSprite.Code == ESpriteCode.SpotlightTop || SourceSprite.Code == ESpriteCode.SpotlightBottom)
                            {
                                // WaitAndChangeHorizontalVelocityTimer serves here as a 30-frame
                                // pause at each end of the swing.
                                if (this.WaitAndChangeHorizontalVelocityTimer > 0)
                                {
                                    this.WaitAndChangeHorizontalVelocityTimer--;
                                }
                                else
                                {
                                    // A top spotlight sweeps between 135 and 225 degrees and a
                                    // bottom spotlight between -45 and 45; at 0.5 degrees per
                                    // frame a sweep takes 180 frames.
                                    int Min = SourceSprite.Code == ESpriteCode.SpotlightTop ? 135 : -45;
                                    int Max = SourceSprite.Code == ESpriteCode.SpotlightTop ? 360 - 135 : 360 - 315;
                                    // On reaching either limit the angle is clamped, the direction
                                    // reversed and the pause started.
                                    this.Angle += this.AngleVelocity;
                                    if (this.Angle <= Min)
                                    {
                                        this.WaitAndChangeHorizontalVelocityTimer = 30;
                                        this.Angle = Min;
                                        this.AngleVelocity *= -1;
                                    }
                                    if (this.Angle >= Max)
                                    {
                                        this.WaitAndChangeHorizontalVelocityTimer = 30;
                                        this.Angle = Max;
                                        this.AngleVelocity *= -1;
                                    }
                                }
                            }
                            // Parts whose source is a left or right spotlight skip the swing and
                            // just draw their current Angle.
                            this.DrawAngle = this.Angle * Math.PI / 180d;
                        }
                        else
                        {
                            if (SpotRotationMultiplier != 0)
                            {
                                // The angle is wrapped into the range 0 to 2 pi after each step.
                                this.DrawAngle += (float)(Math.PI / SpotRotationMultiplier);
                            }
                            if (this.DrawAngle >= Math.PI * 2)
                            {
                                this.DrawAngle -= (float)Math.PI * 2;
                            }
                            if (this.DrawAngle < 0) this.DrawAngle += (float)Math.PI * 2;
                        }
                    }
                    DrawMirrored = false;
                    break;
                default:
                    // Frame animation runs only for textures with more than one frame.
                    if ((TextureSpriteCount > 1) && !Globals.GamePaused)
                    {
                        switch (this.Code)
                        {
                            // These advance one frame every draw.
                            case ESpriteCode.HelicopterRed:
                            case ESpriteCode.HelicopterYellow:
                            case ESpriteCode.Saw:
                                this.TextureFrame++;
                                break;
                            // Lever textures have two frames: 1 while that colour is on, 0 while
                            // it is off.
                            case ESpriteCode.LeverRed:
                                if (Globals.LeverRedOn)
                                {
                                    this.TextureFrame = 1;
                                }
                                else
                                {
                                    this.TextureFrame = 0;
                                }
                                break;
                            case ESpriteCode.LeverGreen:
                                if (Globals.LeverGreenOn)
                                {
                                    this.TextureFrame = 1;
                                }
                                else
                                {
                                    this.TextureFrame = 0;
                                }
                                break;
                            case ESpriteCode.LeverYellow:
                                if (Globals.LeverYellowOn)
                                {
                                    this.TextureFrame = 1;
                                }
                                else
                                {
                                    this.TextureFrame = 0;
                                }
                                break;
                            // The question-block animation always shows its first frame.
                            case ESpriteCode.QuestionBlockAnimation:
                                this.TextureFrame = 0;
                                break;
                            // The end monitor shows the frame indexed by
                            // Globals.EndBonusMonitorItem.
                            case ESpriteCode.EndMonitor:
                                this.TextureFrame = Globals.EndBonusMonitorItem;
                                break;

                            // The trampoline plays its frames once when Animate is set, then
                            // returns to frame 0.
                            case ESpriteCode.Trampoline:
                                if (Animate)
                                {
                                    TextureFrame++;
                                }
                                if (TextureFrame >= TextureSpriteCount)
                                {
                                    TextureFrame = 0;
                                    Animate = false;
                                }
                                break;
                            // The end trampoline never changes frame.
                            case ESpriteCode.EndTrampoline:
                                break;

                            // Moving sprites animate every third draw at speed 1 and every second
                            // draw at any other speed; stationary ones hold their frame.
                            default:
                                if (this.HorizontalVelocity != 0)
                                {
                                    if (Globals.FrameNumberForAnimation % (Math.Abs(this.HorizontalVelocity) == 1 ? 3 : 2) == 0)
                                    {
                                        this.TextureFrame++;
                                    }
                                }
                                break;
                        }
                        // Keeps the frame index inside the strip, for example frame 4 of 4 becomes
                        // 0.
                        if (this.TextureFrame >= TextureSpriteCount) this.TextureFrame = 0;
                    }

                    // Selects the frame's column in the strip at full texture height.
                    sourceRectangle = new Rectangle(TextureSpriteWidth * this.TextureFrame, 0, TextureSpriteWidth, Texture2D.Height);
                    break;
            }

            // Rolling bodies turn by HorizontalVelocity / radius radians per frame, the turn that
            // rolling without slipping gives.
            if ((this.IsBonus || this.Code == ESpriteCode.RollingSpikesBall || this.Code == ESpriteCode.BrokenBlockPiece) && !Globals.GamePaused)
            {
                double radius = Rectangle.Width / 2;
                // For example Width 36 gives radius 18 (integer division), and velocity 1 gives
                // about 0.056 rad per frame. A broken piece 20 wide at velocity -2 gives -0.2,
                // halved to -0.1.
                double rotations = radius * HorizontalVelocity / Math.Pow(radius, 2);
                if (this.Code == ESpriteCode.BrokenBlockPiece)
                {
                    rotations = rotations / 2;
                }
                this.DrawAngle += rotations;
                if (this.DrawAngle >= Math.PI * 2)
                {
                    this.DrawAngle -= (float)Math.PI * 2;
                }
                if (this.DrawAngle < 0) this.DrawAngle += (float)Math.PI * 2;
            }

            if (Visible)
            {
                int x = this.Rectangle.X;
                int y = this.Rectangle.Y;

                // SpriteBatch places the Origin point at the given position, so adding Origin
                // keeps the unrotated image where the rectangle is while it spins about its
                // centre.
                if (this.IsBonus || this.Code == ESpriteCode.RollingSpikesBall || this.Code == ESpriteCode.BrokenBlockPiece)
                {
                    x += Convert.ToInt32(Origin.X);
                    y += Convert.ToInt32(Origin.Y);
                }

                // Screen position is level position minus camera, moved up-left by ImageOffset so
                // the collision box sits inside the image.
                SpriteBatch.Draw(Texture2D, new Vector2(x - CameraX, y - CameraY) - ImageOffset, sourceRectangle, SpriteColor, (float)DrawAngle, Origin, 1, DrawMirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, DrawDepth);
            }
        }

        /// <summary>
        /// A shallow copy: value fields are copied and reference fields still point at the
        /// template's objects.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Killing only starts the death jump and brings the sprite in front of the level. Points and
        /// sound are given only for destroyable enemies, and only once.
        /// </summary>
        public void Kill(bool SmallJump)
        {
            if (IsDead) return;

            this.IsDead = true;
            // A small jump starts at -5 and a normal one at -7.5; the dead-sprite branch of Update
            // then lets the sprite fall through the level.
            this.VerticalVelocity = -5f * (SmallJump ? 1 : 1.5f);
            this.Depth = Constants.DEPTHGAMETOPMOST;

            if (this.CanBeDestroyed())
            {
                Globals.GetPointsForSprite(this);
                Sounds.PlayInRectangle(Sounds.EnemyKill, this.Rectangle);
            }
        }

        /// <summary>
        /// Kills with the larger death jump.
        /// </summary>
        public void Kill()
        {
            Kill(false);
        }

        /// <summary>
        /// Replaces a block with four 20-pixel pieces that fly apart and spin, and plays the bricks
        /// sound over the block area.
        /// </summary>
        public static void StartBrokenBlock(int X, int Y, Texture2D Texture, float VerticalVelocity, bool AddAfter)
        {
            for (int HorizontalIteration = 0; HorizontalIteration <= 1; HorizontalIteration++)
            {
                for (int VerticalIteration = 0; VerticalIteration <= 1; VerticalIteration++)
                {
                    CGameSprite Sprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.BrokenBlockPiece).Clone();
                    Sprite.Texture2D = Texture;
                    Sprite.Rectangle.X = X + 20 * HorizontalIteration;
                    Sprite.Rectangle.Y = Y + 20 * VerticalIteration;
                    Sprite.BrokenBrickPieceX = HorizontalIteration;
                    Sprite.BrokenBrickPieceY = VerticalIteration;
                    // Top pieces move twice as fast sideways: top-left -2, top-right 2,
                    // bottom-left -1, bottom-right 1.
                    Sprite.HorizontalVelocity = (HorizontalIteration == 0 ? -1 : 1) * (VerticalIteration == 0 ? 2 : 1);
                    // Top pieces get 1.3 times the given vertical velocity, so they jump higher
                    // than bottom ones.
                    Sprite.VerticalVelocity = VerticalVelocity * (VerticalIteration == 0 ? 1.3f : 1);
                    Sprite.Depth = Constants.DEPTHGAMETOPMOST;
                    // One Update is run at once, so each piece has already moved and had gravity
                    // applied when it is first drawn.
                    Sprite.Update();
                    // AddAfter queues the pieces on LevelSpritesToAdd; otherwise they go straight
                    // into LevelSprites.
                    if (AddAfter)
                    {
                        Globals.LevelSpritesToAdd.Add(Sprite);
                    }
                    else
                    {
                        Globals.LevelSprites.Add(Sprite);
                    }
                }
            }
            // Sound area is one block square at the given corner.
            Sounds.PlayInRectangle(Sounds.Bricks, new Rectangle(X, Y, Constants.BlockSize, Constants.BlockSize));
        }

        /// <summary>
        /// Empties the block, starts its bump animation, bumps sprites standing on it and releases
        /// the bonus: a chip flies out at once, other bonuses emerge once the bump lands.
        /// </summary>
        public static void StartBonus(ESpriteCode BonusCode, CGameBlock BlockSource, bool RobotLookingRight, float RobotVerticalVelocity)
        {
            // Clearing BonusCode and resetting the frame keeps the block from giving a second
            // bonus.
            BlockSource.TextureFrame = 0;
            BlockSource.BonusCode = ESpriteCode.None;

            CGameSprite Sprite = (CGameSprite)GameElements.GetGameSpriteByCode(BonusCode).Clone();
            Sprite.IsBonus = true;
            Sprite.IsBonusComingOut = true;
            Sprite.Depth = Constants.DEPTHBONUSITEMSCOMINGOUT;
            Sprite.SourceBlock = BlockSource;
            // The bonus will later walk in the block's BonusGoRight direction at the template's
            // speed magnitude.
            Sprite.StartingHorizontalVelocity = BlockSource.BonusGoRight ? Math.Abs(Sprite.HorizontalVelocity) : -Math.Abs(Sprite.HorizontalVelocity);
            Sprite.StartingVerticalVelocity = 0;
            // The bonus starts 2 pixels inside the block and rises at 1 pixel per frame while
            // IsBonusComingOut holds it clear of gravity and collision.
            Sprite.Rectangle.X = Sprite.SourceBlock.Rectangle.X + 2;
            Sprite.Rectangle.Y = Sprite.SourceBlock.Rectangle.Y + 2;
            // Bonuses rotate about their image centre while rolling.
            Sprite.Origin = new Vector2((Sprite.Rectangle.Width + Sprite.ImageOffset.X * 2) / 2, (Sprite.Rectangle.Height + Sprite.ImageOffset.Y * 2) / 2);
            Sprite.VerticalVelocity = -1;
            Sprite.HorizontalVelocity = 0;

            // A chip is counted and scored immediately and thrown in the robot's facing direction.
            if (Sprite.Code == ESpriteCode.BonusChip)
            {
                Globals.GameData.Chips += 1;
                Sprite.HorizontalVelocity = RobotLookingRight ? 1 : -1;
                Sprite.VerticalVelocity = RobotVerticalVelocity * 1.3f;
                // Throw speed is 1.3 times the robot's vertical velocity, but at least 7.2 upward:
                // robot -4 gives -5.2, raised to -7.2; robot -6 gives -7.8, kept.
                if (Sprite.VerticalVelocity > -7.2f) Sprite.VerticalVelocity = -7.2f;
                // Marking the chip dead sends it through Update's dead branch, so it falls without
                // block collision.
                Sprite.IsDead = true;
                Globals.GetPointsForSprite(Sprite);
                Sounds.PlayInRectangle(Sounds.Chip, BlockSource.Rectangle);
            }

            // The bump is a separate sprite standing in for the block, which stays hidden until
            // the bump returns to the block's height.
            CGameSprite BrickAnimationSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.QuestionBlockAnimation).Clone();
            BrickAnimationSprite.SourceBlock = BlockSource;
            BrickAnimationSprite.SourceBlock.Visible = false;
            BrickAnimationSprite.Rectangle.Location = BrickAnimationSprite.SourceBlock.Rectangle.Location;
            BrickAnimationSprite.HorizontalVelocity = 0;
            // In water both the bump and the sprite jump are 1.5 times weaker.
            BrickAnimationSprite.VerticalVelocity = Constants.QuestionBlockJumpVelocity / (Globals.Robot.IsOnWater ? 1.5f : 1);
            BrickAnimationSprite.IsDead = true;
            // One Update has already moved the bump upward before it is queued, so it does not end
            // at once on its first Update.
            BrickAnimationSprite.Update();
            Globals.LevelSpritesToAdd.Add(BrickAnimationSprite);

            Globals.MakeSpritesJump(BlockSource, Constants.MakeSpritesJumpVerticalVelocity / (Globals.Robot.IsOnWater ? 1.5f : 1));

            // The chip is queued now; any other bonus waits in SpriteToAddAfterAnimation until the
            // bump lands.
            if (Sprite.Code == ESpriteCode.BonusChip)
            {
                Globals.LevelSpritesToAdd.Add(Sprite);
            }
            else
            {
                BrickAnimationSprite.SpriteToAddAfterAnimation = Sprite;
            }
        }

        /// <summary>
        /// Runs one frame of the arm: optional setup, one step of the state machine, then forward
        /// positioning of the parts, the carried sprite and the motor sounds.
        /// </summary>
        private void UpdateRoboticArm()
        {
            // Setup clones the five parts from their templates, places them relative to this base
            // and queues them for adding.
            if (RAFirstRun)
            {
                RAFirstRun = false;

                RA1 = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.RoboticArm1).Clone();
                RA2 = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.RoboticArm2).Clone();
                RA3 = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.RoboticArm3).Clone();
                RA4 = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.RoboticArm4).Clone();
                RA5 = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.RoboticArm5).Clone();

                // Each part gets a slightly smaller Depth than the one before, so the five keep a
                // fixed order.
                RA1.Depth = this.Depth - 0.000001f;
                // RA1 pivots 40 pixels in from its bottom-right corner and is fixed at 80 right
                // and 20 down from the base.
                RA1.Origin = new Vector2(RA1.Rectangle.Width - 40, RA1.Rectangle.Height - 40);
                RA1.Rectangle.Location = new Point(this.Rectangle.X + 80, this.Rectangle.Y + 20);
                RA1.DrawAngle = RA1GrabEnemyAngle;

                RA2.Depth = this.Depth - 0.000002f;
                RA2.Origin = new Vector2(RA2.Rectangle.Width - 40, RA2.Rectangle.Height - 40);
                RA2.DrawAngle = RA2ReleaseEnemyAndWaitAngle;

                RA3.Depth = this.Depth - 0.000003f;
                RA3.Origin = new Vector2(RA3.Rectangle.Width / 2, 20);

                RA4.Depth = this.Depth - 0.000004f;
                RA4.Origin = new Vector2(70, 50);
                RA4.DrawAngle = RA4OpenAngle;

                RA5.Depth = this.Depth - 0.000005f;
                RA5.Origin = new Vector2(50, 50);

                Globals.LevelSpritesToAdd.Add(RA1);
                Globals.LevelSpritesToAdd.Add(RA2);
                Globals.LevelSpritesToAdd.Add(RA3);
                Globals.LevelSpritesToAdd.Add(RA4);
                Globals.LevelSpritesToAdd.Add(RA5);
                RASpeed = Globals.GetWorldDifficulty(Constants.RASpeedFirstWorld, Constants.RASpeedLastWorld);
                // For example RASpeed 1.5 gives 20 frames per wait.
                RAWaitFramesBetweenSteps = (int)(30 / RASpeed);
                RAEnemySpeedBeforeGrab = -2;
                RAEnemySpeedAfterRelease = -1;
                // Starting at step 1 with RA4 already open and RA2 already at its release angle
                // makes steps 1 and 3 finish on their first frame.
                RAStep = 1;
                RACounter = 0;
                RAEnemyCounter = 0;
                RACarrySprite = null;

                RA2Sound = Sounds.RAMotor1.CreateInstance();
                RA2Sound.IsLooped = true;
                RA4Sound = Sounds.RAMotor2.CreateInstance();
                RA4Sound.IsLooped = true;
            }
            // Angles before this frame, compared at the end to decide whether the motor sounds
            // should play.
            double RA1DrawAngle = RA1.DrawAngle;
            double RA2DrawAngle = RA2.DrawAngle;
            double RA4DrawAngle = RA4.DrawAngle;
            // The normal cycle is: 0 wait, 1 open grip and release, 2 wait, 3 raise RA2, 4 spawn
            // enemy, 5 swing RA1 to grab, 6 wait for the enemy to stop and lower RA2, 7 wait, 8
            // close grip, 9 wait, 10 swing back, then 0 again.
            switch (RAStep)
            {
                case 0:
                    RACounter++;
                    if (RACounter >= RAWaitFramesBetweenSteps)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                // Opening ends by dropping the held sprite, if alive, with gravity back on and
                // speed -1, and forgetting it.
                case 1:
                    RA4.DrawAngle += (float)(RASpeed * Math.PI / 500);
                    if (RA4.DrawAngle >= RA4OpenAngle)
                    {
                        RA4.DrawAngle = RA4OpenAngle;

                        if ((RACarrySprite != null) && !RACarrySprite.IsDead)
                        {
                            RACarrySprite.IsGravityDisabled = false;
                            RACarrySprite.HorizontalVelocity = RAEnemySpeedAfterRelease;
                        }
                        RACarrySprite = null;

                        RAStep++;
                    }
                    break;
                case 2:
                    RACounter++;
                    if (RACounter >= RAWaitFramesBetweenSteps)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                case 3:
                    RA2.DrawAngle += (float)(RASpeed * Math.PI / 1000);
                    if (RA2.DrawAngle >= RA2ReleaseEnemyAndWaitAngle)
                    {
                        RA2.DrawAngle = RA2ReleaseEnemyAndWaitAngle;
                        RAStep++;
                    }
                    break;
                // If either robot is dead no enemy is made, and step 6 will wait with nothing to
                // carry.
                case 4:
                    if (Globals.BadRobot.IsDead || Globals.Robot.IsDead)
                    {
                        RAStep++;
                    }
                    else
                    {
                        RAEnemyCounter++;
                        // Every Nth enemy is a spikes tank and the rest are tanks; with N = 3,
                        // enemies 3, 6 and 9 are spikes tanks.
                        ESpriteCode EnemyCode = RAEnemyCounter % Globals.GetWorldDifficultyInteger(Constants.RASpikesTankIntervalFirstWorld, Constants.RASpikesTankIntervalLastWorld) == 0 ? ESpriteCode.SpikesTank : ESpriteCode.Tank;
                        RACarrySprite = (CGameSprite)GameElements.GetGameSpriteByCode(EnemyCode).Clone();
                        // Puts the enemy's bottom 80 pixels below the base's top, whatever its
                        // height.
                        RACarrySprite.Rectangle.Y = Rectangle.Y + 40 + (40 - RACarrySprite.Rectangle.Height);
                        // Starts one pixel column past the last level column, moving left at 2;
                        // ignoring the safe area lets it enter from there.
                        RACarrySprite.Rectangle.X = Globals.Block2PixelX(Globals.LevelWidth);
                        RACarrySprite.HorizontalVelocity = RAEnemySpeedBeforeGrab;
                        RACarrySprite.IgnoreLeftAndRightSafeArea = true;
                        RACarrySprite.IgnoreCollisionWithSpritesLayer = true;
                        Globals.LevelSpritesToAdd.Add(RACarrySprite);
                        RAStep++;
                    }
                    break;
                case 5:
                    RA1.DrawAngle += (float)(RASpeed * Math.PI / 1000);
                    if (RA1.DrawAngle >= RA1GrabEnemyAngle)
                    {
                        RA1.DrawAngle = RA1GrabEnemyAngle;
                        RAStep++;
                    }
                    break;
                // With the opponent robot dead and nothing held while the player lives, the
                // closing sequence starts at step 100.
                case 6:
                    if (Globals.BadRobot.IsDead && (RACarrySprite == null) && !Globals.Robot.IsDead)
                    {
                        RAStep = 100;
                    }
                    else if ((RACarrySprite != null) && (RACarrySprite.HorizontalVelocity == 0))
                    {
                        RA2.DrawAngle -= (float)(RASpeed * Math.PI / 1000);
                        if (RA2.DrawAngle <= -RA2GrabEnemyAngle)
                        {
                            RA2.DrawAngle = -RA2GrabEnemyAngle;
                            RAStep++;
                        }
                    }
                    break;
                case 7:
                    RACounter++;
                    if (RACounter >= RAWaitFramesBetweenSteps)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                // Once the grip closes, the enemy's offset from RA3 is captured and its gravity
                // switched off, so the follow code below carries it.
                case 8:
                    RA4.DrawAngle -= (float)(RASpeed * Math.PI / 500);
                    if (RA4.DrawAngle <= RA4ClosedAngle)
                    {
                        RA4.DrawAngle = RA4ClosedAngle;

                        RACarriedSpriteOffset.X = RACarrySprite.Rectangle.X - RA3.Rectangle.X;
                        RACarriedSpriteOffset.Y = RACarrySprite.Rectangle.Y - RA3.Rectangle.Y;
                        RACarrySprite.IsGravityDisabled = true;

                        RAStep++;
                    }
                    break;
                case 9:
                    RACounter++;
                    if (RACounter >= RAWaitFramesBetweenSteps)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                // RA1 swings back while RA2 turns at a different rate, and both snap to the
                // release pose as RA1 arrives.
                case 10:
                    RA1.DrawAngle -= (float)(RASpeed * Math.PI / 1000);
                    RA2.DrawAngle += (float)(RASpeed * Math.PI / 2265);
                    if (RA1.DrawAngle <= RA1ReleaseEnemyAngle)
                    {
                        RA1.DrawAngle = RA1ReleaseEnemyAngle;
                        RA2.DrawAngle = RA2ReleaseEnemyAndWaitAngle;
                        RAStep = 0;
                    }
                    break;

                // Closing sequence: wait 60 frames, fold the arm, close the grip past shut and
                // hang a mobile platform from it, lift, wait, lower, wait 60 frames, and swing
                // away once the platform becomes active. These steps use the first-world speed.
                case 100:
                    RACounter++;
                    if (RACounter >= 60)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                case 101:
                    RA1.DrawAngle -= (float)(Constants.RASpeedFirstWorld * Math.PI / 1000);
                    RA2.DrawAngle -= (float)(Constants.RASpeedFirstWorld * Math.PI / 1400);
                    if (RA1.DrawAngle <= 0)
                    {
                        RA1.DrawAngle = 0;
                        RA2.DrawAngle = -1.4119215259890339;
                        RAStep++;
                    }
                    break;
                case 102:
                    RA4.DrawAngle -= (float)(Constants.RASpeedFirstWorld * Math.PI / 500);
                    if (RA4.DrawAngle <= -0.14451326206513046)
                    {
                        RA4.DrawAngle = -0.14451326206513046;
                        // The platform hangs centred 115 pixels below RA3, inactive so it does not
                        // move on its own, and is also registered as a mobile platform.
                        RACarrySprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.MobilePlatform).Clone();
                        RACarriedSpriteOffset.X = -(RACarrySprite.Rectangle.Width / 2);
                        RACarriedSpriteOffset.Y = 115;
                        RACarrySprite.HorizontalVelocity = 0;
                        RACarrySprite.VerticalVelocity = 0;
                        RACarrySprite.Active = false;
                        Globals.LevelSpritesToAdd.Add(RACarrySprite);
                        Globals.LevelMobilePlatformSprites.Add(RACarrySprite);
                        RAStep++;
                    }
                    break;
                case 103:
                    RA1.DrawAngle += (float)(Constants.RASpeedFirstWorld * Math.PI / 2000);
                    RA2.DrawAngle += (float)(Constants.RASpeedFirstWorld * Math.PI / 2000);
                    // RA1 lifts to pi / 3, 60 degrees.
                    if (RA1.DrawAngle >= Math.PI / 3)
                    {
                        RA1.DrawAngle = Math.PI / 3;
                        RA2.DrawAngle = -0.3610588122721097;
                        RAStep++;
                    }
                    break;
                case 104:
                    RACounter++;
                    if (RACounter >= RAWaitFramesBetweenSteps)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                case 105:
                    RA1.DrawAngle -= (float)(Constants.RASpeedFirstWorld * Math.PI / 2000);
                    RA2.DrawAngle += (float)(Constants.RASpeedFirstWorld * Math.PI / 4400);
                    if (RA1.DrawAngle <= 0.342433696398426)
                    {
                        RA1.DrawAngle = 0.342433696398426;
                        RA2.DrawAngle = -0.0397595787982723;
                        RAStep++;
                    }
                    break;
                case 106:
                    RACounter++;
                    if (RACounter >= 60)
                    {
                        RACounter = 0;
                        RAStep++;
                    }
                    break;
                // Waits here until the platform's Active flag is set; after this step there is no
                // case for the next value, so the arm stays still.
                case 107:
                    if ((RACarrySprite != null) && RACarrySprite.Active)
                    {
                        RA1.DrawAngle += (float)(Constants.RASpeedFirstWorld * Math.PI / 1000);
                        RA2.DrawAngle -= (float)(Constants.RASpeedFirstWorld * Math.PI / 2350);
                        if (RA1.DrawAngle >= 1.9006636525789766)
                        {
                            RA1.DrawAngle = 1.9006636525789766;
                            RA2.DrawAngle = -0.7055098318125388;
                            RAStep++;
                        }
                    }
                    break;
            }
            // Forward chain: RA2 is 320 pixels from RA1 at angle a, giving (-320 cos a, -320 sin
            // a). At a = 0 RA2 is 320 to the left; at a = pi / 2 it is 320 above.
            RA2.Rectangle.X = RA1.Rectangle.X + (int)(320 * Math.Sin(RA1.DrawAngle - Math.PI / 2));
            RA2.Rectangle.Y = RA1.Rectangle.Y - (int)(320 * Math.Cos(RA1.DrawAngle - Math.PI / 2));

            RA3.Rectangle.X = RA2.Rectangle.X + (int)(320 * Math.Sin(RA2.DrawAngle - Math.PI / 2));
            RA3.Rectangle.Y = RA2.Rectangle.Y - (int)(320 * Math.Cos(RA2.DrawAngle - Math.PI / 2));

            // The two grip parts sit 30 pixels in from each side of RA3 and 50 down, measured from
            // RA3's drawing origin.
            RA4.Rectangle.X = RA3.Rectangle.X + 30 - (int)RA3.Origin.X;
            RA4.Rectangle.Y = RA3.Rectangle.Y + 50 - (int)RA3.Origin.Y;
            RA5.Rectangle.X = RA3.Rectangle.X + RA3.Rectangle.Width - 30 - (int)RA3.Origin.X;
            RA5.Rectangle.Y = RA3.Rectangle.Y + 50 - (int)RA3.Origin.Y;

            // RA5 mirrors RA4 so the grip closes symmetrically.
            RA5.DrawAngle = -RA4.DrawAngle;

            // A held enemy follows RA3 only while gravity is off, it is alive and it has stopped;
            // the platform always follows. The frame's displacement is written to its
            // MobilePlatformReal fields.
            if (RACarrySprite != null)
            {
                if ((RACarrySprite.IsGravityDisabled && !RACarrySprite.IsDead && RACarrySprite.HorizontalVelocity == 0) || (RACarrySprite.Code == ESpriteCode.MobilePlatform))
                {
                    Rectangle OldRect = RACarrySprite.Rectangle;
                    RACarrySprite.Rectangle.X = RA3.Rectangle.X + RACarriedSpriteOffset.X;
                    RACarrySprite.Rectangle.Y = RA3.Rectangle.Y + RACarriedSpriteOffset.Y;
                    RACarrySprite.MobilePlatformRealXMovement = RACarrySprite.Rectangle.X - OldRect.X;
                    RACarrySprite.MobilePlatformRealYMovement = RACarrySprite.Rectangle.Y - OldRect.Y;
                }
            }

            // A held sprite that died resets the cycle to the wait before the grip opens, where it
            // is dropped from RACarrySprite without being released.
            if ((RACarrySprite != null) && RACarrySprite.IsDead && (RAStep != 1))
            {
                RAStep = 0;
            }

            // RA2Sound runs while either joint moved this frame and RA4Sound while the grip moved,
            // each at half of the positional volume and panned to the part.
            if ((RA1.DrawAngle != RA1DrawAngle) || (RA2.DrawAngle != RA2DrawAngle))
            {
                RA2Sound.Play();
                float Pan;
                float Volume;
                Sounds.GetSoundPanAndVolume(RA2.Rectangle.Location, out Pan, out Volume);
                RA2Sound.Pan = Pan;
                RA2Sound.Volume = Volume * 0.5f;
            }
            else
            {
                RA2Sound.Stop();
            }

            if (RA4.DrawAngle != RA4DrawAngle)
            {
                RA4Sound.Play();
                float Pan;
                float Volume;
                Sounds.GetSoundPanAndVolume(RA4.Rectangle.Location, out Pan, out Volume);
                RA4Sound.Pan = Pan;
                RA4Sound.Volume = Volume * 0.5f;
            }
            else
            {
                RA4Sound.Stop();
            }
        }

        /// <summary>
        /// Keeps a looping sound panned and scaled to the sprite's position for helicopters, the
        /// submarine and stationary saws.
        /// </summary>
        public void UpdateSound()
        {
            float Pan;
            float Volume;

            switch (Code)
            {
                case ESpriteCode.HelicopterYellow:
                case ESpriteCode.HelicopterRed:
                case ESpriteCode.Submarine:
                    Sounds.GetSoundPanAndVolume(Rectangle, out Pan, out Volume);
                    // The instance is created on first use or after FreeSound disposed it, and
                    // then only adjusted on later updates.
                    if ((Sound == null) || (Sound.IsDisposed))
                    {
                        Sound = (Code == ESpriteCode.Submarine) ? Sounds.Submarine.CreateInstance() : Sounds.Helicopter.CreateInstance();
                        Sound.Volume = Volume * 0.5f;
                        Sound.Pan = Pan;
                        Sound.IsLooped = true;
                        Sound.Play();
                    }
                    else
                    {
                        Sound.Volume = Volume * 0.5f;
                        Sound.Pan = Pan;
                    }
                    break;
                case ESpriteCode.Saw:
                    // Only saws with zero Radius loop a sound; circling saws stay silent.
                    if (Radius == 0)
                    {
                        Sounds.GetSoundPanAndVolume(Rectangle, out Pan, out Volume);
                        if (Volume > 0)
                        {
                            if ((Sound == null) || (Sound.IsDisposed))
                            {
                                Sound = Sounds.Saw.CreateInstance();
                                Sound.Volume = Volume * 0.5f;
                                Sound.Pan = Pan;
                                Sound.IsLooped = true;
                                Sound.Play();
                            }
                            else
                            {
                                Sound.Pan = Pan;
                                Sound.Volume = Volume * 0.5f;
                            }
                        }
                        else
                        {
                            // A saw out of hearing range disposes its instance, and a new one is
                            // created when it is heard again.
                            FreeSound();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Also stops the arm's shared motor sounds, but only when called on the arm base.
        /// </summary>
        public void FreeSound()
        {
            if ((Sound != null) && (!Sound.IsDisposed))
            {
                Sound.Stop();
                Sound.Dispose();
            }
            Sound = null;
            if (Code == ESpriteCode.RoboticArmBase)
            {
                // The arm's motor sounds are made once per play (RAFirstRun) and used again when
                // the robot comes back into the section, so they are only stopped here.
                RA2Sound?.Stop();
                RA4Sound?.Stop();
            }
        }

        /// <summary>
        /// Must run once per frame for each sprite; the position write-back comes last, and several
        /// codes return early before gravity or collision.
        /// </summary>
        public void Update()
        {
            UpdateSound();

            switch (Code)
            {
                // An inactive rolling ball wakes when its full image intersects the camera; until
                // then the whole update is skipped.
                case ESpriteCode.RollingSpikesBall:
                    if (!Active)
                    {
                        Rectangle r = Rectangle;
                        r.Inflate((int)ImageOffset.X, (int)ImageOffset.Y);
                        if (r.Intersects(Globals.GetCameraRectangle()))
                        {
                            Active = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                // The arm base only runs the arm and never moves itself.
                case ESpriteCode.RoboticArmBase:
                    UpdateRoboticArm();
                    return;
                case ESpriteCode.EndMonitor:
                    return;

                // Fires a cannon ball every Interval frames, 120 by default, at speed 7 toward the
                // facing side.
                case ESpriteCode.Cannon:
                    Timer++;
                    if (Timer >= Interval)
                    {
                        CGameSprite sp = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.CannonBall).Clone();
                        sp.SourceSprite = this;
                        // Puts the ball's image top 10 pixels below the cannon's image top.
                        sp.Rectangle.Y = this.Rectangle.Y + 10 + (int)sp.ImageOffset.Y - (int)this.ImageOffset.Y;
                        if (this.LookingRight)
                        {
                            // Right-facing: the ball's image right edge lines up with the cannon's
                            // right edge; left-facing: its image left edge lines up with the
                            // cannon's left edge.
                            sp.Rectangle.X = this.Rectangle.Right - sp.Rectangle.Width - (int)sp.ImageOffset.X;
                            sp.HorizontalVelocity = 7;
                        }
                        else
                        {
                            sp.Rectangle.X = this.Rectangle.X + (int)sp.ImageOffset.X;
                            sp.HorizontalVelocity = -7;
                        }
                        Globals.LevelSpritesToAdd.Add(sp);
                        Timer = 0;
                        Sounds.PlayInRectangle(Sounds.Cannon, Rectangle);
                    }
                    break;
            }

            // The pending velocity is applied before the countdown, so a timer set to 1 takes
            // effect two updates later and one set to 0 on the next update.
            if (WaitAndChangeHorizontalVelocityTimer == 0)
            {
                WaitAndChangeHorizontalVelocityTimer = -1;
                if (!this.IsDead) this.HorizontalVelocity = WaitAndChangeNewHorizontalVelocity;
            }
            if (WaitAndChangeHorizontalVelocityTimer > 0)
            {
                WaitAndChangeHorizontalVelocityTimer--;
            }
            if (WaitAndChangeVerticalVelocityTimer == 0)
            {
                WaitAndChangeVerticalVelocityTimer = -1;
                if (!this.IsDead) this.VerticalVelocity = WaitAndChangeNewVerticalVelocity;
            }
            if (WaitAndChangeVerticalVelocityTimer > 0)
            {
                WaitAndChangeVerticalVelocityTimer--;
            }

            // Facing follows the sign of horizontal velocity and is kept while it is zero.
            if (HorizontalVelocity > 0) LookingRight = true;
            if (HorizontalVelocity < 0) LookingRight = false;

            if (RemoveOnNextUpdate)
            {
                Globals.LevelSpritesToRemove.Add(this);
                return;
            }

            int XNew = this.Rectangle.X;
            int YNew = this.Rectangle.Y;

            // Trigger zone for the red helicopter and falling blocks: the robot must overlap
            // horizontally and its top must be 0 to 519 pixels below this sprite's top.
            if ((this.Code == ESpriteCode.HelicopterRed && !this.IsDead) || (this.Code == ESpriteCode.FallingBlockFloor || this.Code == ESpriteCode.FallingBlockCeiling))
            {
                Rectangle RobotRect = Globals.Robot.Rectangle;
                // Aligning the copy's Y with this sprite makes the intersect test horizontal only.
                RobotRect.Y = this.Rectangle.Y;
                if (!Globals.Robot.IsDead && this.Rectangle.Intersects(RobotRect) && Globals.Robot.Rectangle.Y - this.Rectangle.Y < 440 + 80 && Globals.Robot.Rectangle.Y - this.Rectangle.Y >= 0)
                {
                    switch (this.Code)
                    {
                        case ESpriteCode.HelicopterRed:
                            // Lava starts only when armed (61), hovering and at cruising height.
                            if ((LavaCounter == 61) && (VerticalVelocity == 0) && (Rectangle.Y == StartingPoint.Y))
                            {
                                LavaCounter = 60;
                                Sounds.PlayInRectangle(Sounds.Lava, this.Rectangle);
                            }
                            break;
                        // A ceiling block drops as soon as the robot passes below: its level block
                        // is removed so it no longer collides, and the sprite starts falling.
                        case ESpriteCode.FallingBlockCeiling:
                            Globals.LevelBlocks[1, SourceBlock.BlockX, SourceBlock.BlockY] = null;
                            HorizontalVelocity = 0;
                            FallingBlockIsFalling = true;
                            break;
                    }
                }

                // A floor block starts its countdown when the robot stands exactly on its image
                // top, that is robot bottom equals Rectangle.Y minus ImageOffset.Y.
                if (Code == ESpriteCode.FallingBlockFloor && FallingBlockWaitBeforeFalling == 0 && Rectangle.Intersects(RobotRect))
                {
                    if (Globals.Robot.Rectangle.Bottom + ImageOffset.Y == Rectangle.Y)
                    {
                        FallingBlockWaitBeforeFalling = 1;
                    }
                }

                // Counting starts at 2 in the stepping frame, so the block drops 30 updates later,
                // when the count passes 31.
                if (FallingBlockWaitBeforeFalling > 0)
                {
                    FallingBlockWaitBeforeFalling++;
                    if (FallingBlockWaitBeforeFalling > 31)
                    {
                        Globals.LevelBlocks[1, SourceBlock.BlockX, SourceBlock.BlockY] = null;
                        this.HorizontalVelocity = 0;
                        FallingBlockIsFalling = true;
                    }
                }

                // The red helicopter cycles through cruise, lava drop, descent to a refuel block,
                // wait, climb back, and cruise again, steered by LavaCounter and its vertical
                // velocity.
                if (Code == ESpriteCode.HelicopterRed && !IsDead)
                {
                    int x = Rectangle.Center.X;

                    int y = Rectangle.Center.Y;
                    CGameBlock RefuelBlock = null;
                    // The refuel search runs only when the centre is within half a step of a
                    // column's middle; at speed 2 that is within 1 pixel, so one update per column
                    // passes.
                    if ((Globals.Block2PixelX(Globals.Pixel2BlockX(x)) + 20 >= x - Math.Abs(this.StartingHorizontalVelocity) / 2) && (Globals.Block2PixelX(Globals.Pixel2BlockX(x)) + 20 <= x + Math.Abs(this.StartingHorizontalVelocity) / 2))
                    {
                        int BlockX = Globals.Pixel2BlockX(x);
                        int BlockY = Globals.Pixel2BlockY(y);
                        CGameBlock TestBlock;
                        // Scans layer 0 downward from the helicopter while cells are empty or
                        // non-solid, ending at a refuel point, at a solid block, or 560 pixels
                        // below the centre.
                        do
                        {
                            TestBlock = Globals.LevelBlocksFilter(0, BlockX, BlockY);
                            if ((TestBlock != null) && TestBlock.IsRefuelPoint)
                            {
                                RefuelBlock = TestBlock;
                                break;
                            }
                            BlockY++;
                        }
                        while ((BlockY < Globals.Pixel2BlockY(y + 560)) && ((TestBlock == null) || (TestBlock.IsSolid == ESolid.No)));
                    }

                    // Each of the 60 dropping updates spawns 10 lava drops, 600 in total, while
                    // the helicopter keeps flying.
                    if ((LavaCounter > 0) && (LavaCounter <= 60))
                    {
                        LavaCounter--;

                        for (int i = 1; i <= 10; i++)
                        {
                            CGameSprite s = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.LavaDrop).Clone();
                            // Drops fall from around the front quarter of the body: three quarters
                            // across when facing right, one quarter when facing left, with random
                            // jitter of up to one drop width.
                            s.Rectangle.X = this.Rectangle.X + (LookingRight ? (Rectangle.Width / 4 * 3 - 2) : (Rectangle.Width / 4 + 2)) - s.Rectangle.Width / 2 + Globals.Random.Next(-s.Rectangle.Width, s.Rectangle.Width);
                            s.Rectangle.Y = Rectangle.Bottom - s.Rectangle.Height / 2 + Globals.Random.Next(0, s.Rectangle.Height / 2);
                            // Random sideways speed from -4.00 to 3.99 in steps of 0.01.
                            s.HorizontalVelocity = (float)Globals.Random.Next(-4 * 100, 4 * 100) / 100;
                            Globals.LevelSpritesToAdd.Add(s);
                        }
                    }
                    else if ((VerticalVelocity == 0) && (LavaCounter == 0))
                    {
                        // After dropping, the helicopter keeps cruising until it is over a refuel
                        // point, then descends at its cruising speed.
                        if (RefuelBlock != null)
                        {
                            this.HorizontalVelocity = 0;
                            this.VerticalVelocity = Math.Abs(StartingHorizontalVelocity);
                        }
                    }
                    else if (VerticalVelocity > 0)
                    {
                        // Stops 10 pixels into the refuel block, waits 60 updates, then climbs at
                        // cruising speed; lava is re-armed with 61.
                        if ((RefuelBlock != null) && (Rectangle.Bottom >= RefuelBlock.Rectangle.Y + 10))
                        {
                            this.HorizontalVelocity = 0;
                            this.VerticalVelocity = 0;
                            WaitAndChangeVerticalVelocityTimer = 60;
                            WaitAndChangeNewVerticalVelocity = -Math.Abs(StartingHorizontalVelocity);
                            LavaCounter = 61;
                        }
                    }
                    else if ((VerticalVelocity < 0) && (Rectangle.Y <= StartingPoint.Y))
                    {
                        // On regaining cruising height it is snapped there and resumes horizontal
                        // flight in its facing direction.
                        YNew = StartingPoint.Y;
                        VerticalVelocity = 0;
                        HorizontalVelocity = LookingRight ? Math.Abs(StartingHorizontalVelocity) : -Math.Abs(StartingHorizontalVelocity);
                    }
                }
            }
            // Circling sprites are placed on a circle of Radius around StartingPoint, with Angle
            // in degrees, rather than moved by velocity.
            if (Code == ESpriteCode.Saw || Code == ESpriteCode.CircularSpikesBall)
            {
                this.Angle += AngleVelocity;
                if (this.Angle >= 360) this.Angle -= 360;
                Rectangle.Location = new Point(this.StartingPoint.X + Convert.ToInt32(Math.Cos(Angle * Math.PI / 180) * this.Radius), this.StartingPoint.Y + Convert.ToInt32(Math.Sin(Angle * Math.PI / 180) * this.Radius));
            }

            // These sprites never fall, take gravity or collide; the falling-block codes continue
            // only once falling.
            switch (Code)
            {
                case ESpriteCode.Chip:
                case ESpriteCode.ChipX10:
                case ESpriteCode.CardRed:
                case ESpriteCode.CardGreen:
                case ESpriteCode.CardYellow:
                case ESpriteCode.Saw:
                case ESpriteCode.CircularSpikesBall:
                case ESpriteCode.Cannon:
                case ESpriteCode.LaserHorizontalRed:
                case ESpriteCode.LaserVerticalRed:
                case ESpriteCode.LaserHorizontalGreen:
                case ESpriteCode.LaserVerticalGreen:
                case ESpriteCode.LeverRed:
                case ESpriteCode.LeverGreen:
                case ESpriteCode.LeverYellow:
                case ESpriteCode.Trampoline:
                case ESpriteCode.FallingBlockFloor:
                case ESpriteCode.FallingBlockCeiling:
                case ESpriteCode.EndTrampoline:
                    if (FallingBlockIsFalling == false) return;
                    break;
            }

            // Gravity is added only while below terminal velocity; at or above it the speed is
            // clamped. Dead sprites always fall, while bonuses emerging, held sprites and flying
            // or shot codes do not.
            if (VerticalVelocity < Constants.TerminalVelocity)
            {
                if (this.IsDead || (!this.IsBonusComingOut && !this.IsGravityDisabled
                    && Code != ESpriteCode.Submarine
                    && Code != ESpriteCode.HelicopterRed
                    && Code != ESpriteCode.HelicopterYellow
                    && Code != ESpriteCode.MobilePlatform
                    && Code != ESpriteCode.SpikesBall
                    && Code != ESpriteCode.CannonBall
                    && Code != ESpriteCode.RobotLaser
                    && Code != ESpriteCode.EnemyLaser))
                {
                    VerticalVelocity += Constants.Gravity;
                    // Falling blocks fall faster, with 0.17 extra per update.
                    if (FallingBlockIsFalling)
                    {
                        VerticalVelocity += 0.17f;
                    }
                }
            }
            else
            {
                VerticalVelocity = Constants.TerminalVelocity;
            }

            // A lava drop is hidden while rising or slower than 1 pixel per update, so it shows
            // only once falling.
            if (this.Code == ESpriteCode.LavaDrop && VerticalVelocity < 1)
            {
                Visible = false;
            }
            else
            {
                Visible = true;
            }

            // Convert.ToInt32 rounds half to even, so a speed of 2.5 moves 2 pixels and 3.5 moves
            // 4.
            YNew += Convert.ToInt32(this.VerticalVelocity);
            XNew += Convert.ToInt32(this.HorizontalVelocity);
            // A spikes ball with no vertical speed bobs 5 pixels above and below its start height,
            // one cycle every 36 updates.
            if (Code == ESpriteCode.SpikesBall && StartingVerticalVelocity == 0)
            {
                Angle += 10;
                if (Angle >= 360)
                {
                    Angle -= 360;
                }
                YNew = StartingPoint.Y + Convert.ToInt32(Math.Cos(Angle * Math.PI / 180) * 5);
            }

            // The bump ends on reaching its block's height again: it is removed, the block shown,
            // and any waiting bonus queued with its sound.
            if (Code == ESpriteCode.QuestionBlockAnimation)
            {
                if (YNew >= SourceBlock.Rectangle.Y)
                {
                    Globals.LevelSpritesToRemove.Add(this);
                    SourceBlock.Visible = true;
                    if (this.SpriteToAddAfterAnimation != null)
                    {
                        Globals.LevelSpritesToAdd.Add(this.SpriteToAddAfterAnimation);
                        Sounds.PlayInRectangle(Sounds.BonusComingOut, this.Rectangle);
                    }
                    return;
                }
            }

            // Dead sprites, emerging bonuses, broken pieces and mobile platforms skip the block
            // collision passes.
            if (this.IsDead || this.IsBonusComingOut || this.Code == ESpriteCode.BrokenBlockPiece || Code == ESpriteCode.MobilePlatform)
            {
                if (Code == ESpriteCode.MobilePlatform)
                {
                    if (!Active) return;

                    bool OtherCollision = false;

                    // While the robot rides this platform and it moves up, a solid non-OnlyTop
                    // block just above the robot blocks the platform, and a SpikesTop block there
                    // also damages the robot.
                    if (Globals.Robot.LastUsedMobilePlatformSprite == this)
                    {
                        Rectangle RobotRect = Globals.Robot.Rectangle;
                        RobotRect.Y--;
                        for (int BlockX = Globals.Pixel2BlockX(RobotRect.X); BlockX <= Globals.Pixel2BlockX(RobotRect.X) + 1; BlockX++)
                        {
                            int BlockY = Globals.Pixel2BlockY(RobotRect.Y);
                            if (this.VerticalVelocity < 0)
                            {
                                if (Globals.LevelBlocksFilter(BlockX, BlockY) != null && Globals.LevelBlocks[1, BlockX, BlockY].IsSolid != ESolid.No && Globals.LevelBlocks[1, BlockX, BlockY].IsSolid != ESolid.OnlyTop && Globals.LevelBlocks[1, BlockX, BlockY].Rectangle.Intersects(RobotRect))
                                {
                                    OtherCollision = true;
                                    if (Globals.LevelBlocks[1, BlockX, BlockY].Code == EBlockCode.SpikesTop)
                                    {
                                        Globals.Robot.Damage();
                                    }
                                }
                            }
                        }
                    }

                    // Platforms follow cells marked as path; with no block at the platform's
                    // centre the update ends without moving it.
                    CGameBlock CurrentBlock = Globals.LevelBlocksFilter(Globals.Pixel2BlockX(Rectangle.Center.X), Globals.Pixel2BlockY(Rectangle.Center.Y));
                    if (CurrentBlock == null) return;
                    // The rounded velocity is used as a cell offset, so velocity (1, 0) looks at
                    // the cell to the right.
                    CGameBlock NextBlock = Globals.LevelBlocksFilter(CurrentBlock.BlockX + Convert.ToInt32(HorizontalVelocity), CurrentBlock.BlockY + Convert.ToInt32(VerticalVelocity));
                    Rectangle NextBlockRect = Globals.Block2Rectangle(CurrentBlock.BlockX + Convert.ToInt32(HorizontalVelocity), CurrentBlock.BlockY + Convert.ToInt32(VerticalVelocity));
                    // The platform's next position, shrunk to a block-sized square around its
                    // centre, is tested against that cell.
                    Rectangle SpriteNextRect = new Rectangle(XNew + (Rectangle.Width - Constants.BlockSize) / 2, YNew + (Rectangle.Height - Constants.BlockSize) / 2, Constants.BlockSize, Constants.BlockSize);

                    MobilePlatformRealXMovement = Convert.ToInt32(HorizontalVelocity);
                    MobilePlatformRealYMovement = Convert.ToInt32(VerticalVelocity);

                    // Blocked when hit from above, or when the next cell is touched and is not
                    // path; the platform then stays put this update.
                    if ((OtherCollision || (SpriteNextRect.Intersects(NextBlockRect) && ((NextBlock == null) || (NextBlock.IsMobilePlatformPath == false)))))
                    {
                        XNew = Rectangle.X;
                        YNew = Rectangle.Y;
                        MobilePlatformRealXMovement = 0;
                        MobilePlatformRealYMovement = 0;
                        // Blocked by the robot's ceiling: both axes reverse after the turn delay.
                        if (OtherCollision)
                        {
                            WaitAndChangeHorizontalVelocityTimer = Constants.WaitAndTurnFramesForMobylePlatform;
                            WaitAndChangeNewHorizontalVelocity = HorizontalVelocity * -1;
                            HorizontalVelocity = 0;
                            WaitAndChangeVerticalVelocityTimer = Constants.WaitAndTurnFramesForMobylePlatform;
                            WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                            VerticalVelocity = 0;
                        }
                        else if (this.HorizontalVelocity != 0)
                        {
                            // A horizontally moving platform turns down if the cell below is path,
                            // else up if the cell above is, else reverses after the turn delay.
                            if ((Globals.LevelBlocksFilter(CurrentBlock.BlockX, CurrentBlock.BlockY + 1) != null) && Globals.LevelBlocksFilter(CurrentBlock.BlockX, CurrentBlock.BlockY + 1).IsMobilePlatformPath)
                            {
                                this.HorizontalVelocity = 0;
                                this.WaitAndChangeVerticalVelocityTimer = 1;
                                this.WaitAndChangeNewVerticalVelocity = 1;
                            }
                            else if ((Globals.LevelBlocksFilter(CurrentBlock.BlockX, CurrentBlock.BlockY - 1) != null) && Globals.LevelBlocksFilter(CurrentBlock.BlockX, CurrentBlock.BlockY - 1).IsMobilePlatformPath)
                            {
                                this.HorizontalVelocity = 0;
                                this.WaitAndChangeVerticalVelocityTimer = 1;
                                this.WaitAndChangeNewVerticalVelocity = -1;
                            }
                            else
                            {
                                WaitAndChangeHorizontalVelocityTimer = Constants.WaitAndTurnFramesForMobylePlatform;
                                WaitAndChangeNewHorizontalVelocity = HorizontalVelocity * -1;
                                this.HorizontalVelocity = 0;
                            }
                        }
                        else if (this.VerticalVelocity != 0)
                        {
                            // A vertically moving platform turns right if possible, else left,
                            // else reverses after the turn delay.
                            if ((Globals.LevelBlocksFilter(CurrentBlock.BlockX + 1, CurrentBlock.BlockY) != null) && Globals.LevelBlocksFilter(CurrentBlock.BlockX + 1, CurrentBlock.BlockY).IsMobilePlatformPath)
                            {
                                this.VerticalVelocity = 0;
                                this.WaitAndChangeHorizontalVelocityTimer = 1;
                                this.WaitAndChangeNewHorizontalVelocity = 1;
                            }
                            else if ((Globals.LevelBlocksFilter(CurrentBlock.BlockX - 1, CurrentBlock.BlockY) != null) && Globals.LevelBlocksFilter(CurrentBlock.BlockX - 1, CurrentBlock.BlockY).IsMobilePlatformPath)
                            {
                                this.VerticalVelocity = 0;
                                this.WaitAndChangeHorizontalVelocityTimer = 1;
                                this.WaitAndChangeNewHorizontalVelocity = -1;
                            }
                            else
                            {
                                WaitAndChangeVerticalVelocityTimer = Constants.WaitAndTurnFramesForMobylePlatform;
                                WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                                this.VerticalVelocity = 0;
                            }
                        }
                    }
                }

                this.Rectangle.X = XNew;
                this.Rectangle.Y = YNew;

                if (this.IsBonusComingOut)
                {
                    if (this.Code == ESpriteCode.BonusChip)
                    {
                        // A chip thrown out is done emerging 10 pixels above the block and falls
                        // in front of the level (depth 0.1). Other bonuses stop at the block top and
                        // start moving.
                        if (this.Rectangle.Y <= this.SourceBlock.Rectangle.Y - Rectangle.Height - 10)
                        {
                            this.IsBonusComingOut = false;
                            this.Depth = Constants.DEPTHGAMETOPMOST;
                        }
                    }
                    else
                    {
                        if (this.Rectangle.Y <= this.SourceBlock.Rectangle.Y - Rectangle.Height)
                        {
                            this.IsBonusComingOut = false;
                            this.Depth = Constants.DEPTHBONUSITEMS;
                            this.HorizontalVelocity = this.StartingHorizontalVelocity;
                        }
                    }
                }

                return;
            }
            // The submarine's box is widened by its image margin on both sides for the horizontal
            // pass and the safe-area clamp, then narrowed again; XNew is shifted to match.
            if (Code == ESpriteCode.Submarine)
            {
                Rectangle.Inflate((int)ImageOffset.X, 0);
                XNew -= (int)ImageOffset.X;
            }



            Rectangle OldRect = Rectangle;
            // A bobbing spikes ball collides horizontally with a box covering its whole bob range,
            // 5 pixels above and below; the original box is restored after the pass.
            if ((Code == ESpriteCode.SpikesBall) && (StartingVerticalVelocity == 0))
            {
                this.Rectangle = new Rectangle(this.Rectangle.X, this.StartingPoint.Y - 5, this.Rectangle.Width, this.Rectangle.Height + 10);
            }

            bool ChangeVelocity = false;

            // Horizontal pass at the current height over the columns spanned at XNew; the vertical
            // pass then uses the corrected XNew.
            for (int BlockX = Globals.Pixel2BlockX(XNew); BlockX <= Globals.Pixel2BlockX(XNew + Rectangle.Width); BlockX++)
            {
                for (int BlockY = Globals.Pixel2BlockY(Rectangle.Y); BlockY <= Globals.Pixel2BlockY(Rectangle.Y + Rectangle.Height); BlockY++)
                {
                    // A column outside the level ends that column's row loop; rows outside the
                    // level are skipped.
                    if (BlockX < 0 || BlockX > Globals.LevelWidth - 1) break;
                    if (BlockY < 0 || BlockY > Globals.LevelHeight - 1) continue;
                    for (int layer = 0; layer <= 3; layer++)
                    {
                        if (IgnoreCollisionWithSpritesLayer)
                        {
                            if (layer != 1) continue;
                        }
                        else
                        {
                            if (layer != 1 && layer != 3) continue;
                        }
                        CGameBlock b = Globals.LevelBlocksFilter(layer, BlockX, BlockY);
                        if (b != null && b.Rectangle.Intersects(new Rectangle(XNew, Rectangle.Y, Rectangle.Width, Rectangle.Height)))
                        {
                            // Shots and lava drops are stopped by fully solid blocks (shots meet
                            // slopes below); other sprites are stopped by any solid block except
                            // OnlyTop ones.
                            if (((!IsShot) && (Code != ESpriteCode.LavaDrop) && ((b.IsSolid != ESolid.No && b.IsSolid != ESolid.OnlyTop))) || ((IsShot || Code == ESpriteCode.LavaDrop) && (b.IsSolid == ESolid.Yes)))
                            {
                                // Snaps against the block on the side of travel: moving left stops
                                // at the block's right edge, moving right stops with the right
                                // edge on the block's left edge.
                                if (HorizontalVelocity < 0)
                                {
                                    XNew = Globals.Block2Rectangle(BlockX + 1, BlockY).X;
                                }
                                if (HorizontalVelocity > 0)
                                {
                                    XNew = Globals.Block2Rectangle(BlockX, BlockY).X - Rectangle.Width;
                                }
                                ChangeVelocity = true;
                            }
                            else
                            {
                                if (this.IsShot)
                                {
                                    if ((b.IsSolid == ESolid.SlopeLeft1) || (b.IsSolid == ESolid.SlopeLeft2) || (b.IsSolid == ESolid.SlopeTopRight1) || (b.IsSolid == ESolid.SlopeTopRight2))
                                    {
                                        int RightBottomCorrectionX;
                                        if ((b.IsSolid == ESolid.SlopeLeft1) || (b.IsSolid == ESolid.SlopeLeft2))
                                        {
                                            RightBottomCorrectionX = b.Rectangle.Bottom - Rectangle.Center.Y - ((b.IsSolid == ESolid.SlopeLeft1) ? 20 : 0);
                                        }
                                        else
                                        {
                                            RightBottomCorrectionX = Rectangle.Center.Y - b.Rectangle.Y - ((b.IsSolid == ESolid.SlopeTopRight2) ? 20 : 0);
                                        }

                                        // For example a SlopeLeft2 block with bottom 400 and a
                                        // shot centred at height 390 gives a correction of 10, so
                                        // the slope is 20 pixels in; a shot whose right edge is
                                        // short of that passes.
                                        int NewXLeft = b.Rectangle.X + RightBottomCorrectionX * 2;
                                        if (XNew + Rectangle.Width < NewXLeft)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            XNew = NewXLeft - Rectangle.Width;
                                            ChangeVelocity = true;
                                        }
                                    }
                                }
                                if (this.IsShot)
                                {
                                    if ((b.IsSolid == ESolid.SlopeRight1) || (b.IsSolid == ESolid.SlopeRight2) || (b.IsSolid == ESolid.SlopeTopLeft1) || (b.IsSolid == ESolid.SlopeTopLeft2))
                                    {
                                        int LeftBottomCorrectionX;
                                        if ((b.IsSolid == ESolid.SlopeRight1) || (b.IsSolid == ESolid.SlopeRight2))
                                        {
                                            LeftBottomCorrectionX = b.Rectangle.Bottom - Rectangle.Center.Y - ((b.IsSolid == ESolid.SlopeRight1) ? 20 : 0);
                                        }
                                        else
                                        {
                                            LeftBottomCorrectionX = Rectangle.Center.Y - b.Rectangle.Y - ((b.IsSolid == ESolid.SlopeTopLeft2) ? 20 : 0);
                                        }

                                        // Mirror case: the slope stands at the block's right edge
                                        // minus twice the correction, and a shot reaching it is
                                        // stopped there.
                                        int NewXRight = b.Rectangle.Right - LeftBottomCorrectionX * 2;
                                        if (XNew <= NewXRight)
                                        {
                                            XNew = NewXRight;
                                            ChangeVelocity = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Most sprites are kept LeftAndRightSafeArea pixels inside both level edges and turn
            // there; rolling balls, lava, shots, bonuses and flagged sprites are exempt.
            if (Code != ESpriteCode.RollingSpikesBall && Code != ESpriteCode.LavaDrop && Code != ESpriteCode.CannonBall && Code != ESpriteCode.RobotLaser && Code != ESpriteCode.EnemyLaser && !IsBonus && !IgnoreLeftAndRightSafeArea)
            {
                if (XNew < Constants.LeftAndRightSafeArea)
                {
                    XNew = Constants.LeftAndRightSafeArea;
                    ChangeVelocity = true;
                }
                // The right limit is the right edge of the last column minus the safe area.
                if (XNew + Rectangle.Width > Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Constants.LeftAndRightSafeArea)
                {
                    XNew = Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Rectangle.Width - Constants.LeftAndRightSafeArea;
                    ChangeVelocity = true;
                }
            }

            if (Code == ESpriteCode.Submarine)
            {
                Rectangle.Inflate(-(int)ImageOffset.X, 0);
                XNew += (int)ImageOffset.X;
            }

            if (Code == ESpriteCode.SpikesBall)
            {
                Rectangle = OldRect;
            }

            // Vertical pass at XNew and YNew; shots skip it entirely.
            bool ChangeYPositionOnFloor = false;
            bool ChangeVelocityAndYPositionOnCeiling = false;
            int CollisionBlockXPlatform = 0;
            int CollisionBlockYPlatform = 0;

            for (int BlockX = Globals.Pixel2BlockX(XNew); BlockX <= Globals.Pixel2BlockX(XNew + Rectangle.Width); BlockX++)
            {
                for (int BlockY = Globals.Pixel2BlockY(YNew); BlockY <= Globals.Pixel2BlockY(YNew + Rectangle.Height); BlockY++)
                {
                    if (IsShot) break;
                    if (BlockX < 0 || BlockX > Globals.LevelWidth - 1) break;
                    if (BlockY < 0 || BlockY > Globals.LevelHeight - 1) continue;
                    for (int layer = 0; layer <= 3; layer++)
                    {
                        if (IgnoreCollisionWithSpritesLayer)
                        {
                            if (layer != 1) continue;
                        }
                        else
                        {
                            if (layer != 1 && layer != 3) continue;
                        }
                        CGameBlock b = Globals.LevelBlocksFilter(layer, BlockX, BlockY);
                        if (b != null && b.Rectangle.Intersects(new Rectangle(XNew, YNew, Rectangle.Width, Rectangle.Height)))
                        {
                            // For everything but lava drops any solid kind collides; lava drops
                            // handle OnlyTop blocks separately below.
                            if ((Code != ESpriteCode.LavaDrop && b.IsSolid != ESolid.No) || (Code == ESpriteCode.LavaDrop && b.IsSolid != ESolid.No && b.IsSolid != ESolid.OnlyTop))
                            {
                                // A floor hit needs the sprite to be moving down or resting and to
                                // have been fully above the block before this move; anything else
                                // counts as a ceiling unless the block is OnlyTop.
                                if (VerticalVelocity >= 0 && Rectangle.Bottom <= b.Rectangle.Y)
                                {
                                    ChangeYPositionOnFloor = true;
                                    CollisionBlockXPlatform = BlockX;
                                    CollisionBlockYPlatform = BlockY;
                                    // Tanks turn back at a ledge. They look at the block beside
                                    // the floor block in their direction; if it is empty or not
                                    // solid and overlaps a rectangle widened by one step of
                                    // velocity, the tank reverses. Walls stop it in the horizontal
                                    // pass.
                                    if ((Code == ESpriteCode.Tank) || (Code == ESpriteCode.SpikesTank) || (Code == ESpriteCode.ShooterTank))
                                    {
                                        if (BlockX + 1 <= Globals.LevelWidth - 1 && HorizontalVelocity > 0)
                                        {
                                            if ((Globals.LevelBlocks[layer, BlockX + 1, BlockY] == null) || Globals.LevelBlocks[layer, BlockX + 1, BlockY].IsSolid == ESolid.No)
                                            {
                                                Rectangle r = Globals.Block2Rectangle(BlockX + 1, BlockY);
                                                if (r.Intersects(new Rectangle(XNew - Convert.ToInt32(Math.Abs(HorizontalVelocity)), YNew, Rectangle.Width + Convert.ToInt32(Math.Abs(HorizontalVelocity) * 2), Rectangle.Height)))
                                                {
                                                    ChangeVelocity = true;
                                                    continue;
                                                }
                                            }
                                        }
                                        if ((BlockX - 1 >= 0) && HorizontalVelocity < 0 && (Globals.LevelBlocks[layer, BlockX - 1, BlockY] == null || Globals.LevelBlocks[layer, BlockX - 1, BlockY].IsSolid == ESolid.No))
                                        {
                                            Rectangle r = Globals.Block2Rectangle(BlockX - 1, BlockY);
                                            if (r.Intersects(new Rectangle(XNew - Convert.ToInt32(Math.Abs(HorizontalVelocity)), YNew, Rectangle.Width + Convert.ToInt32(Math.Abs(HorizontalVelocity) * 2), Rectangle.Height)))
                                            {
                                                ChangeVelocity = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Hitting a ceiling places the sprite's top at the bottom of
                                    // that block.
                                    if (b.IsSolid != ESolid.OnlyTop)
                                    {
                                        ChangeVelocityAndYPositionOnCeiling = true;
                                        YNew = Globals.Block2Rectangle(BlockX, BlockY + 1).Y;
                                    }
                                }
                            }
                            else
                            {
                                // Lava drops also land on OnlyTop platforms.
                                if (Code == ESpriteCode.LavaDrop && b.IsSolid == ESolid.OnlyTop)
                                {
                                    if (VerticalVelocity >= 0 && Rectangle.Bottom <= b.Rectangle.Y)
                                    {
                                        ChangeYPositionOnFloor = true;
                                        CollisionBlockXPlatform = BlockX;
                                        CollisionBlockYPlatform = BlockY;
                                    }
                                }
                                else
                                {
                                    if (Code == ESpriteCode.LavaDrop)
                                    {
                                        // A lava drop over a slope finds the surface height at its
                                        // centre, lands there and is removed on the next update.
                                        if ((b.IsSolid == ESolid.SlopeLeft1) || (b.IsSolid == ESolid.SlopeLeft2) || (b.IsSolid == ESolid.SlopeRight1) || (b.IsSolid == ESolid.SlopeRight2))
                                        {
                                            if (Rectangle.Center.X >= b.Rectangle.X && Rectangle.Center.X <= b.Rectangle.Right)
                                            {
                                                int DistanceAlongSlope;
                                                if ((b.IsSolid == ESolid.SlopeLeft1) || (b.IsSolid == ESolid.SlopeLeft2))
                                                {
                                                    DistanceAlongSlope = Rectangle.Center.X - b.Rectangle.X;
                                                    // For example block bottom 400 and centre 30 pixels
                                                    // in from the left give a SlopeLeft2 surface at 385,
                                                    // or 365 for SlopeLeft1.
                                                    YNew = b.Rectangle.Bottom - DistanceAlongSlope / 2 - ((b.IsSolid == ESolid.SlopeLeft1) ? 20 : 0);
                                                }
                                                else
                                                {
                                                    DistanceAlongSlope = b.Rectangle.Right - Rectangle.Center.X;
                                                    YNew = b.Rectangle.Bottom - DistanceAlongSlope / 2 - ((b.IsSolid == ESolid.SlopeRight1) ? 20 : 0);
                                                }
                                                if (Rectangle.Bottom >= YNew - Rectangle.Height)
                                                {
                                                    YNew = YNew - Rectangle.Height;
                                                    RemoveOnNextUpdate = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // These fliers bounce off the top and bottom of the level: clamped, then reversed
            // after the turn delay, or on the next update for the spikes ball.
            if (Code == ESpriteCode.SpikesBall || Code == ESpriteCode.Submarine || Code == ESpriteCode.HelicopterYellow)
            {
                if (VerticalVelocity < 0 && YNew < 0)
                {
                    YNew = 0;
                    WaitAndChangeVerticalVelocityTimer = Code == ESpriteCode.SpikesBall ? 0 : Constants.WaitAndTurnFrames;
                    WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                    VerticalVelocity = 0;
                }
                if (VerticalVelocity > 0 && YNew + Rectangle.Height > Globals.Block2PixelY(Globals.LevelHeight - 1) + Constants.BlockSize)
                {
                    YNew = Globals.Block2PixelY(Globals.LevelHeight - 1) + Constants.BlockSize - Rectangle.Height;
                    WaitAndChangeVerticalVelocityTimer = Code == ESpriteCode.SpikesBall ? 0 : Constants.WaitAndTurnFrames;
                    WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                    VerticalVelocity = 0;
                }
            }

            // The sprite is placed on top of the last floor block found.
            if (ChangeYPositionOnFloor)
            {
                YNew = Globals.Block2Rectangle(CollisionBlockXPlatform, CollisionBlockYPlatform).Y - Rectangle.Height;
                switch (this.Code)
                {
                    case ESpriteCode.LavaDrop:
                        RemoveOnNextUpdate = true;
                        break;
                    case ESpriteCode.HelicopterYellow:
                    case ESpriteCode.SpikesBall:
                    case ESpriteCode.Submarine:
                        WaitAndChangeVerticalVelocityTimer = Code == ESpriteCode.SpikesBall ? 0 : Constants.WaitAndTurnFrames;
                        WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                        break;
                    case ESpriteCode.FallingBlockFloor:
                    case ESpriteCode.FallingBlockCeiling:
                        Globals.LevelSpritesToRemove.Add(this);
                        // A falling block shatters from its image corner, with pieces thrown up at
                        // a third of its impact speed, for example -3 for 9.
                        CGameSprite.StartBrokenBlock(XNew - (int)this.ImageOffset.X, YNew - (int)this.ImageOffset.Y, this.Texture2D, -(VerticalVelocity / 3), true);
                        break;
                }

                VerticalVelocity = 0;
            }
            if (ChangeVelocityAndYPositionOnCeiling)
            {
                switch (Code)
                {
                    case ESpriteCode.HelicopterYellow:
                    case ESpriteCode.SpikesBall:
                    case ESpriteCode.Submarine:
                        WaitAndChangeVerticalVelocityTimer = Code == ESpriteCode.SpikesBall ? 0 : Constants.WaitAndTurnFrames;
                        WaitAndChangeNewVerticalVelocity = VerticalVelocity * -1;
                        break;
                }
                VerticalVelocity = 0;
            }
            // Horizontal blocking reacts per code: instant reversal, destruction, random bounce,
            // removal, or a pause and then reversal.
            if (ChangeVelocity)
            {
                switch (this.Code)
                {
                    case ESpriteCode.RollingSpikesBall:
                        this.HorizontalVelocity = this.HorizontalVelocity * -1;
                        break;
                    case ESpriteCode.CannonBall:
                        this.HorizontalVelocity = 0;
                        // Kill(true) gives the small jump; the cannon ball is not in
                        // CanBeDestroyed, so no points or kill sound.
                        this.Kill(true);
                        break;
                    case ESpriteCode.LavaDrop:
                        // The drop bounces the other way at a random 0 to 2.99 pixels per update;
                        // a drop with zero speed goes left.
                        this.HorizontalVelocity = this.HorizontalVelocity < 0 ? Globals.Random.Next(0, 300) / 100f : -(Globals.Random.Next(0, 300) / 100f);
                        break;
                    case ESpriteCode.RobotLaser:
                    case ESpriteCode.EnemyLaser:
                        this.HorizontalVelocity = 0;
                        this.RemoveOnNextUpdate = true;
                        break;
                    default:
                        if (this.IsBonus)
                        {
                            this.HorizontalVelocity = this.HorizontalVelocity * -1;
                        }
                        else
                        {
                            if (this.Code == ESpriteCode.SpikesBall)
                            {
                                WaitAndChangeHorizontalVelocityTimer = 1;
                                WaitAndChangeNewHorizontalVelocity = HorizontalVelocity * -1;
                                this.HorizontalVelocity = 0;
                            }
                            else
                            {
                                // The arm's carried enemy simply stops, which is the signal the
                                // arm waits for in step 6.
                                if (this == RACarrySprite)
                                {
                                    this.HorizontalVelocity = 0;
                                }
                                else
                                {
                                    WaitAndChangeHorizontalVelocityTimer = Constants.WaitAndTurnFrames;
                                    WaitAndChangeNewHorizontalVelocity = HorizontalVelocity * -1;
                                    this.HorizontalVelocity = 0;
                                }
                            }
                        }
                        break;
                }
            }

            // Position is written only here, after both passes.
            this.Rectangle.X = XNew;
            this.Rectangle.Y = YNew;

            // A live shooter tank fires every Interval frames outside the end sequence; the
            // laser's image top is 2 pixels below the tank's and it starts 2 pixels toward the
            // facing side.
            if (Code == ESpriteCode.ShooterTank && !IsDead && !Globals.EndSequenceMode)
            {
                Timer++;
                if (Timer >= Interval)
                {
                    CGameSprite sp = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.EnemyLaser).Clone();
                    sp.SourceSprite = this;
                    sp.Rectangle.Y = this.Rectangle.Y + 2 + (int)sp.ImageOffset.Y - (int)this.ImageOffset.Y;
                    if (this.LookingRight)
                    {
                        sp.Rectangle.X = this.Rectangle.X + 2;
                        sp.HorizontalVelocity = Constants.LaserVelocity;
                    }
                    else
                    {
                        sp.Rectangle.X = this.Rectangle.X - 2;
                        sp.HorizontalVelocity = -Constants.LaserVelocity;
                    }
                    sp.LookingRight = LookingRight;
                    Globals.LevelSpritesToAdd.Add(sp);
                    Timer = 0;
                    Sounds.PlayInRectangle(Sounds.EnemyLaser, Rectangle);
                }
            }
        }
    }
}
