/*
 * Whether invulnerable, and if so whether from damage taken or from a bonus.
 */
namespace ZenleMex
{
    public enum EInvulnerable
    {
        YesDamaged,
        YesBonus,
        No
    }
}
