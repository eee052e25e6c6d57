/*
 * Runs timed gamepad rumbles: a create call starts the motors on the last used pad and sets a
 * frame countdown, and Update, called once per frame, stops them when the count hits zero.
 */
namespace ZenleMex
{
    static class Vibration
    {
        /// <summary>
        /// A value of -1 means idle, and Update stops counting there.
        /// </summary>
        private static int FramesRemaining = -1;

        private static Microsoft.Xna.Framework.PlayerIndex UsedPlayerIndex;

        public static void CreateVibration(float LowFrequencyMotor, float HighFrequencyMotor, int FramesLength)
        {
            if (Globals.GameOptions.VibrationEnabled && !Globals.DemoReplayMode)
            {
                FramesRemaining = FramesLength;
                // Storing the index makes the stop reach the same pad even if another pad is used
                // later.
                UsedPlayerIndex = GameInput.LastUsedPlayerIndex;
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(UsedPlayerIndex, LowFrequencyMotor, HighFrequencyMotor);
            }
        }

        public static void Update()
        {
            if (FramesRemaining == 0)
            {
                // without this the controller vibrate forever
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(UsedPlayerIndex, 0, 0);
            }

            // With a length of 15, the sixteenth Update stops the motors and the count then rests
            // at -1.
            if (FramesRemaining >= 0)
                FramesRemaining--;
        }

        public static void CreateKillVibration()
        {
            CreateVibration(1, 0.5f, 60);
        }

        public static void CreateDamageVibration()
        {
            CreateVibration(1, 0, 15);
        }
    }
}
