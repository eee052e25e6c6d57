/*
 * Action to take once an in-game fade to black ends: none, door, or death.
 */
namespace ZenleMex
{
    public enum EInGameFadeToBlackActionAfter
    {
        None,
        GoToDoor,
        Dead
    }
}
