/*
 * Three section colours: brown, blue and red.
 */
namespace ZenleMex
{
    public enum ESectionColor
    {
        Brown,
        Blue,
        Red        
    }
}
