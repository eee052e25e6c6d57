/*
 * Plays the end-of-game cutscene as a state machine: each call to Update runs the one stage chosen
 * by Step, and every stage that finishes moves Step on by exactly one. First
 * RobotController.HorizontalVelocity is held at 1 until Globals.Robot's centre X reaches 599. Then
 * six vehicles come in one at a time, alternately from the left and right edges. Each stops at a
 * set block column while the robot turns to face the side the next one comes from. Pauses are
 * counted in Update calls in FramesCounter, which is reset to 0 whenever a pause ends. The last
 * stage opens the game-completed menu, and later calls do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace ZenleMex
{
    public class CEndSequenceController
    {        
        /// <summary>
        /// Current stage index, starting at 0. After stage 34 it becomes 35, which no case handles,
        /// so the sequence runs only once per instance.
        /// </summary>
        private int Step;
        /// <summary>
        /// Counts Update calls inside the pause stages. Each pause sets it back to 0 when it ends,
        /// so the next pause counts from zero.
        /// </summary>
        private int FramesCounter;
        /// <summary>
        /// Most recently spawned vehicle, which the arrival stages poll. Each spawn overwrites it,
        /// but earlier vehicles stay in Globals.LevelSprites.
        /// </summary>
        private CGameSprite CurrentSprite;

        /// <summary>
        /// Only HorizontalVelocity is written here: 1 while the robot is short of X 599, then 0.
        /// Because SInputState is a struct, the assignments change this field in place.
        /// </summary>
        public SInputState RobotController = new SInputState();
        
        /// <summary>
        /// Nothing to set up: Step and FramesCounter start at 0 and CurrentSprite at null, so the
        /// first Update runs stage 0.
        /// </summary>
        public CEndSequenceController()
        {

        }

        /// <summary>
        /// Sets index 3 of the first dimension of Globals.LevelBlocks to null for every x in
        /// 0..LevelWidth-1 and y in 0..LevelHeight-1, leaving every other index untouched. It runs
        /// once, in stage 4, just before the first vehicle is spawned.
        /// </summary>
        private void RemoveCollisionBlocks()
        {
            for (int x = 0; x < Globals.LevelWidth; x++)
            {
                for (int y = 0; y < Globals.LevelHeight; y++)
                {
                    Globals.LevelBlocks[3, x, y] = null;
                }
            }
        }

        /// <summary>
        /// Runs at most one stage per call. Flag-only stages take one call, pause stages take 120
        /// or 60 calls, and movement stages repeat until a position test passes.
        /// </summary>
        public void Update()
        {
            switch (this.Step)
            {
                case 0:
                    // Velocity stays 1 while the centre is below 599; for example centre 598 keeps
                    // moving, and the first call that sees 599 or more stops and moves on.
                    if (Globals.Robot.Rectangle.Center.X < 599)
                    {
                        RobotController.HorizontalVelocity = 1f;
                    }
                    else
                    {
                        RobotController.HorizontalVelocity = 0f;
                        // Front-facing texture is forced until stage 2 clears it, and again from
                        // stage 32 to the end.
                        Globals.Robot.ForceFrontTexture = true;
                        Step++;
                    };
                    break;

                case 1:
                    FramesCounter++;
                    // Counter goes 1, 2, ..., 120; on the 120th call it resets and the stage ends,
                    // so this pause lasts exactly 120 calls. Stage 3 and the later 60-call pauses
                    // follow the same pattern.
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 2:
                    Globals.Robot.ForceFrontTexture = false;
                    // Facing left, toward the edge the first tank comes in from.
                    Globals.Robot.LookingRight = false;
                    Step++;
                    break;

                case 3:
                    FramesCounter++;
                    if (FramesCounter >= 60)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 4:
                    RemoveCollisionBlocks();
                    // All later settings apply to the object Clone returns, cast to CGameSprite,
                    // which is then added to the level's sprite list.
                    CurrentSprite = (CGameSprite) GameElements.GetGameSpriteByCode(ESpriteCode.Tank).Clone();
                    // Bottom edge placed at Block2PixelY(12): top = that value minus the sprite's
                    // height.
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(12) - CurrentSprite.Rectangle.Height;
                    // Right edge at pixel 0, so the tank starts wholly left of the level.
                    CurrentSprite.Rectangle.X = -CurrentSprite.Rectangle.Width;
                    CurrentSprite.HorizontalVelocity = 1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    Step++;
                    break;

                case 5:
                    // Arrival is tested on X minus ImageOffset.X. The sprite is not snapped to the
                    // target, so it stops wherever it is on the first call that passes.
                    if (CurrentSprite.Rectangle.X - CurrentSprite.ImageOffset.X >= Globals.Block2PixelX(11))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 6:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 7:
                    // Turns right, toward the edge the submarine comes in from.
                    Globals.Robot.LookingRight = true;
                    Step++;
                    break;

                case 8:
                    // Does nothing but advance, adding one extra call before the submarine spawns.
                    Step++;
                    break;

                case 9:
                    CurrentSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.Submarine).Clone();
                    // Unlike the tank, ImageOffset.Y is added to row 12's pixel Y rather than the
                    // height subtracted. The (int) cast drops any fraction of the offset.
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(12) + (int) CurrentSprite.ImageOffset.Y;
                    // Two blocks past the level width, so it starts offscreen right.
                    CurrentSprite.Rectangle.X = Globals.Block2PixelX(Globals.LevelWidth + 2);
                    CurrentSprite.HorizontalVelocity = -1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    // Separate clone tied to the submarine through SourceSprite. It goes into the
                    // illumination list, not LevelSprites, and no field keeps it.
                    CGameSprite Light = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.SubmarineLight).Clone();
                    Light.SourceSprite = CurrentSprite;
                    Globals.LevelIlluminationSprites.Add(Light);
                    Step++;
                    break;    

                case 10:
                    // Moving left, so the test is <=: it stops once X minus ImageOffset.X reaches
                    // column 25's pixel X or less.
                    if (CurrentSprite.Rectangle.X - CurrentSprite.ImageOffset.X <= Globals.Block2PixelX(25))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 11:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 12:
                    Globals.Robot.LookingRight = false;
                    Step++;
                    break;

                case 13:
                    FramesCounter++;
                    if (FramesCounter >= 60)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 14:
                    CurrentSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.SpikesTank).Clone();
                    // Bottom edge on row 5, the same placement rule as the first tank, one level
                    // higher up.
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(5) - CurrentSprite.Rectangle.Height;
                    CurrentSprite.Rectangle.X = -CurrentSprite.Rectangle.Width;
                    CurrentSprite.HorizontalVelocity = 1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    Step++;
                    break;

                case 15:
                    // Unlike the other arrival tests, this subtracts a fixed 2 instead of
                    // ImageOffset.X before comparing with column 5.
                    if (CurrentSprite.Rectangle.X - 2 >= Globals.Block2PixelX(5))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 16:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 17:
                    Globals.Robot.LookingRight = true;
                    Step++;
                    break;

                case 18:
                    FramesCounter++;
                    if (FramesCounter >= 60)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 19:
                    CurrentSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.ShooterTank).Clone();
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(5) - CurrentSprite.Rectangle.Height;
                    // Starts at the pixel X of column LevelWidth, one column nearer than the
                    // submarine's LevelWidth + 2.
                    CurrentSprite.Rectangle.X = Globals.Block2PixelX(Globals.LevelWidth);
                    CurrentSprite.HorizontalVelocity = -1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    Step++;
                    break;

                case 20:
                    // Stops at column 24 using the same <= test as the submarine.
                    if (CurrentSprite.Rectangle.X - CurrentSprite.ImageOffset.X <= Globals.Block2PixelX(24))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 21:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 22:
                    Globals.Robot.LookingRight = false;
                    Step++;
                    break;

                case 23:
                    FramesCounter++;
                    if (FramesCounter >= 60)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 24:
                    CurrentSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.HelicopterYellow).Clone();
                    // Placed at row 1 plus ImageOffset.Y, the same rule as the submarine.
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(1) + (int) CurrentSprite.ImageOffset.Y;
                    CurrentSprite.Rectangle.X = -CurrentSprite.Rectangle.Width;
                    CurrentSprite.HorizontalVelocity = 1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    Step++;
                    break;

                case 25:
                    // Comes from the left, so the test is >=, against column 8.
                    if (CurrentSprite.Rectangle.X - CurrentSprite.ImageOffset.X >= Globals.Block2PixelX(8))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 26:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 27:
                    Globals.Robot.LookingRight = true;
                    Step++;
                    break;

                case 28:
                    FramesCounter++;
                    if (FramesCounter >= 60)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 29:
                    CurrentSprite = (CGameSprite)GameElements.GetGameSpriteByCode(ESpriteCode.HelicopterRed).Clone();
                    CurrentSprite.Rectangle.Y = Globals.Block2PixelY(1) + (int) CurrentSprite.ImageOffset.Y;
                    // Enters from the right at column LevelWidth like the shooter tank, then stops
                    // at column 20 in stage 30.
                    CurrentSprite.Rectangle.X = Globals.Block2PixelX(Globals.LevelWidth);
                    CurrentSprite.HorizontalVelocity = -1f;
                    CurrentSprite.IgnoreLeftAndRightSafeArea = true;
                    Globals.LevelSprites.Add(CurrentSprite);
                    Step++;
                    break;

                case 30:
                    if (CurrentSprite.Rectangle.X - CurrentSprite.ImageOffset.X <= Globals.Block2PixelX(20))
                    {
                        CurrentSprite.HorizontalVelocity = 0f;
                        Step++;
                    };
                    break;

                case 31:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                    };
                    break;

                case 32:
                    // Faces front again after the last vehicle has stopped, then waits 120 calls
                    // before the menu.
                    Globals.Robot.ForceFrontTexture = true;
                    Step++;
                    break;

                case 33:
                    FramesCounter++;
                    if (FramesCounter >= 120)
                    {
                        FramesCounter = 0;
                        Step++;
                        
                    };
                    break;

                case 34:
                    // Called once only: Step then becomes 35, which no case matches.
                    Globals.GameMenu.LoadGameCompletedMenu();
                    Step++;
                    break;

            }
        }
    }
}
