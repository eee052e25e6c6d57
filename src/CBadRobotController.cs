/*
 * Decides, once per frame, the simulated controller input for the opposing robot. Update rolls
 * random numbers to flip its walking direction, jump or fire, and keeps it between two horizontal
 * pixel bounds. It returns an SInputState, which stays empty while Globals.Robot is dead.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ZenleMex
{
    public class CBadRobotController

    {
        private bool GoRight = false;
        private int RandomFramesBetweenShots;
        private readonly int BadRobotMinX = Globals.Block2PixelX(23) + (int)CRobot.ImageOffset.X;
        private readonly int BadRobotMaxX = Globals.Block2PixelX(29);
        /// <summary>
        /// Counts down once per Update call while the player robot is alive, so no shot is fired
        /// during the first 180 such calls.
        /// </summary>
        private int WaitFramesBeforeShooting = 180;


        public CBadRobotController(int RandomFramesBetweenShots)
        {
            this.RandomFramesBetweenShots = RandomFramesBetweenShots;

        }

        public SInputState Update()
        {
            SInputState InputState = new SInputState(); 
            
            if (Globals.Robot.IsDead)
                return InputState;

            int RxMove =  Globals.Random.Next(0, 60);
            // Next excludes the upper bound, so a RandomFramesBetweenShots of 120 fires on about
            // one frame in 120, and a value of 1 fires on every frame once the wait is over.
            int RxShot = Globals.Random.Next(0, RandomFramesBetweenShots);

            if (RxShot == 0 && WaitFramesBeforeShooting <= 0)
                InputState.Fire = true;

            if (RxMove == 15 || RxMove == 16)
            {
                if (Globals.BadRobot.VerticalVelocity >= 0)
                    GoRight = !GoRight;
            }

            if (RxMove == 0 && Globals.BadRobot.VerticalVelocity == 0)
                InputState.Jump = true;

            // While VerticalVelocity is negative, Jump stays held on 59 of 60 rolls; an RxMove of
            // 1 releases it.
            if (Globals.BadRobot.VerticalVelocity < 0)
            {
                if (RxMove != 1)
                    InputState.Jump = true;
            }

            // The 60-pixel margins stop walking just inside the bounds, and no velocity is set
            // once the robot has passed the margin on its walking side.
            if (GoRight && Globals.BadRobot.Position.X < BadRobotMaxX - 60)
                InputState.HorizontalVelocity = 5;
            else if (!GoRight && Globals.BadRobot.Position.X > BadRobotMinX + 60)
                InputState.HorizontalVelocity = -5;

            if (WaitFramesBeforeShooting > 0)
                WaitFramesBeforeShooting--;

            // Checked last so it overrides the roll: past BadRobotMaxX the robot is always sent
            // left.
            if (Globals.BadRobot.Rectangle.X > BadRobotMaxX)
            {
                InputState.HorizontalVelocity = -5;
                GoRight = false;

            }
            return InputState;


        }
       
    }

}
