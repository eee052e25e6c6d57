/*
 * Ten info panel images, one per topic such as bricks, tanks, trampolines, card doors and levers.
 */
namespace ZenleMex
{
    public enum EInfoPanelBitmap
    {
        InfoPanel_Bricks,
        InfoPanel_QuestionBlocks,
        InfoPanel_OnlyTops,
        InfoPanel_HigherJumps,
        InfoPanel_Tanks,
        InfoPanel_100Chips,
        InfoPanel_BlockHoles,
        InfoPanel_Trampolines,
        InfoPanel_CardDoor,
        InfoPanel_Levers
    }
}
