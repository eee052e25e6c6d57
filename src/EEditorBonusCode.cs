/*
 * Bonus item codes: None is 0 and the others run from 100000 in steps of 10.
 */
namespace ZenleMex
{
    public enum EEditorBonusCode
    {
        None = 0,
        BonusChip = 100000,
        BonusChipX10 = 100010,
        BonusBattery = 100020,
        BonusLives = 100030,
        BonusInvulnerability = 100040,
        BonusLaser = 100050,
        BonusLightBulb = 100060
    }
}
