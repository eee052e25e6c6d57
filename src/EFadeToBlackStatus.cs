/*
 * Three fade-to-black states: fading in, fading out, or inactive.
 */
namespace ZenleMex
{
    public enum EFadeToBlackStatus
    {
        FadeIn,
        FadeOut,
        Inactive
    }
}
