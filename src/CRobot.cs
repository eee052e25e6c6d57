/*
 * Simulates and draws one robot character, either the player or the hostile copy chosen by the
 * constructor flag, in a block-based side-scrolling level held in Globals. Each frame, Update
 * takes an SInputState, reads the surrounding blocks and applies jumping, gravity, acceleration
 * and collisions against solid, one-way, sloped and conveyor blocks and mobile platforms. It then
 * commits Position and, for the player only, handles pickups, enemies, levers and info monitors.
 * Draw picks a texture from the flags Update left behind, ticks down the invulnerability timer and
 * layers the laser and light-bulb overlays. Damage and Kill change batteries, knockback and death
 * state, which Update then honours on later frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace ZenleMex
{
    /// <summary>
    /// State shared between Update and Draw lives in fields: Update sets the movement flags,
    /// PreviousRectangle and the ceiling blocks, and Draw reads them to pick textures. Draw also
    /// owns the countdown of InvulnerableFrames, so invulnerability only expires while frames are
    /// being drawn and the game is not paused.
    /// </summary>
    public class CRobot : ICanDrawItself
    {
        /// <summary>
        /// Collision box size in pixels; Rectangle, every collision probe and the landing snaps
        /// (block top minus Height) use these values rather than the texture size.
        /// </summary>
        public const int Width = 36;
        public const int Height = 76;

        /// <summary>
        /// Subtracted from the draw position of the body and every overlay, so the image is drawn 2
        /// pixels left of and above the collision box; the laser spawn height and the door probe
        /// points also use its Y value. Because it is a public static, changing it moves the
        /// drawing of every robot at once.
        /// </summary>
        public static Vector2 ImageOffset = new Vector2(2, 2);

        /// <summary>
        /// Top-left of the collision box in level pixels, kept as floats so fractional motion
        /// survives on ice and in water; Update writes it only near the end of the step, apart from
        /// the direct snaps on a tank stomp or an end-trampoline landing.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// The image chosen by the last Draw; Update reads it to refuse firing while the front or
        /// back view is showing.
        /// </summary>
        public Texture2D Texture;
        public Texture2D WalkTexture;
        public Texture2D JumpTexture;
        private Texture2D RightSlopeTexture;
        private Texture2D LeftSlopeTexture;
        public Texture2D FrontTexture;
        public Texture2D BackTexture;
        public Texture2D LadderTexture;
        public Texture2D LaserTexture;
        public Texture2D LaserArmedTexture;
        public Texture2D FrontLaserTexture;
        public Texture2D BackLaserTexture;
        private Texture2D LightBulbTexture;
        private Texture2D LightBulbBackTexture;
        /// <summary>
        /// Never written in this class; when true, Draw shows the front image whatever the movement
        /// flags say.
        /// </summary>
        public bool ForceFrontTexture;

        /// <summary>
        /// Velocities in pixels per frame; positive vertical is downward, so jumps set negative
        /// values and gravity adds to them.
        /// </summary>
        public float VerticalVelocity;
        public float HorizontalVelocity;
        /// <summary>
        /// Absolute horizontal speed captured on the first jump frame; while jumping or airborne it
        /// becomes the cap on horizontal speed (raised to at least 3), so the robot cannot gain
        /// speed in the air beyond its take-off speed.
        /// </summary>
        private float HorizontalVelocityBeforeJumping;

        /// <summary>
        /// Absolute speed at the moment the robot started falling off a ledge without jumping, used
        /// as the horizontal cap in that case; this and the jump cap are both zeroed on wall hits,
        /// ladder grabs and level-edge clamps.
        /// </summary>
        private float HorizontalVelocityBeforeFalling;
        /// <summary>
        /// Frames left during which a ladder cannot be grabbed; Damage sets it and Update
        /// decrements it once per frame down to 0.
        /// </summary>
        private int DisallowLadderCounter;
        /// <summary>
        /// True while the robot may start or continue a jump: set on landing, and cleared in water,
        /// when Jump is released while rising, after MaxFramesJumping frames, on ceiling hits, on
        /// ladder grabs and on bounces.
        /// </summary>
        public bool AllowJump;
        /// <summary>
        /// Set when the robot starts falling while AllowJump is still true (it walked off an edge);
        /// cleared whenever vertical velocity ends a frame at zero or the robot enters water.
        /// </summary>
        public bool FallingWithoutJumping;
        /// <summary>
        /// Counts the frames Jump has been held in the current jump; reset to 0 whenever AllowJump
        /// is false.
        /// </summary>
        private int FramesJumping;
        private bool WasRunningBeforeJumping;
        /// <summary>
        /// For the player this follows the sign of the actual velocity while input is held; the bad
        /// robot instead turns to face the player each frame.
        /// </summary>
        public bool LookingRight = true;
        /// <summary>
        /// Remaining invulnerable frames, counted down in Draw rather than Update.
        /// </summary>
        public int InvulnerableFrames;
        /// <summary>
        /// Collision box from before this frame's movement, captured in Update before any position
        /// change; one-way floors, stomps, trampolines, platforms, slopes and the ladder animation
        /// compare against it to know where the robot came from.
        /// </summary>
        private Rectangle PreviousRectangle;

        /// <summary>
        /// Recomputed by each Update's block scan: IsOnWater when water overlaps the top 38 pixels
        /// of the box (Height - 38), IsHeadOnWater when it overlaps the top 36 by 36 square.
        /// </summary>
        public bool IsOnWater;
        public bool IsHeadOnWater;
        /// <summary>
        /// Floor history shifted once per Update: WasOnAnyFloor holds last frame, WasOnAnyFloor2
        /// the frame before that, and a local copy in Update keeps one more, so the landing sound
        /// needs three airborne frames in a row.
        /// </summary>
        public bool IsOnAnyFloor = true;
        public bool WasOnAnyFloor = true;
        public bool WasOnAnyFloor2 = true;
        /// <summary>
        /// IsOnLadder means a ladder block overlaps the feet this frame; IsUsingLadder means the
        /// robot has grabbed it with Up or Down and is climbing with gravity off; WasUsingLadder
        /// keeps last frame's value for the climb animation.
        /// </summary>
        public bool IsOnLadder;
        public bool IsUsingLadder;
        public bool WasUsingLadder;
        /// <summary>
        /// Backing field of Batteries; this initializer bypasses the clamping in the setter.
        /// </summary>
        public int PBatteries = Constants.SessionStartingBatteries;
        /// <summary>
        /// The door block the robot stands at and may use this frame, or null; red, green and
        /// yellow doors are only set when the matching card is in Globals.Inventory.
        /// </summary>
        public CGameBlock IsOnDoorBlock;
        public bool IsOnIce;
        /// <summary>
        /// Set by the landing step when the robot is resting on a floor slope; they limit speed in
        /// Update and select the slope images in Draw.
        /// </summary>
        public bool IsUsingLeftSlope;
        public bool IsUsingRightSlope;
        /// <summary>
        /// Set when Use activates a lever or info monitor and cleared at the end of Update once the
        /// robot has any velocity; Draw shows the back image while either is set.
        /// </summary>
        public bool IsUsingLever;
        public bool IsUsingInfoScreen;
        /// <summary>
        /// Clamps on every assignment: values below 0 become 0, and for the player values above
        /// Constants.MaxBatteries are cut to the maximum, while the bad robot has no upper limit.
        /// For example, with a maximum of 3, adding one at 3 stays 3, and subtracting one at 0
        /// stays 0.
        /// </summary>
        public int Batteries
        {
            get
            {
                return PBatteries;
            }
            set
            {
                PBatteries = value;
                if (PBatteries < 0)
                {
                    PBatteries = 0;
                }
                if (!IsBadRobot && PBatteries > Constants.MaxBatteries)
                {
                    PBatteries = Constants.MaxBatteries;
                }
            }
        }

        /// <summary>
        /// Fixed by the constructor; it selects the Bad-prefixed textures and depth, lifts the
        /// battery cap, makes the robot face the player, skips all pickups and sprite contact, and
        /// ignores GodMode in Damage.
        /// </summary>
        public bool IsBadRobot;
        /// <summary>
        /// Set by the BonusLaser pickup; it enables firing and switches the side overlay to the
        /// armed image.
        /// </summary>
        public bool HasLaser;
        /// <summary>
        /// Cooldown in Update frames; each shot sets it to FramesBetweenFires, and it must count
        /// down to 0 before the next shot.
        /// </summary>
        public int CanFireCounter;
        /// <summary>
        /// True when this frame's vertical probe found block floor; the next Update also reads it,
        /// so Down only grabs a ladder while the robot was airborne.
        /// </summary>
        public bool TouchingFloor;

        /// <summary>
        /// Destination of the last door the robot stood at, copied to Globals.GoToDoor when Use is
        /// pressed; an empty string makes the door unusable.
        /// </summary>
        public string DoorDestination;
        /// <summary>
        /// Runs from 0 to 30: Update raises it by one per frame while Globals.GoToDoor is the
        /// end-door text, and Draw turns it into alpha, so the robot fades out over 30 frames.
        /// </summary>
        public int UsingEndDoorTransparencyLevel;

        /// <summary>
        /// Latches so a held button acts only once: JumpButtonPressed blocks a new jump until Jump
        /// is released, DoorButtonPressed until Use is released or the robot leaves the door, and
        /// LeverButtonPressed until Use is released or Damage runs.
        /// </summary>
        private bool JumpButtonPressed;
        private bool DoorButtonPressed;
        private bool LeverButtonPressed;
        /// <summary>
        /// Pixel Y of the top block of the ladder run found by the last scan; climbing up never
        /// moves the robot's top above it.
        /// </summary>
        private int LadderTop = 0;
        /// <summary>
        /// The platform the robot stood on last frame, or null; it lets a platform with no vertical
        /// movement keep carrying the robot, and it lets resting platforms be considered even when
        /// a block is under the feet.
        /// </summary>
        public CGameSprite LastUsedMobilePlatformSprite;

        /// <summary>
        /// Once Kill sets this, Update only applies gravity and Draw shows the front image.
        /// </summary>
        public bool IsDead;

        /// <summary>
        /// No, YesDamaged after a hit, or YesBonus after the pickup; Damage does nothing unless
        /// this is No, and YesBonus also destroys touched destroyable sprites.
        /// </summary>
        public EInvulnerable Invulnerable = EInvulnerable.No;

        /// <summary>
        /// Walk counter in tenths of a frame: the shown frame is WalkAnimation / 10, and the
        /// counter wraps at FramesByAnimation * 10.
        /// </summary>
        private int WalkAnimation;
        /// <summary>
        /// Ladder frame index used directly, wrapped to the number of frames in the ladder sheet.
        /// </summary>
        private int LadderAnimation;

        /// <summary>
        /// Up to two blocks hit by the head in this frame's vertical probe; rebuilt each Update,
        /// and also read by Draw to show the jump image while a ceiling is touched.
        /// </summary>
        private CGameBlock TouchedCeilingBlock1;
        private CGameBlock TouchedCeilingBlock2;

        /// <summary>
        /// Layer depth passed to SpriteBatch; overlays and fired lasers are offset from it, and
        /// Kill moves it to DEPTHGAMETOPMOST.
        /// </summary>
        private float Depth;

        /// <summary>
        /// Input from the previous Update, kept only so Fire shoots on the press and not on every
        /// held frame.
        /// </summary>
        private SInputState PreviousPressedState;

        /// <summary>
        /// Clears Globals.GoToDoor so Update does not begin inside the end-door fade. Only the
        /// walk, jump, front and armed-laser images have Bad variants; the back, laser, slope,
        /// ladder and light-bulb images are shared by both robots.
        /// </summary>
        public CRobot(ContentManager Content, bool IsBadRobot)
        {
            Globals.GoToDoor = null;
            this.IsBadRobot = IsBadRobot;
            string BadPrefix = IsBadRobot ? "Bad" : "";
            Depth = IsBadRobot ? Constants.DEPTHBADROBOT : Constants.DEPTHROBOT;

            WalkTexture = Content.Load<Texture2D>(BadPrefix + "RobotWalk");
            JumpTexture = Content.Load<Texture2D>(BadPrefix + "RobotJump");
            FrontTexture = Content.Load<Texture2D>(BadPrefix + "RobotFront");
            LaserArmedTexture = Content.Load<Texture2D>(BadPrefix + "RobotLaserArmed");            
            BackTexture = Content.Load<Texture2D>("RobotBack");
            LaserTexture = Content.Load<Texture2D>("RobotLaser");
            FrontLaserTexture = Content.Load<Texture2D>("RobotFrontLaser");
            BackLaserTexture = Content.Load<Texture2D>("RobotBackLaser");

            RightSlopeTexture = Content.Load<Texture2D>("RobotSlopeRight");
            LeftSlopeTexture = Content.Load<Texture2D>("RobotSlopeLeft");

            LadderTexture = Content.Load<Texture2D>("RobotLadder");

            LightBulbTexture = Content.Load<Texture2D>("RobotLightBulb");
            LightBulbBackTexture = Content.Load<Texture2D>("RobotLightBulbBack");

            // Draw reassigns Texture every frame, so this is only the value before the first draw.
            Texture = WalkTexture;
        }

        /// <summary>
        /// Runs one simulation frame. Movement is worked out on the trial coordinates TestX and
        /// TestY and copied to Position near the end, so every check before that still sees the old
        /// Position and Rectangle. It returns early during the end-door fade, while dead, inside
        /// lava and on the frame a door is used; the bad robot also returns right after setting its
        /// facing, so it never collects items or touches sprites.
        /// </summary>
        public void Update(SInputState PressedState)
        {

            // No physics runs while Globals.GoToDoor names the end door; the fade level stops at
            // 30, which Draw turns into an alpha of 0.
            if (Globals.GoToDoor != null && Globals.GoToDoor == Constants.EndDoorText)
            {
                // Fade the robot out while it goes through the end door.
                if (UsingEndDoorTransparencyLevel < 30)
                {
                    UsingEndDoorTransparencyLevel++;
                }
                return;
            }
            // A dead robot ignores blocks and input and only falls, starting from Kill's upward
            // speed of -15 and accelerating by Gravity up to TerminalVelocity, passing through
            // everything.
            if (IsDead)
            {
                VerticalVelocity += Constants.Gravity;
                if (VerticalVelocity > Constants.TerminalVelocity)
                {
                    VerticalVelocity = Constants.TerminalVelocity;
                }
                Position.Y += VerticalVelocity;
                return;
            }


            // Gravity for this frame; it is replaced by the underwater value below, and set to 0
            // while climbing.
            float gravity = Constants.Gravity;

            // These flags are rebuilt by the scan below; isOnOtherFloor marks a floor block that
            // is neither liquid nor ice, so ice mixed with normal floor counts as normal floor.
            bool isOnOtherFloor = false;
            bool wasOnWater = IsOnWater;

            IsOnWater = false;

            IsHeadOnWater = false;

            IsOnLadder = false;
            IsOnDoorBlock = null;
            IsOnIce = false;
            // Scans 2 columns by 3 rows of blocks starting at the block that holds the box's
            // top-left corner; a column outside the level ends that column's rows, and a row
            // outside the level is skipped.
            for (int blockx = Globals.Pixel2BlockX(Convert.ToInt32(Position.X)); blockx <= Globals.Pixel2BlockX(Convert.ToInt32(Position.X)) + 1; blockx++)
            {
                for (int blocky = Globals.Pixel2BlockY(Convert.ToInt32(Position.Y)); blocky <= Globals.Pixel2BlockY(Convert.ToInt32(Position.Y)) + 2; blocky++)
                {
                    if (blockx < 0 || blockx > Globals.LevelWidth - 1)
                    {
                        break;
                    }
                    if (blocky < 0 || blocky > Globals.LevelHeight - 1)
                    {
                        continue;
                    }
                    // Liquids are read through LevelBlocksFilter with 0 as its first argument;
                    // water touching the top 38 pixels puts the robot in water and cancels its
                    // jump state.
                    CGameBlock block = Globals.LevelBlocksFilter(0, blockx, blocky);
                    if (block != null)
                    {
                        switch (block.Code)
                        {
                            case EBlockCode.Water:
                            case EBlockCode.WaterAnimation:
                                if (block.Rectangle.Intersects(new Rectangle(Convert.ToInt32(Position.X), Convert.ToInt32(Position.Y), Width, Height - 38)))
                                {
                                    IsOnWater = true;
                                    AllowJump = false;
                                    FallingWithoutJumping = false;
                                }
                                if (block.Rectangle.Intersects(new Rectangle(Convert.ToInt32(Position.X), Convert.ToInt32(Position.Y), Width, Width)))
                                {
                                    IsHeadOnWater = true;
                                }
                                break;
                            // Lava kills on the same top-38-pixel test, and Update stops at once
                            // because Kill has already switched the robot to its dead fall.
                            case EBlockCode.Lava:
                            case EBlockCode.LavaAnimation:
                                if (block.Rectangle.Intersects(new Rectangle(Convert.ToInt32(Position.X), Convert.ToInt32(Position.Y), Width, Height - 38)))
                                {
                                    Kill();
                                    return;
                                }
                                break;
                        }
                    }

                    // Doors, ladders and floors are read from layer 1 of LevelBlocks.
                    CGameBlock BlockBehind = Globals.LevelBlocks[1, blockx, blocky];
                    if (BlockBehind != null)
                    {
                        if (BlockBehind.Rectangle.Intersects(Rectangle))
                        {
                            // Check for a robot standing on a door
                            if (BlockBehind.IsDoor && VerticalVelocity == 0 && AllowJump)
                            {
                                // The door block's bottom must be exactly one BlockSize above the
                                // robot's bottom, and both probe points, 14 pixels in from the
                                // door's left edge and 16 in from its right edge, 4 pixels below
                                // its top (ImageOffset.Y * 2), must lie inside the box, so the
                                // robot has to stand roughly centred and still on the ground.
                                if (BlockBehind.Rectangle.Bottom + Constants.BlockSize == Rectangle.Bottom)
                                {
                                    if (Rectangle.Contains(BlockBehind.Rectangle.X + 14, BlockBehind.Rectangle.Y + Convert.ToInt32(ImageOffset.Y * 2)))
                                    {
                                        if (Rectangle.Contains((BlockBehind.Rectangle.Right - 16), BlockBehind.Rectangle.Y + Convert.ToInt32(ImageOffset.Y * 2)))
                                        {
                                            DoorDestination = BlockBehind.DoorDestination;
                                            if (DoorDestination != "")
                                            {
                                                // The end door counts only while
                                                // Globals.EndDoorWidth is 0, and any other non-empty
                                                // destination passes; red, green and yellow doors
                                                // also need the matching card in the inventory,
                                                // while all other door codes need nothing.
                                                if (DoorDestination != Constants.EndDoorText || (DoorDestination == Constants.EndDoorText && Globals.EndDoorWidth == 0))
                                                {
                                                    switch (BlockBehind.Code)
                                                    {
                                                        case EBlockCode.DoorRed:
                                                            foreach (CGameSprite sprite in Globals.Inventory)
                                                            {
                                                                if (sprite.Code == ESpriteCode.CardRed)
                                                                {
                                                                    IsOnDoorBlock = BlockBehind;
                                                                }
                                                            }
                                                            break;
                                                        case EBlockCode.DoorGreen:
                                                            foreach (CGameSprite sprite in Globals.Inventory)
                                                            {
                                                                if (sprite.Code == ESpriteCode.CardGreen)
                                                                {
                                                                    IsOnDoorBlock = BlockBehind;
                                                                }
                                                            }
                                                            break;
                                                        case EBlockCode.DoorYellow:
                                                            foreach (CGameSprite sprite in Globals.Inventory)
                                                            {
                                                                if (sprite.Code == ESpriteCode.CardYellow)
                                                                {
                                                                    IsOnDoorBlock = BlockBehind;
                                                                }
                                                            }
                                                            break;
                                                        default:
                                                            IsOnDoorBlock = BlockBehind;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // For a ladder block, the same column is walked upward to find the
                            // topmost block of the contiguous ladder run, and its Y becomes
                            // LadderTop; if the run reaches row 0, the loop ends with LadderTop
                            // set to 0.
                            if (BlockBehind.IsLadder != ELadder.No)
                            {
                                for (int h = blocky - 1; h >= 0; h--)
                                {
                                    if (Globals.LevelBlocks[1, blockx, h] == null || Globals.LevelBlocks[1, blockx, h].IsLadder == ELadder.No)
                                    {
                                        LadderTop = Globals.LevelBlocks[1, blockx, h + 1].Rectangle.Y;
                                        break;
                                    }
                                    else
                                    {
                                        LadderTop = 0;
                                    }
                                }
                                // The ladder only counts when the robot's top is at or below
                                // LadderTop and its lowest 50 pixels overlap the climbable strip:
                                // for LadderLeft the strip starts Width (36) pixels in from the
                                // block's left edge, and for LadderRight it starts at that edge;
                                // both are the block width minus 36 wide.
                                if (Rectangle.Y >= LadderTop)
                                {
                                    Rectangle RectangleFeet = new Rectangle(Rectangle.X, Rectangle.Y + Rectangle.Height - 50, Rectangle.Width, 50);

                                    if (BlockBehind.IsLadder == ELadder.LadderLeft && (RectangleFeet.Intersects(new Rectangle(BlockBehind.Rectangle.X + Rectangle.Width, BlockBehind.Rectangle.Y, BlockBehind.Rectangle.Width - 36, BlockBehind.Rectangle.Height))) ||
                                        BlockBehind.IsLadder == ELadder.LadderRight && RectangleFeet.Intersects(new Rectangle(BlockBehind.Rectangle.X, BlockBehind.Rectangle.Y, BlockBehind.Rectangle.Width - 36, BlockBehind.Rectangle.Height)))
                                    {
                                        IsOnLadder = true;
                                    }
                                }
                            }
                        }
                        else if (BlockBehind.Rectangle.Y == Rectangle.Bottom)
                        {
                            switch (BlockBehind.Code)
                            {
                                case EBlockCode.Water:
                                    break;
                                case EBlockCode.WaterAnimation:
                                    break;
                                case EBlockCode.Lava:
                                    break;
                                case EBlockCode.LavaAnimation:
                                    break;
                                case EBlockCode.Ice:
                                    IsOnIce = true;
                                    break;
                                default:
                                    isOnOtherFloor = true;
                                    break;
                            }
                        }
                    }
                }
            }

            // The water sound starts on each entry into or exit from water, unless the previous
            // instance is still playing.
            if (IsOnWater != wasOnWater)
            {
                if (Sounds.WaterIntance == null || Sounds.WaterIntance.IsDisposed || Sounds.WaterIntance.State == SoundState.Stopped)
                {
                    Sounds.WaterIntance = Sounds.PlayInstanceInRectangle(Sounds.Water, Rectangle);
                }
            }

            // Any ordinary floor block under the feet overrides ice for this frame.
            if (isOnOtherFloor)
            {
                IsOnIce = false;
            }
            if (DisallowLadderCounter > 0)
            {
                DisallowLadderCounter -= 1;
            }
            WasUsingLadder = IsUsingLadder;
            // Grabbing needs Up, or Down while airborne last frame, and no active ladder ban; it
            // stops all motion and cancels jumping, so the climb starts from rest. Leaving the
            // ladder area always drops the grab.
            if (IsOnLadder)
            {
                if ((PressedState.Up || (PressedState.Down && !TouchingFloor)) && !IsUsingLadder && DisallowLadderCounter == 0)
                {
                    IsUsingLadder = true;
                    HorizontalVelocity = 0;
                    HorizontalVelocityBeforeFalling = 0;
                    HorizontalVelocityBeforeJumping = 0;
                    VerticalVelocity = 0;
                    AllowJump = false;
                }
            }
            else
            {
                IsUsingLadder = false;
            }
            // Reduced gravity needs the head under water too; with only the lower body submerged,
            // normal gravity applies.
            if (IsOnWater && IsHeadOnWater)
            {
                gravity = Constants.GravityUnderwater;
            }
            // While climbing, gravity is off, and with neither Left nor Right held the input's
            // horizontal velocity is zeroed, so the speed decays to 0 below.
            if (IsUsingLadder)
            {
                gravity = 0;
                if (!PressedState.Left && !PressedState.Right)
                {
                    PressedState.HorizontalVelocity = 0;
                }
            }
            // Captured before any movement this frame; everything below compares against it.
            PreviousRectangle = Rectangle;

            float TestX = Position.X;
            float TestY = Position.Y;
            // FramesJumping restarts whenever jumping is not allowed, and releasing Jump while
            // still rising ends the jump early, which makes a tap give a shorter hop than a hold.
            if (!AllowJump)
            {
                FramesJumping = 0;
            }
            if (AllowJump && !PressedState.Jump && VerticalVelocity < 0)
            {
                AllowJump = false;
            }
            // Each held frame sets VerticalVelocity to a fixed jump speed, for up to
            // MaxFramesJumping frames. A jump needs a fresh press to start; in water, where
            // AllowJump is always cleared, a fresh press is also needed unless the head is out and
            // the robot is already rising, which allows repeated strokes. Whether the robot was at
            // running speed is fixed on frame 1 and picks the running or walking speed for the
            // whole jump.
            if (PressedState.Jump && !IsUsingLadder)
            {
                if (!JumpButtonPressed || FramesJumping != 0 || IsOnWater && !IsHeadOnWater && VerticalVelocity < 0)
                {
                    if ((AllowJump && VerticalVelocity <= 0) || IsOnWater)
                    {
                        JumpButtonPressed = true;
                        FramesJumping += 1;
                        if (FramesJumping == 1)
                        {
                            WasRunningBeforeJumping = HorizontalVelocity <= -Constants.MaxVelocityRunning || HorizontalVelocity >= Constants.MaxVelocityRunning;
                            HorizontalVelocityBeforeJumping = Math.Abs(HorizontalVelocity);
                        }

                        float vertical;
                        if (IsOnWater && !IsHeadOnWater)
                        {
                            vertical = Constants.RobotJumpVelocityToGoOutOfWater;
                        }
                        else if (IsOnWater && IsHeadOnWater)
                        {
                            vertical = Constants.RobotJumpVelocityOnWater;
                        }
                        else
                        {
                            vertical = WasRunningBeforeJumping ? Constants.RobotJumpVelocityRunning : Constants.RobotJumpVelocityWalking;
                        }
                        VerticalVelocity = vertical;

                        // Past MaxFramesJumping the jump ends, and AllowJump stays false until the
                        // next landing.
                        if (FramesJumping > Constants.MaxFramesJumping)
                        {
                            FramesJumping = 0;
                            AllowJump = false;
                        }
                    }
                }
            }

            if (IsUsingLadder && PressedState.Up)
            {
                TestY -= Constants.RobotUpAndDownVelocityOnLadder;

                // Climbing up stops at LadderTop; climbing down has no limit here and is stopped
                // by the floor collision below.
                if (TestY < LadderTop)
                {
                    TestY = LadderTop;
                }
            }
            if (IsUsingLadder && PressedState.Down)
            {
                TestY += Constants.RobotUpAndDownVelocityOnLadder;
            }

            // Using a door freezes the robot for this frame. Coloured doors store their opening
            // sound in Globals.InGameFadeToBlackWaitSound, and the destination goes to
            // Globals.GoToDoor. For any destination other than the end door, a fade to black is
            // started, the music fades only when the destination section's song is not the one
            // already playing, and Globals.OpenDoor runs. For the end door only GoToDoor is set,
            // and the next Update takes the fade-out path at its top.
            if (IsOnDoorBlock != null && PressedState.Use && !DoorButtonPressed) // USE BUTTON PRESSED (door)
            {
                if (IsOnDoorBlock.Code == EBlockCode.DoorRed || IsOnDoorBlock.Code == EBlockCode.DoorGreen || IsOnDoorBlock.Code == EBlockCode.DoorYellow)
                {
                    Globals.InGameFadeToBlackWaitSound = Sounds.PlayInstanceInRectangle(Sounds.DoorOpen, IsOnDoorBlock.Rectangle);
                }
                DoorButtonPressed = true;
                Globals.GoToDoor = DoorDestination;
                if (DoorDestination != Constants.EndDoorText)
                {
                    Globals.InGameFadeToBlackStatus = EFadeToBlackStatus.FadeIn;
                    Globals.InGameFadeToBlackActionAfter = EInGameFadeToBlackActionAfter.GoToDoor;

                    if (Globals.GoToDoor == Constants.EndDoorText)
                    {
                        Globals.InGameFadeToBlackFull = true;
                        Globals.InGameFadeToBlackMusic = true;
                    }
                    else
                    {
                        CLevelSection LevelSectionDestination;
                        CGameBlock BlockDestination;
                        Globals.GetDoorSectionAndBlock(Globals.GoToDoor, out LevelSectionDestination, out BlockDestination);

                        Globals.InGameFadeToBlackFull = false;
                        Globals.InGameFadeToBlackMusic = Songs.GameSongs[LevelSectionDestination.Song] != MediaPlayer.Queue.ActiveSong;
                    }

                    Globals.OpenDoor(IsOnDoorBlock);
                }


                HorizontalVelocity = 0f;
                return;
            }
            // Releasing Jump clears the latch, so the next press can start a jump.
            if (!PressedState.Jump)
            {
                JumpButtonPressed = false;
            }

            // Pressing Jump alone on a ladder, with neither Up nor Down held, lets go of it, and
            // the press is marked as used.
            if (IsUsingLadder && !JumpButtonPressed && PressedState.Jump && !PressedState.Up & !PressedState.Down)
            {
                IsUsingLadder = false;
                JumpButtonPressed = true;
            }
            // DoorButtonPressed also clears when the robot is not at a usable door, so holding Use
            // while walking onto another door opens it.
            if (!PressedState.Use || IsOnDoorBlock == null)
            {
                DoorButtonPressed = false;
            }
            if (!PressedState.Use)
            {
                LeverButtonPressed = false;
            }

            // Out of water, gravity accumulates and the speed is pinned to TerminalVelocity once
            // it reaches it.
            if (IsOnWater == false)
            {
                if (VerticalVelocity < Constants.TerminalVelocity)
                {
                    VerticalVelocity += gravity;
                }
                else
                {
                    VerticalVelocity = Constants.TerminalVelocity;
                }
            }
            else if (IsOnWater)
            {
                // In water, gravity only applies below TerminalVelocityUnderwater. A faster entry
                // is braked by 1.02 per frame until under 3, then snapped to the limit: with a
                // limit of 2, entering at 6 goes 4.98, 3.96, 2.94, and then 2.
                if (VerticalVelocity < Constants.TerminalVelocityUnderwater)
                {
                    VerticalVelocity += gravity;
                }

                if (VerticalVelocity > Constants.TerminalVelocityUnderwater)
                {
                    if (VerticalVelocity > Constants.TerminalVelocityUnderwater && VerticalVelocity < 3)
                    {
                        VerticalVelocity = Constants.TerminalVelocityUnderwater;
                    }
                    else
                    {
                        VerticalVelocity -= 1.02f;
                    }
                }
            }

            TestY += VerticalVelocity;
            // Walking off an edge: jumping is still allowed, but the robot is now moving down
            // faster than one gravity step, so the current speed is saved as the cap for the fall.
            if (AllowJump && VerticalVelocity > 0 + gravity && !FallingWithoutJumping)
            {
                HorizontalVelocityBeforeFalling = Math.Abs(HorizontalVelocity);
                FallingWithoutJumping = true;
            }
            float MaxHorizontalVelocity;

            // Speed cap: a fixed value underwater; in the air, the saved take-off or fall-start
            // speed; on the ground, the strength of the input. On land any cap under 3 becomes 3,
            // and moving right on a left slope or left on a right slope limits it to
            // MaxVelocityOnSlope. On a ladder the ladder cap overrides all of these.
            if (IsOnWater == true)
            {
                MaxHorizontalVelocity = Constants.MaxVelocityUnderwater;
            }
            else
            {
                if (!AllowJump || FramesJumping > 0)
                {
                    MaxHorizontalVelocity = HorizontalVelocityBeforeJumping;
                }
                else if (FallingWithoutJumping)
                {
                    MaxHorizontalVelocity = HorizontalVelocityBeforeFalling;
                }
                else
                {
                    MaxHorizontalVelocity = Math.Abs(PressedState.HorizontalVelocity);
                }
                if (MaxHorizontalVelocity < 3)
                {
                    MaxHorizontalVelocity = 3;
                }
                if ((IsUsingLeftSlope && HorizontalVelocity > 0) || (IsUsingRightSlope && HorizontalVelocity < 0))
                {
                    MaxHorizontalVelocity = MathHelper.Clamp(MaxHorizontalVelocity, 0, Constants.MaxVelocityOnSlope);
                }
            }
            if (IsUsingLadder)
            {
                MaxHorizontalVelocity = Constants.MaxVelocityOnLadder;
            }

            // Speed change per frame, in both directions; it is smaller underwater at low speed
            // and on ice out of water, and a ladder always uses the normal step.
            float VelocityInc = Constants.RobotHorizontalAcceleration; // frames for start/stop
            if (!IsUsingLadder)
            {
                if (IsOnWater && Math.Abs(HorizontalVelocity) <= 2)
                {
                    VelocityInc = Constants.RobotHorizontalAccelerationUnderwater; // frames for start/stop
                }
                if (IsOnIce && !IsOnWater)
                {
                    VelocityInc = Constants.RobotHorizontalAccelerationOnIce; // frames for start/stop
                }
            }
            // The target is the smaller of the input strength and the cap. With input -4, cap 3
            // and step 0.5, a robot at -1 goes to -1.5, while one knocked back to -5 first gets
            // +0.5 to -4.5 and is not pushed further left that frame.
            float ReasonableMaxHorizontalVelocity;
            if (Math.Abs(PressedState.HorizontalVelocity) < MaxHorizontalVelocity)
            {
                ReasonableMaxHorizontalVelocity = Math.Abs(PressedState.HorizontalVelocity);
            }
            else
            {
                ReasonableMaxHorizontalVelocity = MaxHorizontalVelocity;
            }

            if (PressedState.HorizontalVelocity < 0)
            {
                if (HorizontalVelocity < -ReasonableMaxHorizontalVelocity)
                {
                    HorizontalVelocity += VelocityInc; // go back 
                }
                if (HorizontalVelocity > -ReasonableMaxHorizontalVelocity)
                {
                    HorizontalVelocity -= VelocityInc; // try to go left
                }
            }

            if (PressedState.HorizontalVelocity > 0)
            {
                if (HorizontalVelocity > ReasonableMaxHorizontalVelocity)
                {
                    HorizontalVelocity -= VelocityInc; // go back
                }
                if (HorizontalVelocity < ReasonableMaxHorizontalVelocity)
                {
                    HorizontalVelocity += VelocityInc; // try to go right
                }
            }

            // With no input, speed decays toward 0 by one step and is clamped so it never crosses
            // zero.
            if (PressedState.HorizontalVelocity == 0)
            {
                if (HorizontalVelocity < 0)
                {
                    HorizontalVelocity += VelocityInc;
                    if (HorizontalVelocity > 0)
                    {
                        HorizontalVelocity = 0;
                    }
                }
                if (HorizontalVelocity > 0)
                {
                    HorizontalVelocity -= VelocityInc;
                    if (HorizontalVelocity < 0)
                    {
                        HorizontalVelocity = 0;
                    }
                }
            }

            // The horizontal move is tested first: the box at TestX but the old Position.Y is
            // checked against full solid blocks.
            TestX += HorizontalVelocity;

            for (int blockx = Globals.Pixel2BlockX(Convert.ToInt32(TestX)); blockx <= Globals.Pixel2BlockX(Convert.ToInt32(TestX)) + 1; blockx++)
            {
                for (int blocky = Globals.Pixel2BlockY(Convert.ToInt32(Position.Y)); blocky <= Globals.Pixel2BlockY(Convert.ToInt32(Position.Y)) + 2; blocky++)
                {
                    CGameBlock BlockBehind = Globals.LevelBlocksFilter(blockx, blocky);
                    if (BlockBehind != null)
                    {
                        if (BlockBehind.IsSolid == ESolid.Yes && BlockBehind.Rectangle.Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                        {
                            // A solid block is not a wall when a particular slope beside it also
                            // overlaps the test box: SlopeLeft1 or SlopeTopRight2 on its left, or
                            // SlopeRight1 or SlopeTopLeft2 on its right. In that case the robot is
                            // not stopped there.
                            bool IsWall = true;
                            if (Globals.LevelBlocksFilter(blockx - 1, blocky) != null && Globals.LevelBlocks[1, blockx - 1, blocky].IsSolid == ESolid.SlopeLeft1 && Globals.LevelBlocks[1, blockx - 1, blocky].Rectangle.Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                            {
                                IsWall = false;
                            }
                            if (Globals.LevelBlocksFilter(blockx + 1, blocky) != null && Globals.LevelBlocks[1, blockx + 1, blocky].IsSolid == ESolid.SlopeRight1 && Globals.LevelBlocks[1, blockx + 1, blocky].Rectangle.Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                            {
                                IsWall = false;
                            }

                            if (Globals.LevelBlocksFilter(blockx - 1, blocky) != null && Globals.LevelBlocks[1, blockx - 1, blocky].IsSolid == ESolid.SlopeTopRight2 && Globals.LevelBlocks[1, blockx - 1, blocky].Rectangle.Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                            {
                                IsWall = false;
                            }
                            if (Globals.LevelBlocksFilter(blockx + 1, blocky) != null && Globals.LevelBlocks[1, blockx + 1, blocky].IsSolid == ESolid.SlopeTopLeft2 && Globals.LevelBlocks[1, blockx + 1, blocky].Rectangle.Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                            {
                                IsWall = false;
                            }

                            // On a wall hit, the box is placed flush against the block's near side
                            // and all stored horizontal speeds are zeroed, including the saved
                            // jump and fall caps.
                            if (IsWall)
                            {
                                // Se choca con la izquierda
                                if (HorizontalVelocity < 0)
                                {
                                    TestX = BlockBehind.Rectangle.Right;
                                    HorizontalVelocity = 0;
                                    HorizontalVelocityBeforeJumping = 0;
                                    HorizontalVelocityBeforeFalling = 0;
                                }
                                // Se choca con la derecha
                                if (HorizontalVelocity > 0)
                                {
                                    TestX = BlockBehind.Rectangle.X - Width;
                                    HorizontalVelocity = 0;
                                    HorizontalVelocityBeforeJumping = 0;
                                    HorizontalVelocityBeforeFalling = 0;
                                }
                            }
                        }
                    }
                }
            }
            // Keeps the box LeftAndRightSafeArea pixels inside the level's left edge and its right
            // edge at Block2PixelX(LevelWidth - 1) + BlockSize, zeroing speeds the same way as a
            // wall.
            if (TestX < Constants.LeftAndRightSafeArea)
            {
                TestX = Constants.LeftAndRightSafeArea;
                HorizontalVelocity = 0;
                HorizontalVelocityBeforeJumping = 0;
                HorizontalVelocityBeforeFalling = 0;
            }
            if (TestX + Width > Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Constants.LeftAndRightSafeArea)
            {
                TestX = Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Width - Constants.LeftAndRightSafeArea;
                HorizontalVelocity = 0;
                HorizontalVelocityBeforeJumping = 0;
                HorizontalVelocityBeforeFalling = 0;
            }
            // Vertical probe state: floor contact points, the conveyor push in pixels per frame,
            // spike contact and ceiling blocks are all rebuilt from scratch each frame.
            TouchingFloor = false;
            List<Point> PointsOfContact = new List<Point>();
            int Top = 0;
            bool touchedSpikes = false;
            int platformHorizontalDisplace = 0;
            TouchedCeilingBlock1 = null;
            TouchedCeilingBlock2 = null;

            // The vertical pass scans the window at the trial position, using the box at both
            // TestX and TestY.
            for (int blockx = Globals.Pixel2BlockX(Convert.ToInt32(TestX)); blockx <= Globals.Pixel2BlockX(Convert.ToInt32(TestX)) + 1; blockx++)
            {
                for (int blocky = Globals.Pixel2BlockY(Convert.ToInt32(TestY)); blocky <= Globals.Pixel2BlockY(Convert.ToInt32(TestY)) + 2; blocky++)
                {
                    if (blockx < 0 || blockx > Globals.LevelWidth - 1)
                    {
                        break;
                    }
                    if (blocky < 0 || blocky > Globals.LevelHeight - 1)
                    {
                        continue;
                    }

                    CGameBlock CurrentTop = Globals.LevelBlocks[1, blockx, blocky];

                    if (Globals.Block2Rectangle(blockx, blocky).Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(TestY), Width, Height)))
                    {

                        // A full solid block is a floor contact when the robot is falling or
                        // still: it stops the fall, bottom spikes are flagged, and belts set a
                        // push of +2 or -2. When the robot is rising, the block is a ceiling
                        // candidate: the first is kept in TouchedCeilingBlock1, and each later one
                        // overwrites TouchedCeilingBlock2.
                        if (Globals.LevelBlocks[1, blockx, blocky] != null && Globals.LevelBlocks[1, blockx, blocky].IsSolid == ESolid.Yes)
                        {
                            if (VerticalVelocity >= 0)
                            {
                                TouchingFloor = true;
                                PointsOfContact.Add(new Point(blockx, blocky));
                                VerticalVelocity = 0;
                                switch (Globals.LevelBlocks[1, blockx, blocky].Code)
                                {
                                    case EBlockCode.SpikesBottom:
                                        touchedSpikes = true;
                                        break;
                                    case EBlockCode.BeltRLeft:
                                    case EBlockCode.BeltRCenter:
                                    case EBlockCode.BeltRRight:
                                        platformHorizontalDisplace = 2;
                                        break;
                                    case EBlockCode.BeltLLeft:
                                    case EBlockCode.BeltLCenter:
                                    case EBlockCode.BeltLRight:
                                        platformHorizontalDisplace = -2;
                                        break;
                                }
                            }
                            else
                            {
                                if (TouchedCeilingBlock1 == null)
                                {
                                    TouchedCeilingBlock1 = Globals.LevelBlocks[1, blockx, blocky];
                                }
                                else
                                {
                                    TouchedCeilingBlock2 = Globals.LevelBlocks[1, blockx, blocky];
                                }
                            }
                        }
                        else if (Globals.LevelBlocks[1, blockx, blocky] != null && Globals.LevelBlocks[1, blockx, blocky].IsSolid == ESolid.OnlyTop && VerticalVelocity >= 0 && !(Globals.Block2Rectangle(blockx, blocky).Intersects(PreviousRectangle)) && PreviousRectangle.Bottom <= Globals.Block2Rectangle(blockx, blocky).Y)
                        {
                            // A one-way block is floor only when the robot is falling or still and
                            // last frame's box was wholly above it, with its bottom at or above
                            // the block's top, so it can be entered from below or from the side.
                            TouchingFloor = true;
                            PointsOfContact.Add(new Point(blockx, blocky));
                            VerticalVelocity = 0;
                        }
                        else if (CurrentTop != null && VerticalVelocity >= 0 && (CurrentTop.IsSolid == ESolid.SlopeLeft1 || CurrentTop.IsSolid == ESolid.SlopeLeft2 || CurrentTop.IsSolid == ESolid.SlopeRight1 || CurrentTop.IsSolid == ESolid.SlopeRight2))
                        {
                            // Floor slopes go to the front of the contact list, so the landing
                            // loop handles them before flat blocks; velocity is not zeroed here,
                            // because the landing step decides whether the feet reach the slope
                            // line.
                            TouchingFloor = true;
                            PointsOfContact.Insert(0, new Point(blockx, blocky));
                        }
                        else if (CurrentTop != null && (CurrentTop.IsSolid == ESolid.SlopeTopRight1 || CurrentTop.IsSolid == ESolid.SlopeTopRight2 || CurrentTop.IsSolid == ESolid.SlopeTopLeft1 || CurrentTop.IsSolid == ESolid.SlopeTopLeft2))
                        {
                            // Ceiling slopes replace any ceiling block found so far. When a
                            // ceiling block is already held, a slope is skipped unless the
                            // relevant edge of the box, the right edge for top-right slopes or the
                            // left edge for top-left slopes, lies within it. A top-right slope
                            // found after a top-left one replaces it only once the box centre has
                            // reached the slope's left edge.
                            if (TouchedCeilingBlock1 != null && (((CurrentTop.IsSolid == ESolid.SlopeTopRight1 || CurrentTop.IsSolid == ESolid.SlopeTopRight2) && !(TestX + Width >= CurrentTop.Rectangle.X && TestX + Width <= CurrentTop.Rectangle.Right)) || ((CurrentTop.IsSolid == ESolid.SlopeTopLeft1 || CurrentTop.IsSolid == ESolid.SlopeTopLeft2) && !(TestX >= CurrentTop.Rectangle.X && TestX <= CurrentTop.Rectangle.Right))))
                            {
                                continue;
                            }
                            if (TouchedCeilingBlock1 != null)
                            {
                                if (CurrentTop.IsSolid == ESolid.SlopeTopRight1 || CurrentTop.IsSolid == ESolid.SlopeTopRight2)
                                {
                                    if (TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopLeft1 || TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopLeft2)
                                    {
                                        if ((TestX + Width / 2) >= CurrentTop.Rectangle.X)
                                        {
                                            TouchedCeilingBlock1 = CurrentTop;
                                        }
                                        TouchedCeilingBlock2 = null;
                                        continue;
                                    }
                                }
                            }

                            TouchedCeilingBlock1 = CurrentTop;
                            TouchedCeilingBlock2 = null;
                        }
                        else if (VerticalVelocity >= 0 && blocky == Globals.Pixel2BlockY(Convert.ToInt32(TestY) + Rectangle.Height) && PreviousRectangle.Bottom == Globals.Block2PixelY(blocky) && Math.Abs(HorizontalVelocity) == Constants.MaxVelocityRunning && Globals.LevelBlocksFilter(blockx - 1, blocky) != null && Globals.LevelBlocksFilter(blockx - 1, blocky).IsSolid != ESolid.No && Globals.LevelBlocksFilter(blockx + 1, blocky) != null && Globals.LevelBlocksFilter(blockx + 1, blocky).IsSolid != ESolid.No)
                        {
                            // Gap bridging: when running at exactly MaxVelocityRunning, not
                            // rising, with last frame's bottom exactly on this row's top, a block
                            // at foot level not handled above counts as floor if both its left and
                            // right neighbours exist and are not ESolid.No, so the robot runs
                            // across a one-block hole.
                            TouchingFloor = true;
                            PointsOfContact.Add(new Point(blockx, blocky));
                            VerticalVelocity = 0;
                        }
                    }
                    else if (Globals.Block2Rectangle(blockx, blocky).Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(TestY), Width, 80)) && CurrentTop != null)
                    {
                        // The 80-pixel-tall box reaches 4 pixels below the 76-pixel robot, so a
                        // floor slope just under the feet still counts as contact while walking
                        // down it.
                        if (VerticalVelocity >= 0 && (CurrentTop.IsSolid == ESolid.SlopeLeft1 || CurrentTop.IsSolid == ESolid.SlopeLeft2 || CurrentTop.IsSolid == ESolid.SlopeRight1 || CurrentTop.IsSolid == ESolid.SlopeRight2))
                        {
                            TouchingFloor = true;
                            PointsOfContact.Insert(0, new Point(blockx, blocky));
                        }
                    }
                }
            }
            // Platforms are tested in passes where a later match overrides an earlier one: first
            // platforms with VerticalVelocity 1, then those with 0 if no block floor was found or
            // a platform was used last frame, then last frame's platform if it has no vertical
            // movement, and last the platforms with -1, which therefore win any tie.
            CGameSprite CurrentMobilePlatformSprite = null;
            foreach (CGameSprite Sprite in Globals.LevelMobilePlatformSprites)
            {
                if (Sprite.VerticalVelocity == 1 && TestTouchingMobilePlaftorm(Sprite, Convert.ToInt32(TestX), Convert.ToInt32(TestY)))
                {
                    CurrentMobilePlatformSprite = Sprite;
                }
            }

            if (!TouchingFloor || LastUsedMobilePlatformSprite != null)
            {
                foreach (CGameSprite Sprite in Globals.LevelMobilePlatformSprites)
                {
                    if (Sprite.VerticalVelocity == 0 && TestTouchingMobilePlaftorm(Sprite, Convert.ToInt32(TestX), Convert.ToInt32(TestY)))
                    {
                        CurrentMobilePlatformSprite = Sprite;
                    }
                }
            }
            if (LastUsedMobilePlatformSprite != null && LastUsedMobilePlatformSprite.MobilePlatformRealYMovement == 0 && TestTouchingMobilePlaftorm(LastUsedMobilePlatformSprite, Convert.ToInt32(TestX), Convert.ToInt32(TestY)))
            {
                CurrentMobilePlatformSprite = LastUsedMobilePlatformSprite;
            }

            foreach (CGameSprite Sprite in Globals.LevelMobilePlatformSprites)
            {
                if (Sprite.VerticalVelocity == -1 && TestTouchingMobilePlaftorm(Sprite, Convert.ToInt32(TestX), Convert.ToInt32(TestY)))
                {
                    CurrentMobilePlatformSprite = Sprite;
                }
            }
            bool TouchingPlatform = false;

            // Standing on a platform stops the fall, and the platform's horizontal movement this
            // frame replaces any conveyor push.
            if (CurrentMobilePlatformSprite != null)
            {
                TouchingPlatform = true;
                Top = CurrentMobilePlatformSprite.Rectangle.Y;
                VerticalVelocity = 0;
                platformHorizontalDisplace = CurrentMobilePlatformSprite.MobilePlatformRealXMovement;
                LastUsedMobilePlatformSprite = CurrentMobilePlatformSprite;
            }

            LastUsedMobilePlatformSprite = CurrentMobilePlatformSprite;

            {
                bool WasOnAnyFloor2Prev = WasOnAnyFloor2;
                WasOnAnyFloor2 = WasOnAnyFloor;
                WasOnAnyFloor = IsOnAnyFloor;
                // The slope and floor flags are recomputed below from the contact points and the
                // platform.
                IsOnAnyFloor = false;
                IsUsingLeftSlope = false;
                IsUsingRightSlope = false;
                if (TouchingFloor || TouchingPlatform)
                {
                    if (TouchingFloor)
                    {
                        foreach (Point TouchingFloorPoint in PointsOfContact)
                        {
                            // Only contact rows whose top is at or below the robot's current top
                            // are used, so blocks the robot is rising through are ignored.
                            if (Position.Y <= Globals.Block2PixelY(TouchingFloorPoint.Y))
                            {
                                // LeftSlope1 ---------------------------------------
                                CGameBlock Bloque = Globals.LevelBlocksFilter(TouchingFloorPoint.X, TouchingFloorPoint.Y);
                                if (Bloque != null && (Bloque.IsSolid == ESolid.SlopeLeft1 || Bloque.IsSolid == ESolid.SlopeLeft2))
                                {
                                    // Get robot position through slope
                                    int blockrelative = Convert.ToInt32(TestX) + Width / 2;
                                    // Slope line at the box centre: the surface rises one pixel
                                    // for every two pixels to the right, and SlopeLeft1 blocks are
                                    // 20 pixels higher. For example, a block at X 400 with bottom
                                    // 480 and TestX 402 gives a centre of 420, d 20, and y = 480 -
                                    // 10 - 76 - 20 = 374 for SlopeLeft1.
                                    int d = blockrelative - Bloque.Rectangle.X;
                                    int y = Bloque.Rectangle.Bottom - d / 2 - Height - (Bloque.IsSolid == ESolid.SlopeLeft1 ? 20 : 0);

                                    // Get robot old position through slope
                                    int oldrobotrelative = PreviousRectangle.X + Width / 2;
                                    int d2 = oldrobotrelative - Bloque.Rectangle.X;
                                    int oldy = Bloque.Rectangle.Bottom - d2 / 2 - Height - (Bloque.IsSolid == ESolid.SlopeLeft1 ? 20 : 0);

                                    // A centre outside this block moves on to the next contact
                                    // point.
                                    if (blockrelative < Bloque.Rectangle.X || blockrelative > Bloque.Rectangle.Right)
                                    {
                                        continue;
                                    }
                                    // The robot snaps onto the line once its trial top reaches it;
                                    // when moving left it compares against the line at last
                                    // frame's centre, which is higher here, so it snaps sooner.
                                    // The loop ends at the first slope block whether or not it
                                    // snapped.
                                    if ((HorizontalVelocity >= 0 && TestY >= y) || (HorizontalVelocity < 0 && TestY >= oldy))
                                    {
                                        VerticalVelocity = 0;
                                        TestY = y;
                                        IsUsingLeftSlope = true;
                                        IsOnAnyFloor = true;
                                        break;
                                    }
                                    break;
                                }
                                // RightSlope1 --------------------------------------

                                if (Bloque != null && (Bloque.IsSolid == ESolid.SlopeRight1 || Bloque.IsSolid == ESolid.SlopeRight2))
                                {
                                    // Get robot position through slope
                                    int blockrelative = Convert.ToInt32(TestX) + Width / 2;
                                    // Mirror of the left slope: d is measured from the block's
                                    // right edge, so the line rises toward the left, and
                                    // SlopeRight1 blocks are 20 pixels higher.
                                    int d = Bloque.Rectangle.Right - blockrelative;
                                    int y = Bloque.Rectangle.Bottom - d / 2 - Height - (Bloque.IsSolid == ESolid.SlopeRight1 ? 20 : 0);

                                    // Get robot old position through slope
                                    int oldrobotrelative = PreviousRectangle.X + Width / 2;
                                    int d2 = Bloque.Rectangle.Right - oldrobotrelative;
                                    int oldy = Bloque.Rectangle.Bottom - d2 / 2 - Height - (Bloque.IsSolid == ESolid.SlopeRight1 ? 20 : 0);

                                    if (blockrelative < Bloque.Rectangle.X || blockrelative > Bloque.Rectangle.Right)
                                    {
                                        continue;
                                    }
                                    // Here moving right is the case that compares against last
                                    // frame's centre.
                                    if ((HorizontalVelocity <= 0 && TestY >= y) || (HorizontalVelocity > 0 && TestY >= oldy))
                                    {
                                        VerticalVelocity = 0;
                                        TestY = y;
                                        IsUsingRightSlope = true;
                                        IsOnAnyFloor = true;
                                        break;
                                    }
                                    break;
                                }
                                // A flat contact puts the box on the block's top; if several flat
                                // contacts are listed, the last one processed sets the final
                                // value.
                                TestY = Globals.Block2Rectangle(TouchingFloorPoint.X, TouchingFloorPoint.Y).Y - Height;
                                IsOnAnyFloor = true;
                            }
                        }
                    }
                    // A platform takes over when there is no block floor or when it is moving up,
                    // so a rising platform lifts the robot even off a block.
                    if (TouchingPlatform)
                    {
                        if (!TouchingFloor || CurrentMobilePlatformSprite.MobilePlatformRealYMovement < 0)
                        {
                            TestY = Top - Height;
                            IsOnAnyFloor = true;
                        }
                    }
                    // Landing enables jumping and drops any ladder grab.
                    if (IsOnAnyFloor)
                    {
                        AllowJump = true;
                        IsUsingLadder = false;
                    }
                    // The landing sound needs three airborne frames in a row and no water.
                    if (IsOnAnyFloor && !WasOnAnyFloor && !WasOnAnyFloor2 && !WasOnAnyFloor2Prev && !IsOnWater)
                    {
                        Sounds.PlayInRectangle(Sounds.HitFloor, Rectangle);
                    }
                    // In water, a landed robot keeps 0.51 downward speed, so checks for
                    // VerticalVelocity == 0, such as lever and monitor use, do not pass there.
                    if (IsOnWater)
                    {
                        VerticalVelocity = 0.51f;
                    }
                }


                // Platform Horizontal Mover
                if (platformHorizontalDisplace != 0)
                {
                    // The conveyor or platform push is applied after landing; a full solid block
                    // in the way places the box against that block's side, and the level-edge
                    // clamp is repeated.
                    TestX += platformHorizontalDisplace;
                    for (int blockx = Globals.Pixel2BlockX(Convert.ToInt32(TestX)); blockx <= Globals.Pixel2BlockX(Convert.ToInt32(TestX)) + 1; blockx++)
                    {
                        for (int blocky = Globals.Pixel2BlockY(Convert.ToInt32(TestY)); blocky <= Globals.Pixel2BlockY(Convert.ToInt32(TestY)) + 2; blocky++)
                        {
                            if (blockx < 0 || blockx > Globals.LevelWidth - 1)
                            {
                                break;
                            }
                            if (blocky < 0 || blocky > Globals.LevelHeight - 1)
                            {
                                continue;
                            }
                            if (Globals.LevelBlocks[1, blockx, blocky] != null && Globals.LevelBlocks[1, blockx, blocky].IsSolid == ESolid.Yes && Globals.Block2Rectangle(blockx, blocky).Intersects(new Rectangle(Convert.ToInt32(TestX), Convert.ToInt32(Position.Y), Width, Height)))
                            {
                                // Se choca con la izquierda
                                if (platformHorizontalDisplace < 0)
                                {
                                    TestX = Globals.Block2Rectangle(blockx + 1, blocky).X;
                                }
                                // Se choca con la derecha
                                if (platformHorizontalDisplace > 0)
                                {
                                    TestX = Globals.Block2Rectangle(blockx, blocky).X - Width;
                                }
                            }
                        }
                    }
                    if (TestX < Constants.LeftAndRightSafeArea)
                    {
                        TestX = Constants.LeftAndRightSafeArea;
                    }
                    if (TestX + Width > Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Constants.LeftAndRightSafeArea)
                    {
                        TestX = Globals.Block2PixelX(Globals.LevelWidth - 1) + Constants.BlockSize - Width - Constants.LeftAndRightSafeArea;
                    }
                }

                // Ceiling handling runs only when the robot's top is not above the ceiling block's
                // top and it is not on a slope. Of the two candidates, the second is chosen if the
                // box's right edge is more than half the width (18 pixels) into it. A question
                // block still holding a bonus wins over an empty one, and top spikes win over
                // anything.
                if (TouchedCeilingBlock1 != null && Position.Y >= TouchedCeilingBlock1.Rectangle.Y && !IsUsingLeftSlope && !IsUsingRightSlope)
                {
                    if (TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopLeft1 || TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopLeft2 || TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopRight1 || TouchedCeilingBlock1.IsSolid == ESolid.SlopeTopRight2)
                    {
                        TouchedCeilingBlock2 = null;
                    }
                    CGameBlock Bloque = TouchedCeilingBlock1;
                    if (TouchedCeilingBlock2 != null && (Rectangle.Right - TouchedCeilingBlock2.Rectangle.X) > Rectangle.Width / 2)
                    {
                        Bloque = TouchedCeilingBlock2;
                    }
                    if (TouchedCeilingBlock1.Code == EBlockCode.QuestionBlock && TouchedCeilingBlock2 != null && TouchedCeilingBlock2.Code == EBlockCode.QuestionBlock)
                    {

                        if (TouchedCeilingBlock1.BonusCode != ESpriteCode.None && TouchedCeilingBlock2.BonusCode == ESpriteCode.None)
                        {
                            Bloque = TouchedCeilingBlock1;
                        }

                        if (TouchedCeilingBlock1.BonusCode == ESpriteCode.None && TouchedCeilingBlock2.BonusCode != ESpriteCode.None)
                        {
                            Bloque = TouchedCeilingBlock2;
                        }
                    }
                    if (TouchedCeilingBlock1.Code == EBlockCode.SpikesTop)
                    {
                        Bloque = TouchedCeilingBlock1;
                    }

                    if (TouchedCeilingBlock2 != null && TouchedCeilingBlock2.Code == EBlockCode.SpikesTop)
                    {
                        Bloque = TouchedCeilingBlock2;
                    }

                    // A breakable block is cleared from LevelBlocks at its own layer and
                    // coordinates, replaced by a broken-block sprite carrying the robot's current
                    // vertical speed, passed to Globals.MakeSpritesJump and scored. A question
                    // block with a bonus spawns it toward the robot's facing.
                    if (Bloque.IsBreakable)
                    {
                        Globals.LevelBlocks[Bloque.BlockLayer, Bloque.BlockX, Bloque.BlockY] = null;
                        CGameSprite.StartBrokenBlock(Bloque.Rectangle.X, Bloque.Rectangle.Y, Bloque.Texture2D, VerticalVelocity, false);
                        Globals.MakeSpritesJump(Bloque, Constants.MakeSpritesJumpVerticalVelocity);
                        Globals.GetPointsForBrick();

                    }
                    if (Bloque.Code == EBlockCode.QuestionBlock && Bloque.BonusCode != ESpriteCode.None)
                    {
                        CGameSprite.StartBonus(Bloque.BonusCode, Bloque, LookingRight, VerticalVelocity);
                    }
                    if (Bloque.Code == EBlockCode.SpikesTop)
                    {
                        touchedSpikes = true;
                    }
                    // Slope ceiling: d is how far the box's leading edge (right edge for
                    // top-right, left edge for top-left) is into the block, capped at BlockSize
                    // once past it. The line lies d/2 below the block's top, plus 20 for the
                    // type-2 slopes. For example, SlopeTopRight2 at X 400, Y 200 with the right
                    // edge at 430 gives d 30 and y = 200 + 15 + 20 = 235.
                    if (Bloque.IsSolid == ESolid.SlopeTopRight1 || Bloque.IsSolid == ESolid.SlopeTopRight2 || Bloque.IsSolid == ESolid.SlopeTopLeft1 || Bloque.IsSolid == ESolid.SlopeTopLeft2)
                    {
                        int d;

                        if (Bloque.IsSolid == ESolid.SlopeTopRight1 || Bloque.IsSolid == ESolid.SlopeTopRight2)
                        {
                            if (TestX + Width >= Bloque.Rectangle.Right)
                            {
                                d = Constants.BlockSize;
                            }
                            else
                            {
                                d = (int)TestX + Width - Bloque.Rectangle.X;
                            }
                        }
                        else
                        {
                            if (TestX <= Bloque.Rectangle.X)
                            {
                                d = Constants.BlockSize;
                            }
                            else
                            {
                                d = Bloque.Rectangle.Right - (int)TestX;
                            }
                        }
                        int y = Bloque.Rectangle.Y + d / 2 + (Bloque.IsSolid == ESolid.SlopeTopRight1 || Bloque.IsSolid == ESolid.SlopeTopLeft1 ? 0 : 20);
                        // The box is pushed down to the line only when its top is at or above it;
                        // speed is stopped, and the bump sound plays, only if the robot was
                        // rising, and the sound only out of water.
                        if (TestY <= y)
                        {
                            TestY = y;
                            AllowJump = false;
                            if (VerticalVelocity < 0)
                            {
                                VerticalVelocity = 0;
                                if (!IsOnWater)
                                {
                                    Sounds.PlayInRectangle(Sounds.HitCeiling, Rectangle);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A flat ceiling puts the top of the box at the block's bottom edge, the
                        // top of the row below, and always stops vertical motion.
                        TestY = Globals.Block2Rectangle(Bloque.BlockX, Bloque.BlockY + 1).Y;
                        AllowJump = false;
                        VerticalVelocity = 0;
                        if (!IsOnWater)
                        {
                            Sounds.PlayInRectangle(Sounds.HitCeiling, Rectangle);
                        }
                    }
                }
                // Spikes on either side cost a battery through Damage(), which pushes away from
                // the facing unless the current speed decides the direction.
                if (touchedSpikes)
                {
                    Damage();
                }
                // Any frame ending with zero vertical speed ends a ledge fall.
                if (VerticalVelocity == 0)
                {
                    FallingWithoutJumping = false;
                }

                // The trial position is committed here. X is rounded to whole pixels except on ice
                // or in water, where the fraction is kept so slow sliding can add up over frames.
                Position.X = TestX;
                Position.Y = TestY;
                if (!IsOnIce && !IsOnWater)
                {
                    Position.X = Convert.ToInt32(Position.X);
                }

                if (CanFireCounter > 0)
                {
                    CanFireCounter--;
                }
                // Fire shoots only on the press, with the laser collected, no cooldown, not on a
                // ladder, and not while the last drawn image was the front or back view. The shot
                // is a clone of the sprite prototype for that code, placed 14 pixels below the box
                // top and adjusted by both image offsets, then queued in LevelSpritesToAdd rather
                // than added to the live list.
                if (PressedState.Fire && !PreviousPressedState.Fire && HasLaser && CanFireCounter == 0 && !IsUsingLadder && Texture != BackTexture && Texture != FrontTexture)
                {
                    CanFireCounter = Constants.FramesBetweenFires;
                    CGameSprite Laser = (CGameSprite)GameElements.GetGameSpriteByCode(IsBadRobot ? ESpriteCode.EnemyLaser : ESpriteCode.RobotLaser).Clone();
                    Laser.Rectangle.Y = Rectangle.Y + 14 - Convert.ToInt32(ImageOffset.Y) + Convert.ToInt32(Laser.ImageOffset.Y);
                    // The shot's depth is set just below the robot's, so the two never share a
                    // depth value.
                    Laser.Depth = Depth - 0.000002f;

                    if (LookingRight)
                    {
                        Laser.HorizontalVelocity = Constants.LaserVelocity;
                        Laser.Rectangle.X = Rectangle.X + 2;
                    }
                    else
                    {
                        Laser.HorizontalVelocity = -Constants.LaserVelocity;
                        Laser.Rectangle.X = Rectangle.X - 2;
                    }
                    Laser.LookingRight = LookingRight;

                    Globals.LevelSpritesToAdd.Add(Laser);
                    Sounds.PlayInRectangle(IsBadRobot ? Sounds.EnemyLaser : Sounds.RobotLaser, Rectangle);
                }

                // Stored for the next frame's press detection of Fire.
                PreviousPressedState = PressedState;

                // The bad robot turns toward the player by comparing box centres and ends its
                // update here, so everything below applies to the player only.
                if (IsBadRobot)
                {
                    if (Globals.Robot != null && Globals.Robot.Rectangle.Center.X <= Rectangle.Center.X)
                    {
                        LookingRight = false;
                    }
                    else
                    {
                        LookingRight = true;
                    }
                    return;
                }
                else
                {
                    // The player only turns while input is held, and then follows the sign of the
                    // actual velocity, so a knockback that moves against the input turns it
                    // around.
                    if (PressedState.HorizontalVelocity != 0)
                    {
                        if (HorizontalVelocity < 0)
                        {
                            LookingRight = false;
                        }
                        if (HorizontalVelocity > 0)
                        {
                            LookingRight = true;
                        }
                    }
                }

                // IsResetInfoScreen hides the info panel unless the robot is over a monitor this
                // frame; bounces from a stomp or trampoline are collected and applied after the
                // sprite loop, so they override velocities set inside it.
                bool IsResetInfoScreen = true;
                bool TankStomped = false;
                float? trampolineVelocity = null;

                // Touching the bad robot knocks the player away from its centre.
                if (Globals.LevelSectionHasBadRobot && !Globals.BadRobot.IsDead && Rectangle.Intersects(Globals.BadRobot.Rectangle))
                {
                    // The push goes right when the player's centre is right of the bad robot's,
                    // unless Damage overrides it from the current speed.
                    Damage(Rectangle.Center.X > Globals.BadRobot.Rectangle.Center.X);
                }

                // Removals are queued in LevelSpritesToRemove, so LevelSprites is not modified
                // while it is being enumerated.
                foreach (CGameSprite Sprite in Globals.LevelSprites)
                {
                    if (Sprite.IsDead)
                    {
                        continue;
                    }

                    if (Rectangle.Intersects(Sprite.Rectangle))
                    {
                        switch (Sprite.Code)
                        {
                            // Pickups add to the GameData counts or robot state, score through
                            // GetPointsForSprite and are queued for removal; a battery goes
                            // through the clamping setter, so one picked up at the maximum is
                            // still consumed.
                            case ESpriteCode.Chip:
                                Globals.GameData.Chips += 1;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Chip, Rectangle);
                                break;
                            case ESpriteCode.ChipX10:
                                Globals.GameData.Chips += 10;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.ChipX10, Rectangle);
                                break;
                            case ESpriteCode.BonusChipX10:
                                Globals.GameData.Chips += 10;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.ChipX10, Rectangle);
                                break;
                            case ESpriteCode.BonusBattery:
                                Batteries += 1;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Battery, Rectangle);
                                break;
                            case ESpriteCode.BonusLives:
                                Globals.GameData.Lives += 1;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Live, Rectangle);
                                break;
                            // The laser, light bulb and cards also go into the inventory; the door
                            // check in the block scan looks for the cards there.
                            case ESpriteCode.BonusLaser:
                                HasLaser = true;
                                Globals.AddToInventory(Sprite);
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Item, Rectangle);
                                break;
                            case ESpriteCode.BonusLightBulb:
                                Globals.HasLightBulb = true;
                                Globals.AddToInventory(Sprite);
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Item, Rectangle);
                                break;
                            // Bonus invulnerability restarts the timer at
                            // InvulnerabilityForBonusLength drawn frames, even during damage
                            // invulnerability.
                            case ESpriteCode.BonusInvulnerability:
                                Invulnerable = EInvulnerable.YesBonus;
                                InvulnerableFrames = Constants.InvulnerabilityForBonusLength;
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Item, Rectangle);
                                break;
                            case ESpriteCode.CardGreen:
                            case ESpriteCode.CardYellow:
                            case ESpriteCode.CardRed:
                                Globals.AddToInventory(Sprite);
                                Globals.LevelSpritesToRemove.Add(Sprite);
                                Globals.GetPointsForSprite(Sprite);
                                Sounds.PlayInRectangle(Sounds.Item, Rectangle);
                                break;
                            case ESpriteCode.Tank:
                            case ESpriteCode.ShooterTank:
                                // A tank is stomped when the robot is falling and last frame's
                                // bottom was at or above the tank's top: the tank is killed, the
                                // robot is placed on top of it, and the current speed becomes the
                                // air cap. Any other contact damages, pushing away from the tank's
                                // centre.
                                if (VerticalVelocity > 0 && PreviousRectangle.Bottom <= Sprite.Rectangle.Y)
                                {
                                    Sprite.Kill(true);
                                    Position.Y = Sprite.Rectangle.Y - Height;
                                    TankStomped = true;

                                    HorizontalVelocityBeforeJumping = Math.Abs(HorizontalVelocity);
                                    HorizontalVelocityBeforeFalling = Math.Abs(HorizontalVelocity);
                                    break;
                                }
                                else
                                {
                                    Damage(Position.X + Width / 2 > Sprite.Rectangle.X + Sprite.Rectangle.Width / 2);
                                }
                                break;
                            case ESpriteCode.SpikesTank:
                            case ESpriteCode.RollingSpikesBall:
                            case ESpriteCode.HelicopterYellow:
                            case ESpriteCode.HelicopterRed:
                            case ESpriteCode.SpikesBall:
                            case ESpriteCode.Submarine:
                            case ESpriteCode.Saw:
                            case ESpriteCode.CircularSpikesBall:
                            case ESpriteCode.LavaDrop:
                            case ESpriteCode.EnemyLaser:
                                // Contact damage pushes away from the sprite's centre; an enemy
                                // laser is also flagged to be removed on its next update.
                                Damage(Position.X + Width / 2 > Sprite.Rectangle.X + Sprite.Rectangle.Width / 2);
                                if (Sprite.Code == ESpriteCode.EnemyLaser)
                                {
                                    Sprite.RemoveOnNextUpdate = true;
                                }
                                break;
                            case ESpriteCode.CannonBall:
                                // A cannon ball does no harm while it has no source sprite or
                                // still overlaps its source horizontally, so contact right at the
                                // cannon is ignored.
                                if (Sprite.SourceSprite == null || Sprite.Rectangle.Right >= Sprite.SourceSprite.Rectangle.X && Sprite.Rectangle.X <= Sprite.SourceSprite.Rectangle.Right)
                                {
                                    break;
                                }
                                Damage(this.Position.X + Width / 2 > Sprite.Rectangle.X + Sprite.Rectangle.Width / 2);
                                break;
                            case ESpriteCode.FallingBlockCeiling:
                                Damage(Position.X + Width / 2 > Sprite.Rectangle.X + Sprite.Rectangle.Width / 2);
                                break;
                            case ESpriteCode.LaserHorizontalRed:
                            case ESpriteCode.LaserVerticalRed:
                            case ESpriteCode.LaserHorizontalGreen:
                            case ESpriteCode.LaserVerticalGreen:
                                // Beam lasers only hurt while visible, and their push goes
                                // opposite to the facing.
                                if (Sprite.Visible)
                                {
                                    Damage();
                                }
                                break;
                            case ESpriteCode.Trampoline:
                                // A trampoline only bounces a robot falling onto it from above;
                                // the bounce speed is the reflected fall speed plus 2, so landing
                                // at 8 gives -10, applied after the loop.
                                if (VerticalVelocity <= 0 || PreviousRectangle.Bottom > Sprite.Rectangle.Y)
                                {
                                    break;
                                }
                                trampolineVelocity = -VerticalVelocity - 2f;
                                HorizontalVelocityBeforeJumping = Math.Abs(HorizontalVelocity);
                                HorizontalVelocityBeforeFalling = Math.Abs(HorizontalVelocity);

                                Sprite.Animate = true;
                                Sounds.PlayInRectangle(Sounds.Trampoline, Sprite.Rectangle);
                                break;
                            case ESpriteCode.EndTrampoline:
                                // The first landing on an unused end trampoline switches its
                                // frame, sets EndBonusActivated and looks up the nearest end door
                                // and end monitor. Once used, it acts as a floor 8 pixels below
                                // its top: a falling robot whose bottom has reached that line is
                                // placed on it and may jump again, with the landing sound only if
                                // it was airborne.
                                if (Sprite.TextureFrame == 0 && VerticalVelocity > 0 && PreviousRectangle.Bottom <= Sprite.Rectangle.Y)
                                {
                                    Sprite.TextureFrame = 1;
                                    Globals.EndBonusActivated = true;
                                    Globals.NearestEndDoor = Globals.GetNearestSprite(Sprite.Rectangle, ESpriteCode.EndDoor);
                                    Globals.NearestEndMonitor = Globals.GetNearestSprite(Sprite.Rectangle, ESpriteCode.EndMonitor);
                                    Sounds.PlayInRectangle(Sounds.EndTrampoline, Sprite.Rectangle);
                                }
                                if (Sprite.TextureFrame > 0 && VerticalVelocity > 0 && PreviousRectangle.Bottom <= Sprite.Rectangle.Y + 8)
                                {
                                    if (Rectangle.Bottom < Sprite.Rectangle.Y + 8)
                                    {
                                        break;
                                    }
                                    if (!AllowJump)
                                    {
                                        Sounds.PlayInRectangle(Sounds.HitFloor, Rectangle);
                                    }
                                    VerticalVelocity = 0;
                                    AllowJump = true;
                                    Position.Y = Sprite.Rectangle.Y + 8 - Height;
                                }
                                break;
                            case ESpriteCode.LeverRed:
                            case ESpriteCode.LeverGreen:
                            case ESpriteCode.LeverYellow:
                                // A lever is used only when a 2 by 1 probe at the centre of the
                                // box's bottom row (X + 17) touches it, Use is held, the robot is
                                // below running speed and standing still, and its bottom equals
                                // the lever's bottom. The matching global flag toggles once per
                                // press, then Globals.ChangeLeverBlocks runs.
                                if (Sprite.Rectangle.Intersects(new Rectangle(Rectangle.X + (Rectangle.Width - 2) / 2, Rectangle.Bottom - 1, 2, 1)) && PressedState.Use && System.Math.Abs(HorizontalVelocity) < Constants.MaxVelocityRunning && VerticalVelocity == 0 && AllowJump)
                                {
                                    if (Rectangle.Bottom == Sprite.Rectangle.Bottom)
                                    {
                                        IsUsingLever = true;

                                        HorizontalVelocity = 0;
                                        if (LeverButtonPressed == false)
                                        {
                                            if (Sprite.Code == ESpriteCode.LeverRed)
                                            {
                                                Globals.LeverRedOn = !Globals.LeverRedOn;
                                            }
                                            if (Sprite.Code == ESpriteCode.LeverGreen)
                                            {
                                                Globals.LeverGreenOn = !Globals.LeverGreenOn;
                                            }
                                            if (Sprite.Code == ESpriteCode.LeverYellow)
                                            {
                                                Globals.LeverYellowOn = !Globals.LeverYellowOn;
                                            }
                                            Globals.ChangeLeverBlocks();
                                            LeverButtonPressed = true;
                                            Sounds.PlayInRectangle(Sounds.Lever, Sprite.Rectangle);
                                        }
                                    }
                                }
                                break;
                            case ESpriteCode.InfoMonitor:
                                // Standing over a monitor keeps the panel from being hidden even
                                // without Use; Use, under the same standing rules as a lever,
                                // shows the monitor's bitmap.
                                if (Sprite.Rectangle.Intersects(new Rectangle(Rectangle.X + (Rectangle.Width - 2) / 2, Rectangle.Bottom - 1, 2, 1)))
                                {
                                    if (PressedState.Use && System.Math.Abs(HorizontalVelocity) < Constants.MaxVelocityRunning && VerticalVelocity == 0 && AllowJump)
                                    {
                                        if (Rectangle.Bottom == Sprite.Rectangle.Bottom)
                                        {
                                            InfoPanel.Show(Sprite.InfoPanelBitmap);
                                            IsUsingInfoScreen = true;

                                            HorizontalVelocity = 0;
                                        }
                                    }
                                    IsResetInfoScreen = false;
                                }
                                break;
                        }
                    }
                    // With bonus invulnerability, any touched sprite that CanBeDestroyed is
                    // killed, whatever its code.
                    if (Invulnerable == EInvulnerable.YesBonus && !Sprite.IsDead && Sprite.CanBeDestroyed() && Rectangle.Intersects(Sprite.Rectangle))
                    {
                        Sprite.Kill();
                    }
                }

                if (IsResetInfoScreen)
                {
                    InfoPanel.Hide();
                }
                // Contact damage may have killed the robot; in that case the bounces and flag
                // resets below are skipped.
                if (IsDead)
                {
                    return;
                }
                // A stomp bounces higher with Jump held, -15.75 instead of -10.5;
                // JumpButtonPressed is set so the held button is not read as a new jump, and
                // AllowJump is cleared so the bounce is not treated as a ground jump.
                if (TankStomped)
                {
                    AllowJump = false;
                    JumpButtonPressed = true;
                    if (PressedState.Jump)
                    {
                        VerticalVelocity = -15.75f;
                    }
                    else
                    {
                        VerticalVelocity = -21f / 2;
                    }
                }

                if (trampolineVelocity.HasValue)
                {
                    AllowJump = false;
                    JumpButtonPressed = true;
                    VerticalVelocity = trampolineVelocity.Value;
                }

                // Any movement ends lever or monitor use, so Draw stops showing the back image.
                if (HorizontalVelocity != 0 || VerticalVelocity != 0)
                {
                    IsUsingLever = false;
                    IsUsingInfoScreen = false;
                }
            }
        }

        /// <summary>
        /// The caller's knockback direction is overridden by the current speed: moving right faster
        /// than 1 pushes left, and moving left faster than 1 pushes right.
        /// </summary>
        public void Damage(bool MoveRight)
        {
            if (HorizontalVelocity > 1)
            {
                MoveRight = false;
            }
            if (HorizontalVelocity < -1)
            {
                MoveRight = true;
            }
            if (Invulnerable == EInvulnerable.No)
            {
                // The player in GodMode keeps its batteries but still gets the knockback and the
                // invulnerability; the bad robot always loses one.
                if (!Globals.GodMode || IsBadRobot)
                {
                    Batteries -= 1;
                }
                // A hit that leaves no batteries kills instead of knocking back.
                if (Batteries <= 0)
                {
                    Kill();
                    return;
                }
                // The robot becomes invulnerable for InvulnerabilityForDamageLength drawn frames,
                // drops any ladder and cannot grab one for DisallowLadderAfterDamageFramesLength
                // Update frames.
                Invulnerable = EInvulnerable.YesDamaged;
                InvulnerableFrames = Constants.InvulnerabilityForDamageLength;
                IsUsingLadder = false;
                DisallowLadderCounter = Constants.DisallowLadderAfterDamageFramesLength;
                LeverButtonPressed = false;

                // The knockback is -5 up and 5 sideways on land, and -1.2 and 3.5 in water.
                float VerticalVelocityAfter = IsOnWater ? -1.2f : -5;
                float HorizontalVelocityAfter = IsOnWater ? 3.5f : 5;

                VerticalVelocity = VerticalVelocityAfter;
                if (MoveRight)
                {
                    HorizontalVelocity = HorizontalVelocityAfter;
                }
                else
                {
                    HorizontalVelocity = -HorizontalVelocityAfter;
                }
                Sounds.PlayInRectangle(Sounds.RobotDamage, Rectangle);
                if (!IsBadRobot)
                {
                    Vibration.CreateDamageVibration();
                }
            }
        }

        /// <summary>
        /// Knocks the robot away from the direction it faces, unless the current speed overrides
        /// that.
        /// </summary>
        public void Damage()
        {
            Damage(!this.LookingRight);
        }

        /// <summary>
        /// Tests the robot's trial box against where the platform was before its last move, found
        /// by subtracting MobilePlatformRealXMovement and MobilePlatformRealYMovement. It needs the
        /// robot falling or still, with last frame's bottom no more than 1 pixel below that old
        /// top. A match also sets the platform Active, so each successful test changes the
        /// platform.
        /// </summary>
        public bool TestTouchingMobilePlaftorm(CGameSprite MobilePlatformSprite, int RobotNewX, int RobotNewY)
        {
            Rectangle PlatformOldRectangle = MobilePlatformSprite.Rectangle;
            PlatformOldRectangle.X -= MobilePlatformSprite.MobilePlatformRealXMovement;
            PlatformOldRectangle.Y -= MobilePlatformSprite.MobilePlatformRealYMovement;

            if (PlatformOldRectangle.Intersects(new Rectangle(RobotNewX, RobotNewY, Width, Height)) && VerticalVelocity >= 0 && PreviousRectangle.Bottom <= PlatformOldRectangle.Y + 1)
            {
                MobilePlatformSprite.Active = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Built from Position on every read using Convert.ToInt32, which rounds halves to even:
        /// 10.5 gives 10 and 11.5 gives 12. Values read before and after the commit in Update
        /// therefore differ.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle(Convert.ToInt32(Position.X), Convert.ToInt32(Position.Y), Width, Height);
            }
        }

        /// <summary>
        /// The texture is picked by overriding in order: walk; back for lever or monitor; jump when
        /// rising in water or airborne on land; slope images swapped by facing; ladder; then, for
        /// the player, back during the door fade-in or end door and front during the fade-out; and
        /// front when dead or forced. Front, back and ladder images are never flipped.
        /// </summary>
        public void Draw(SpriteBatch SpriteBatch, int CameraX, int CameraY)
        {
            SpriteEffects FlipOnlyPlayer = (LookingRight == false) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            Texture = WalkTexture;
            if (IsUsingLever || IsUsingInfoScreen)
            {
                Texture = BackTexture;
            }
            if (IsOnWater)
            {
                if (VerticalVelocity < 0)
                {
                    Texture = JumpTexture;
                }
            }
            else if (!IsOnWater)
            {
                // On land, the jump image shows when moving vertically, touching a ceiling, or not
                // allowed to jump.
                if (VerticalVelocity != 0 || (VerticalVelocity == 0 && TouchedCeilingBlock1 != null || !AllowJump))
                {
                    Texture = JumpTexture;
                }
            }

            // Slope images swap when the robot faces the other way, so the flipped drawing still
            // matches the slope direction.
            if (IsUsingRightSlope)
            {
                if (LookingRight)
                {
                    Texture = RightSlopeTexture;
                }
                else
                {
                    Texture = LeftSlopeTexture;
                }
            }
            if (IsUsingLeftSlope)
            {
                if (LookingRight)
                {
                    Texture = LeftSlopeTexture;
                }
                else
                {
                    Texture = RightSlopeTexture;
                }
            }
            if (IsUsingLadder)
            {
                Texture = LadderTexture;
            }

            if (!IsBadRobot)
            {
                if (Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.FadeIn || (Globals.GoToDoor != null && Globals.GoToDoor == Constants.EndDoorText))
                {
                    Texture = BackTexture;
                }
                if (Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.FadeOut)
                {
                    Texture = FrontTexture;
                }
            }

            if (IsDead || ForceFrontTexture)
            {
                Texture = FrontTexture;
            }

            if (Texture == FrontTexture || Texture == BackTexture || Texture == LadderTexture)
            {
                FlipOnlyPlayer = SpriteEffects.None;
            }

            int X = Convert.ToInt32(Position.X);
            int Y = Convert.ToInt32(Position.Y);
            // The invulnerability timer counts down here, once per drawn frame while not paused,
            // and returns the state to No at 0.
            if (Invulnerable != EInvulnerable.No && !Globals.GamePaused)
            {
                InvulnerableFrames--;
                if (InvulnerableFrames <= 0)
                {
                    Invulnerable = EInvulnerable.No;
                    InvulnerableFrames = 0;
                }
            }

            Color TextureColor;
            // Invulnerable tint: red after damage or green for the bonus, changing to orange-red
            // or yellow once the count is at or below InvulnerabilityWarningLength. The tint turns
            // black on every 5th count before that point and every 15th count after it.
            if (Invulnerable != EInvulnerable.No && !IsDead)
            {
                if (InvulnerableFrames > Constants.InvulnerabilityWarningLength)
                {
                    if (InvulnerableFrames % 5 == 0)
                    {
                        TextureColor = Color.Black;
                    }
                    else
                    {
                        TextureColor = Invulnerable == EInvulnerable.YesBonus ? Color.LawnGreen : Color.Red;
                    }
                }
                else
                {
                    if (InvulnerableFrames % 15 == 0)
                    {
                        TextureColor = Color.Black;
                    }
                    else
                    {
                        TextureColor = Invulnerable == EInvulnerable.YesBonus ? Color.Yellow : Color.OrangeRed;
                    }
                }
            }
            else
            {
                TextureColor = Color.White;
            }

            // Sheets are divided into 40-pixel-wide frames, so a 200-pixel-wide sheet has 5.
            int FramesByAnimation = Texture.Width / 40;

            Rectangle WalkRectangle;
            // Alpha falls with the end-door level in integer math: level 15 gives 255 - 3825 / 30
            // = 255 - 127 = 128, and level 30 gives 0.
            TextureColor.A = (byte)(255 - 255 * UsingEndDoorTransparencyLevel / 30);
            if (Texture == WalkTexture || Texture == LeftSlopeTexture || Texture == RightSlopeTexture)
            {
                // The walk counter advances by twice the speed, rounded, with a minimum of 2, and
                // runs backwards when moving against the facing; with 5 frames and speed 3 it
                // gains 6 per frame, wraps within 0 to 49, and shows frame counter / 10.
                if (HorizontalVelocity != 0 && !Globals.GamePaused)
                {
                    int dir = 1;
                    if ((HorizontalVelocity > 0 && !LookingRight) || (HorizontalVelocity < 0 && LookingRight))
                    {
                        dir = -1;
                    }
                    if (Convert.ToInt32(System.Math.Abs(HorizontalVelocity) * 2) < 2)
                    {
                        WalkAnimation += 2 * dir;
                    }
                    else
                    {
                        WalkAnimation += Convert.ToInt32(System.Math.Abs(HorizontalVelocity) * 2) * dir;
                    }
                    if (WalkAnimation >= FramesByAnimation * 10)
                    {
                        WalkAnimation -= FramesByAnimation * 10;
                    }
                    if (WalkAnimation < 0)
                    {
                        WalkAnimation += FramesByAnimation * 10;
                    }
                }
                WalkRectangle = new Rectangle(Texture.Width / FramesByAnimation * (WalkAnimation / 10), 0, Texture.Width / FramesByAnimation, Texture.Height);
            }
            else if (Texture == LadderTexture)
            {
                if (!Globals.GamePaused)
                {
                    // On the first climbing frame the counter starts at 0 when moving up and 10
                    // otherwise; every 4th global animation frame it moves by half the pixels
                    // climbed, wraps to the sheet's frame count, and plays the ladder sound on
                    // reaching frame 5 or 11.
                    if (!WasUsingLadder)
                    {
                        if (Rectangle.Y - PreviousRectangle.Y < 0)
                        {
                            LadderAnimation = 0;
                        }
                        else
                        {
                            LadderAnimation = 10;
                        }
                    }
                    int lastLadderAnimation = LadderAnimation;
                    if (Globals.FrameNumberForAnimation % 4 == 0)
                    {
                        LadderAnimation += (Rectangle.Y - PreviousRectangle.Y) / 2;
                    }
                    if (LadderAnimation >= FramesByAnimation)
                    {
                        LadderAnimation = 0;
                    }
                    if (LadderAnimation < 0)
                    {
                        LadderAnimation = FramesByAnimation - 1;
                    }
                    if (LadderAnimation != lastLadderAnimation && (LadderAnimation == 5 || LadderAnimation == 11))
                    {
                        Sounds.PlayInRectangle(Sounds.Ladder, Rectangle);
                    }
                }
                WalkRectangle = new Rectangle(Texture.Width / FramesByAnimation * LadderAnimation, 0, Texture.Width / FramesByAnimation, Texture.Height);
            }
            else
            {
                WalkRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);
            }

            SpriteBatch.Draw(
                    Texture,
                    new Vector2(X - CameraX, Y - CameraY) - ImageOffset,
                    WalkRectangle,
                    TextureColor,
                    0,
                    new Vector2(0, 0),
                    1.0f,
                    FlipOnlyPlayer,
                    Depth
            );

            // The laser overlay is drawn one DEPTHINCREMENT on one side of the body when flipped
            // or facing front, and on the other side otherwise.
            float DepthLaser = Depth + (FlipOnlyPlayer == SpriteEffects.FlipHorizontally || Texture == FrontTexture ? Constants.DEPTHINCREMENT : -Constants.DEPTHINCREMENT);

            Texture2D ShowLaser;
            // The overlay matches the view: front or back images for those views and the ladder,
            // otherwise the side image, armed once the laser is collected.
            if (Texture == FrontTexture)
            {
                ShowLaser = FrontLaserTexture;
            }
            else if (Texture == BackTexture || Texture == LadderTexture)
            {
                ShowLaser = BackLaserTexture;
            }
            else
            {
                ShowLaser = HasLaser ? LaserArmedTexture : LaserTexture;
            }
            SpriteBatch.Draw(
                    ShowLaser,
                    new Vector2(X - CameraX, Y - CameraY) - ImageOffset,
                    new Rectangle(0, 0, ShowLaser.Width, ShowLaser.Height),
                    TextureColor,
                    0,
                    new Vector2(0, 0),
                    1.0f,
                    FlipOnlyPlayer,
                    DepthLaser
            );

            // Player only, once the bulb is collected: the front bulb over every image except back
            // and ladder, the back bulb on the ladder, and none with the back image.
            if (Globals.HasLightBulb && !IsBadRobot)
            {
                float DepthLightBulb = Depth - Constants.DEPTHINCREMENT;
                Texture2D ShowLightBulb = null;
                if (Texture != BackTexture && Texture != LadderTexture)
                {
                    ShowLightBulb = LightBulbTexture;
                }
                else if (Texture == LadderTexture)
                {
                    ShowLightBulb = LightBulbBackTexture;
                }
                if (ShowLightBulb != null)
                {
                    SpriteBatch.Draw(
                        ShowLightBulb,
                        new Vector2(X - CameraX, Y - CameraY) - ImageOffset,
                        new Rectangle(0, 0, ShowLightBulb.Width, ShowLightBulb.Height),
                        TextureColor,
                        0,
                        new Vector2(0, 0),
                        1.0f,
                        FlipOnlyPlayer,
                        DepthLightBulb
                );
                }
            }
        }

        /// <summary>
        /// Runs once; later calls return immediately. Zeroing Batteries, the upward speed of -15
        /// and the topmost depth set up the death fall that Update plays out in its IsDead branch;
        /// the bad robot scores points, and the player hides the info panel and vibrates.
        /// </summary>
        public void Kill()
        {
            if (IsDead)
            {
                return;
            }

            if (IsBadRobot)
            {
                Globals.GetPointsForBadRobot();
            }

            if (!IsBadRobot)
            {
                InfoPanel.Hide();
            }

            Batteries = 0;
            IsDead = true;
            HorizontalVelocity = 0;
            VerticalVelocity = -15;
            Depth = Constants.DEPTHGAMETOPMOST;
            Sounds.PlayInRectangle(Sounds.RobotKill, Rectangle);
            if (!IsBadRobot)
            {
                Vibration.CreateKillVibration();
            }
        }
    }
}
