// Stand-in for the player's game pad on machines that have none: attaches an SDL virtual game
// controller to the SDL that MonoGame has loaded, which MonoGame then reports as the pad of
// PlayerIndex.One. Tests press and release its buttons and read its motors; the game itself never
// uses this class.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace ZenleMex.Stubs
{
    public static class VirtualGamePad
    {
        const string SdlLibrary = "libSDL2-2.0.so.0";

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDescription
        {
            public ushort Version, Type, AxisCount, ButtonCount, HatCount, VendorId, ProductId, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
        }

        [DllImport(SdlLibrary)] static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDescription description);
        [DllImport(SdlLibrary)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SdlLibrary)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SdlLibrary)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int RumbleCallback(IntPtr userData, ushort lowFrequency, ushort highFrequency);

        static IntPtr Joystick;
        static readonly RumbleCallback OnRumble = (userData, low, high) => { LowFrequencyRumble = low; HighFrequencyRumble = high; return 0; };

        /// <summary>The motor speeds the game last set, 0 to 65535.</summary>
        public static ushort LowFrequencyRumble, HighFrequencyRumble;

        /// <summary>Attaches the pad once; call after the game's SDL is up (after Initialize).</summary>
        public static void Attach()
        {
            if (Joystick != IntPtr.Zero)
                return;
            var description = new VirtualJoystickDescription
            {
                Version = 1, Type = 1, AxisCount = 6, ButtonCount = 15,
                ButtonMask = (1u << 15) - 1, AxisMask = (1u << 6) - 1,
                Rumble = Marshal.GetFunctionPointerForDelegate(OnRumble)
            };
            int index = SDL_JoystickAttachVirtualEx(ref description);
            if (index < 0)
                throw new InvalidOperationException("SDL refused the virtual game controller");
            Joystick = SDL_JoystickOpen(index);
        }

        /// <summary>Presses or releases a button; seen from the next frame on.</summary>
        public static void Set(Buttons button, bool pressed)
        {
            SDL_JoystickSetVirtualButton(Joystick, SdlButton(button), (byte)(pressed ? 1 : 0));
        }

        /// <summary>The left stick, each axis from -1 to 1, with Y up as in XNA.</summary>
        public static void SetLeftStick(float x, float y)
        {
            SDL_JoystickSetVirtualAxis(Joystick, 0, (short)(Math.Clamp(x, -1, 1) * short.MaxValue));
            SDL_JoystickSetVirtualAxis(Joystick, 1, (short)(-Math.Clamp(y, -1, 1) * short.MaxValue));
        }

        static int SdlButton(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return 0;
                case Buttons.B: return 1;
                case Buttons.X: return 2;
                case Buttons.Y: return 3;
                case Buttons.Back: return 4;
                case Buttons.Start: return 6;
                case Buttons.DPadUp: return 11;
                case Buttons.DPadDown: return 12;
                case Buttons.DPadLeft: return 13;
                case Buttons.DPadRight: return 14;
                default: throw new ArgumentException("no virtual button for " + button);
            }
        }
    }
}
