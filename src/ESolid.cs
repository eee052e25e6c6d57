/*
 * How solid a block is: fully, not at all, top only, or one of eight slope shapes.
 */
namespace ZenleMex
{
    public enum ESolid
    {
        Yes,
        No,
        OnlyTop,
        SlopeLeft1,
        SlopeLeft2,
        SlopeRight1,
        SlopeRight2,
        SlopeTopLeft1,
        SlopeTopLeft2,
        SlopeTopRight1,
        SlopeTopRight2
    }
}
