/*
 * One snapshot of input as flags: gameplay actions, a horizontal velocity, and menu presses. Some
 * flags are combined: A or Start, B or Back, and any menu button. As a struct it is copied on
 * assignment, so a copy does not see later changes.
 */
namespace ZenleMex
{
    public struct SInputState
    {
        public bool Up;
        public bool Down;
        public bool Left;
        public bool Right;
        public bool Jump;
        public bool Fire;
        public bool Use;
        public float HorizontalVelocity;

        public bool MenuUp;
        public bool MenuDown;
        public bool MenuLeft;
        public bool MenuRight;
        public bool MenuA;
        public bool MenuB;
        public bool MenuX;
        public bool MenuStart;
        public bool MenuBack;
        public bool MenuAOrStart;
        public bool MenuBOrBack;
        public bool AnyMenuPressed;
    }
}
