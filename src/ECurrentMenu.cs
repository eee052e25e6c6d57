/*
 * Names the screen currently active, from None and bottom-bar-only through menus, trial ads,
 * in-game, level-end and game-end screens.
 */
namespace ZenleMex
{
    public enum ECurrentMenu
    {
        None,
        OnlyBottomBar,
        Main,
        SavedGames,
        ResetSavedGame,
        HighScores,
        Options,
        LevelSelector,
        Credits,
        DemoAdBeforePlaying,
        DemoAdBeforeExit,
        DemoAdAfterDemoLevelCompleted,
        DemoAdForHighScores,
        InGame,
        InGameExit,
        LevelCompleted,
        GameOver,
        GameCompleted,
        LevelIntroScreen
    }
}
