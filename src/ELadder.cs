/*
 * Whether a ladder is present, and if so on the left or the right.
 */
namespace ZenleMex
{
    public enum ELadder
    {
        No,
        LadderLeft,
        LadderRight
    }
}
