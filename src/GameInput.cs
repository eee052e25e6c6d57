/*
 * Turns gamepad state into the game's SInputState, and saves or loads a recorded sequence of such
 * states. On each call GetPressedState polls all four player indices, ORs their buttons and stick
 * directions into one state, drops opposing directions and derives the combined menu flags. It
 * also tracks which pad was used last and whether that pad is still connected.
 * ReadRecordedInputState and WriteRecordedInputState share the static RecordedInputState list and
 * a GZip-compressed binary format whose field order must stay identical in both.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO.Compression;

namespace ZenleMex
{
    class GameInput
    {
        /// <summary>
        /// Set to the last pad, in index order, that showed any input during a call; it stays
        /// unchanged across calls with no input.
        /// </summary>
        public static PlayerIndex LastUsedPlayerIndex = PlayerIndex.One;
        public static bool LastUsedPlayerIndexIsConnected = true;
        /// <summary>
        /// Shared by both methods: the reader fills it from disk, and the writer saves whatever it
        /// holds when called.
        /// </summary>
        public static List<SInputState> RecordedInputState = new List<SInputState>();
        public static int RecordedInputStatePlayingIndex;


        public static SInputState GetPressedState()
        {


            SInputState CurrentPressedInputState = new SInputState();
            GamePadState CurrentGamePadState;

            {
                // Inputs from all pads are merged, so two controllers pressing different buttons
                // produce a state with both set; a later pad only wins for HorizontalVelocity.
                for (PlayerIndex MyPlayerIndex = PlayerIndex.One; (int)MyPlayerIndex <= 3; MyPlayerIndex = (PlayerIndex)((int)MyPlayerIndex + 1))
                {

                    CurrentGamePadState = GamePad.GetState(MyPlayerIndex);

                    // Read before the guitar filter and before this pad can claim
                    // LastUsedPlayerIndex. If a higher pad takes over during this call, the flag
                    // still reflects the previous pad until the next call.
                    if (MyPlayerIndex == LastUsedPlayerIndex)
                        LastUsedPlayerIndexIsConnected = CurrentGamePadState.IsConnected;

                    if (GamePad.GetCapabilities(MyPlayerIndex).GamePadType != GamePadType.Guitar
                        && GamePad.GetCapabilities(MyPlayerIndex).GamePadType != GamePadType.AlternateGuitar)
                    {


                        if (CurrentGamePadState.ThumbSticks.Left.X != 0)
                        {
                            // Scales the stick's -1..1 X to -6..6, rounding to nearest with ties
                            // to even: an X of 0.3 gives 1.8, so 2, and an X of 0.25 gives 1.5,
                            // also 2.
                            CurrentPressedInputState.HorizontalVelocity = Convert.ToInt32(6 * CurrentGamePadState.ThumbSticks.Left.X);
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        // Digital directions need more than half deflection, so a small tilt moves
                        // at a low HorizontalVelocity without setting Left or Right.
                        if (CurrentGamePadState.ThumbSticks.Left.X > 0.5)
                        {
                            CurrentPressedInputState.Right = true;
                            CurrentPressedInputState.MenuRight = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.ThumbSticks.Left.X < -0.5)
                        {
                            CurrentPressedInputState.Left = true;
                            CurrentPressedInputState.MenuLeft = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.ThumbSticks.Left.Y > 0.5)
                        {
                            CurrentPressedInputState.Up = true;
                            CurrentPressedInputState.MenuUp = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.ThumbSticks.Left.Y < -0.5)
                        {
                            CurrentPressedInputState.Down = true;
                            CurrentPressedInputState.MenuDown = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        // The D-pad only sets menu flags, never the movement flags Up, Down, Left
                        // or Right.
                        if (CurrentGamePadState.DPad.Right == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuRight = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.DPad.Left == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuLeft = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.DPad.Up == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuUp = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.DPad.Down == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuDown = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.Buttons.A == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.Jump = true;
                            CurrentPressedInputState.MenuA = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.Buttons.X == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.Fire = true;
                            CurrentPressedInputState.MenuX = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.Buttons.B == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.Use = true;
                            CurrentPressedInputState.MenuB = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.Buttons.Start == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuStart = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }
                        if (CurrentGamePadState.Buttons.Back == ButtonState.Pressed)
                        {
                            CurrentPressedInputState.MenuBack = true;
                            LastUsedPlayerIndex = MyPlayerIndex;
                        }


                    }
                }
            }

            // Opposite directions cancel, for example when one pad is held left and another right.
            // HorizontalVelocity is zeroed only for the Left/Right pair.
            if (CurrentPressedInputState.Left && CurrentPressedInputState.Right)
            {
                CurrentPressedInputState.Left = false;
                CurrentPressedInputState.Right = false;
                CurrentPressedInputState.HorizontalVelocity = 0;
            }
            if (CurrentPressedInputState.Up && CurrentPressedInputState.Down)
            {
                CurrentPressedInputState.Up = false;
                CurrentPressedInputState.Down = false;
            }
            if (CurrentPressedInputState.MenuLeft && CurrentPressedInputState.MenuRight)
            {
                CurrentPressedInputState.MenuLeft = false;
                CurrentPressedInputState.MenuRight = false;
            }
            if (CurrentPressedInputState.MenuUp && CurrentPressedInputState.MenuDown)
            {
                CurrentPressedInputState.MenuUp = false;
                CurrentPressedInputState.MenuDown = false;
            }

            if (CurrentPressedInputState.MenuB || CurrentPressedInputState.MenuBack)
                CurrentPressedInputState.MenuBOrBack = true;

            // Callers can test one flag to catch either button of each pair.
            if (CurrentPressedInputState.MenuA || CurrentPressedInputState.MenuStart)
                CurrentPressedInputState.MenuAOrStart = true;


            // Evaluated after the cancellations, so a state whose only menu input was two opposite
            // directions does not count as a press.
            if (CurrentPressedInputState.MenuUp ||
                CurrentPressedInputState.MenuDown ||
                CurrentPressedInputState.MenuLeft ||
                CurrentPressedInputState.MenuRight ||
                CurrentPressedInputState.MenuA ||
                CurrentPressedInputState.MenuB ||
                CurrentPressedInputState.MenuX ||
                CurrentPressedInputState.MenuStart ||
                CurrentPressedInputState.MenuBack)
                CurrentPressedInputState.AnyMenuPressed = true;


            return CurrentPressedInputState;
        }




        /// <summary>
        /// Empties RecordedInputState first, so a missing file leaves no recording. In that case
        /// RecordedInputStatePlayingIndex keeps its old value, because the reset below is skipped.
        /// </summary>
        public static void ReadRecordedInputState()
        {
            RecordedInputState = new List<SInputState>();

            String MyFileName = System.IO.Path.Combine(Constants.LevelsDirectory, Constants.RecordedInputStateFileName);
            if (!System.IO.File.Exists(MyFileName))
                return;


            using (GZipStream MyGZipStream = new GZipStream(File.OpenRead(MyFileName), System.IO.Compression.CompressionMode.Decompress))
            {
                using (BinaryReader MyReader = new BinaryReader(MyGZipStream))
                {
                    // Each record holds Up, Down, Left and Right as booleans, HorizontalVelocity
                    // as a single, then Jump, Use and Fire; menu flags are not stored. A count
                    // larger than the records in the file ends in an EndOfStreamException from the
                    // reader.
                    int MyCount = MyReader.ReadInt32();

                    for (int MyInt = 0; MyInt < MyCount; MyInt++)
                    {
                        SInputState NewState = new SInputState();

                        NewState.Up = MyReader.ReadBoolean();
                        NewState.Down = MyReader.ReadBoolean();
                        NewState.Left = MyReader.ReadBoolean();
                        NewState.Right = MyReader.ReadBoolean();

                        NewState.HorizontalVelocity = MyReader.ReadSingle();
                        NewState.Jump = MyReader.ReadBoolean();
                        NewState.Use = MyReader.ReadBoolean();
                        NewState.Fire = MyReader.ReadBoolean();

                        RecordedInputState.Add(NewState);

                    }



                    MyReader.Close();
                }
            }


           

            RecordedInputStatePlayingIndex = 0;

        }




        /// <summary>
        /// Serialises the whole list into memory first, then compresses it into the file in a
        /// single write.
        /// </summary>
        public static void WriteRecordedInputState()
        {

            MemoryStream MyMemoryStream = new MemoryStream();
            BinaryWriter MyWriter = new BinaryWriter(MyMemoryStream);





            MyWriter.Write(RecordedInputState.Count);

            foreach (SInputState MyRecordedInputState in RecordedInputState)
            {
                MyWriter.Write(MyRecordedInputState.Up);
                MyWriter.Write(MyRecordedInputState.Down);
                MyWriter.Write(MyRecordedInputState.Left);
                MyWriter.Write(MyRecordedInputState.Right);
                MyWriter.Write(MyRecordedInputState.HorizontalVelocity);
                MyWriter.Write(MyRecordedInputState.Jump);
                MyWriter.Write(MyRecordedInputState.Use);
                MyWriter.Write(MyRecordedInputState.Fire);

            }


            // The file goes next to the path in Globals.TestLevelMode, not into
            // Constants.LevelsDirectory where ReadRecordedInputState looks. File.Create overwrites
            // any existing file.
            String MyFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Globals.TestLevelMode)), Constants.RecordedInputStateFileName);

            FileStream MyFileStream = System.IO.File.Create(MyFilename);
            GZipStream MyGZipStream = new GZipStream(MyFileStream, CompressionMode.Compress);
            MyGZipStream.Write(MyMemoryStream.ToArray(), 0, (int)MyMemoryStream.Length);



            MyWriter.Close();
            // Closing the GZipStream writes the remaining compressed data and also closes the
            // FileStream it wraps.
            MyGZipStream.Close();
            MyMemoryStream.Dispose();
            MyGZipStream.Dispose();
        }
    }

}
