/*
 * Song keys; None has no track and the others are mapped to loaded songs by Songs.LoadSongs.
 */
namespace ZenleMex
{
    public enum EGameSong
    {
        None,
        Title,
        Underground_RockPop,
        Nature_Ambient,
        Meccano_Chillout,
        FinalAndBoss_TechnoTrance
    }
}
