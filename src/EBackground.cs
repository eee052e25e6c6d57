/*
 * Ten background styles, each a brick or cloud base with no overlay, beams, horizontal or vertical
 * beams, or meccano.
 */
namespace ZenleMex
{
    public enum EBackground
    {
        Bricks,
        BricksAndBeams,
        BricksAndBeamsHorizontal,
        BricksAndBeamsVertical,
        BricksAndMeccano,
        Clouds,
        CloudsAndBeams,
        CloudsAndBeamsHorizontal,
        CloudsAndBeamsVertical,
        CloudsAndMeccano
    }
}
