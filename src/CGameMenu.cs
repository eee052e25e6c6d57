/*
 * Runs every menu screen of the game as one state machine selected by CurrentMenu. Each Load
 * method switches CurrentMenu, rebuilds or clears MenuItems and sets the panel size in block rows
 * and pixels. Update and Draw read those same fields on every frame, so a screen is fully set up
 * only after its Load call has run. Update compares the current input snapshot with the previous
 * one so that most actions fire once per press, and it ignores input while a fade to black is
 * running. Actions that leave a screen usually start a fade and pass a FadeAction handler, and
 * that handler starts, resets or ends the game through Globals.GameInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZenleMex
{
    public class CGameMenu
    {
        /// <summary>
        /// Pixel gap between a button icon and its label. Both DrawButtonWithString and
        /// GetButtonWithStringWidth use it, so measured and drawn widths stay in step.
        /// </summary>
        private const int SeparationBetweenButtonAndText = 10;

        /// <summary>
        /// Items of the current list-style screen, rebuilt by the Load methods. Update indexes this
        /// list with SelectedIndex, so every Load that fills it also leaves SelectedIndex inside
        /// its range. Screens that only show text clear it, and the empty list makes Update skip
        /// the up/down cursor block.
        /// </summary>
        List<SMenuItem> MenuItems = new List<SMenuItem>();
        /// <summary>
        /// MenuItemsBlockY is the number of block rows inside the panel above the first item.
        /// PanelBlockY is recomputed on each Draw. PanelBlockHeight counts block rows and
        /// PanelWidth counts content pixels; Draw adds a 40-pixel margin on each side of
        /// PanelWidth.
        /// </summary>
        int MenuItemsBlockY = 0, PanelBlockY = 0, PanelBlockHeight = 0, PanelWidth = 0;
        Color ShadowColor = new Color(50, 50, 50),
              TextColor = Color.LightBlue,
              TextColor2 = new Color(221, 255, 150),
              TextColorDisabled = Color.Gray,
              PanelColor = new Color(Color.Black, 220);
        /// <summary>
        /// SelectedSavedGameIndex keeps the slot chosen on the saved games screen. It is copied
        /// from SelectedIndex on every update of that screen, and later read by the reset, level
        /// selector and play actions after SelectedIndex has been reused for other lists.
        /// </summary>
        int SelectedIndex = 0, SelectedSavedGameIndex;
        /// <summary>
        /// Comparing the two snapshots gives press edges (held now, not held on the previous
        /// update), so an action does not repeat every frame while a button is held.
        /// </summary>
        SInputState PressedState,
                    PreviousPressedState;
        /// <summary>
        /// MenuBeforeHiding is the screen that demo replay mode brings back after hiding the menu.
        /// MenuBeforeOptions chooses where Back from the options screen goes, either the main menu
        /// or the in-game menu.
        /// </summary>
        public ECurrentMenu MenuBeforeHiding,
                            MenuBeforeOptions,
                            CurrentMenu;

        /// <summary>
        /// Armed by a fresh press on the in-game and exit-confirm screens; the matching action runs
        /// only once that button is released. LoadInGameMenu and LoadInGameExitMenu clear all three
        /// flags.
        /// </summary>
        bool MenuAWaitForRelease, MenuBWaitForRelease, MenuStartWaitForRelease;

        /// <summary>
        /// Counts updates without any menu press while demo replay mode shows a menu. Any menu
        /// press sets it back to zero.
        /// </summary>
        int HideMenuCounter;

        /// <summary>
        /// Number of updates left before a held left or right repeats. The options and level
        /// selector screens count it down by one on each update.
        /// </summary>
        int WaitToRepeatKeyCounter;

        string ResetSavedGameQuestion;

        /// <summary>
        /// World and stage being picked on the level selector. They are written into the saved game
        /// only when the player confirms with A.
        /// </summary>
        int LevelSelectorMenu_World, LevelSelectorMenu_Stage;

        bool GameOverMenuHasNewHighScore;
        bool GameCompletedMenuHasNewHighScore;

        /// <summary>
        /// PauseFrames delays the count-up after the screen opens. TimeCounterFrames is the time
        /// shown, advanced in steps until it reaches the level's frame count. SoundCounterFrames
        /// counts those steps so that the tick sound plays on every third one.
        /// </summary>
        int LevelCompleteMenu_PauseFrames, LevelCompleteMenu_TimeCounterFrames, LevelCompleteMenu_SoundCounterFrames;
        bool LevelCompleteMenu_ContinueDisabled;

        /// <summary>
        /// GameOverOriginalGameData keeps the object that was reset for a new attempt, and
        /// GameOverClonedTemporalGameData keeps the finished game's values for display on the game
        /// over screen.
        /// </summary>
        CGameData GameOverOriginalGameData, GameOverClonedTemporalGameData;

        //Menu Update
        public void Update()
        {
            //Input
            PreviousPressedState = PressedState;
            // Read before any early return below, so PreviousPressedState lags exactly one update
            // behind even while the menu is hidden or a fade is running, and press edges stay
            // correct when input handling resumes.
            PressedState = GameInput.GetPressedState();

            //Demo Replay Mode autostart
            if (Globals.DemoReplayMode)
            {
                // While the menu is hidden, any menu press restores the last screen and arms the
                // long repeat pause. The return stops that same press from also acting as a menu
                // command on this update.
                if (CurrentMenu == ECurrentMenu.None)
                {
                    if (PressedState.AnyMenuPressed)
                    {
                        HideMenuCounter = 0;
                        WaitToRepeatKeyCounter = Constants.WaitToRepeatKeyLongPause;
                        CurrentMenu = MenuBeforeHiding;
                        return;
                    }
                    else { return; }
                }
                else
                {
                    // The limit is HideMenuSeconds times 60 updates. For example, a value of 10
                    // would hide the menu after 600 updates without a menu press.
                    HideMenuCounter++;
                    if (PressedState.AnyMenuPressed) { HideMenuCounter = 0; }
                    if (HideMenuCounter >= Constants.HideMenuSeconds * 60)
                    {
                        // Only the main menu hides itself; every other screen stays up in demo
                        // replay mode however long it sits idle.
                        switch (CurrentMenu)
                        {
                            case ECurrentMenu.Main:
                                MenuBeforeHiding = CurrentMenu;
                                CurrentMenu = ECurrentMenu.None;
                                break;
                        }
                    }
                }
            }

            //Disabled menu
            if (CurrentMenu == ECurrentMenu.None || CurrentMenu == ECurrentMenu.OnlyBottomBar) { return; }

            //Check main menu availability
            if (CurrentMenu == ECurrentMenu.Main) { SetMainMenuDisabledAccordingToIsTrial(); }

            //Is fading?
            if (FadeToBlack.FadeToBlackStatus != EFadeToBlackStatus.Inactive) { return; }

            //Up and down, only with items
            if (MenuItems.Count > 0 &&
                (CurrentMenu == ECurrentMenu.Main ||
                 CurrentMenu == ECurrentMenu.SavedGames ||
                 CurrentMenu == ECurrentMenu.Options ||
                 CurrentMenu == ECurrentMenu.InGame ||
                 CurrentMenu == ECurrentMenu.LevelSelector) &&
                !PressedState.MenuLeft && !PressedState.MenuRight)
            {
                // Vertical movement applies only to list screens, and only while neither left nor
                // right is held, so changing a volume, world or stage value does not also move the
                // cursor. The cursor wraps at both ends of the list.
                if (PressedState.MenuUp && !PreviousPressedState.MenuUp)
                {
                    // Example for the trial main menu, where item 0 is disabled: from index 1, up
                    // gives 0, which is disabled, so it steps to -1 and wraps to the last item
                    // (index 6). Each press steps past one disabled item.
                    SelectedIndex--;
                    if (SelectedIndex < 0) { SelectedIndex = MenuItems.Count - 1; }
                    if (MenuItems[SelectedIndex].Disabled) { SelectedIndex--; }
                    if (SelectedIndex < 0) { SelectedIndex = MenuItems.Count - 1; }
                    Sounds.MenuMove.Play();
                    // Returning here keeps the same update from also acting on A with the newly
                    // selected item.
                    return;
                }
                // Example for the full main menu, where item 2 is disabled: from index 1, down
                // gives 2, which is disabled, so the cursor moves on to 3.
                if (PressedState.MenuDown && !PreviousPressedState.MenuDown)
                {
                    SelectedIndex++;
                    if (SelectedIndex > MenuItems.Count - 1) { SelectedIndex = 0; }
                    if (MenuItems[SelectedIndex].Disabled) { SelectedIndex++; }
                    if (SelectedIndex > MenuItems.Count - 1) { SelectedIndex = 0; }
                    Sounds.MenuMove.Play();
                    return;
                }   
            }

            switch (CurrentMenu)
            {
                /////////////
                case ECurrentMenu.Main:
                    // On the main menu, A runs the handler stored with the selected item, and that
                    // handler usually loads another screen.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { MenuItems[SelectedIndex].Execute(); }                    
                    break;
                /////////////
                case ECurrentMenu.InGame:
                    // These screens act on release, not press. A fresh press arms a flag, and the
                    // action runs on a later update once that button is no longer held. A button
                    // already held when the screen opened gives no fresh edge, so it never arms a
                    // flag. B/Back and Start both resume play.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { MenuAWaitForRelease = true; }
                    if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { MenuBWaitForRelease = true; }
                    if (PressedState.MenuStart && !PreviousPressedState.MenuStart) { MenuStartWaitForRelease = true; }
                    // A is checked first, so if several flags are armed it wins over B and Start.
                    if (MenuAWaitForRelease && !PressedState.MenuA) { MenuItems[SelectedIndex].Execute(); }
                    else if (MenuBWaitForRelease && !PressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); InGameMenu_ContinuePlayingEventHandler(); }
                    else if (MenuStartWaitForRelease && !PressedState.MenuStart) { Sounds.MenuSelect.Play(); InGameMenu_ContinuePlayingEventHandler(); }
                    break;
                /////////////
                case ECurrentMenu.InGameExit:
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { MenuAWaitForRelease = true; }
                    if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { MenuBWaitForRelease = true; }
                    // A confirms leaving: the fade ends in FadeAction_InGameExitCurrentGame, which
                    // puts back the data from before the level. B resumes play instead.
                    if (MenuAWaitForRelease && !PressedState.MenuA) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_InGameExitCurrentGame, false); }
                    else if (MenuBWaitForRelease && !PressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); InGameMenu_ContinuePlayingEventHandler(); }
                    break;
                /////////////
                case ECurrentMenu.SavedGames:
                    // Copied on every update so that it always matches the cursor at the moment a
                    // button is handled.
                    SelectedSavedGameIndex = SelectedIndex;
                    if (PressedState.MenuA && !PreviousPressedState.MenuA)
                    {
                        // With no saved game data loaded, A and X do nothing, while B still
                        // returns to the main menu.
                        if (Globals.SavedGames != null)
                        {
                            Sounds.MenuSelect.Play();
                            // A completed game opens the level selector so the player can choose a
                            // starting level. Any other game fades straight into play from its
                            // saved world and stage.
                            if (Globals.SavedGames[SelectedSavedGameIndex].GameCompleted)
                            {
                                this.LoadLevelSelectorMenu();
                            }
                            else { FadeToBlack.StartFadeIn(FadeAction_PlaySelectedGame, true); }                            
                        }
                    }
                    else if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); this.LoadMainMenu(); }
                    else if (PressedState.MenuX && !PreviousPressedState.MenuX) { if (Globals.SavedGames != null) { Sounds.MenuSelect.Play(); this.LoadResetSavedGameMenu(); } }
                    break;

                case ECurrentMenu.ResetSavedGame:
                    // A replaces the slot with a new CGameData, starts a background save and
                    // reopens the saved games list with the cursor on the same slot. B reopens the
                    // list without changes.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); Globals.SavedGames[SelectedSavedGameIndex] = new CGameData(); Globals.RunInTheBackground(Globals.SaveSavedGames); this.LoadSavedGamesMenu(SelectedSavedGameIndex); }
                    else if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); this.LoadSavedGamesMenu(SelectedSavedGameIndex); }
                    break;
                /////////////
                case ECurrentMenu.Options:
                    // A and B return at once, so the left/right handling below does not also run
                    // on the same update.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { MenuItems[SelectedIndex].Execute(); return; }
                    if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); this.OptionsMenu_BackEventHandler(); return; }

                    // The counter is decremented before the checks below, so a held key repeats on
                    // the update where it reaches zero.
                    if (WaitToRepeatKeyCounter > 0) WaitToRepeatKeyCounter--;

                    switch (this.SelectedIndex)
                    {
                        case 0:
                        case 1:
                            // Example: the first left press lowers one bar and sets the long
                            // pause. While left stays held the counter drops by one each update,
                            // and at zero one more bar is removed and the short pause is set, so
                            // holding keeps repeating at the short rate. Values stay between 0 and
                            // TotalVolumeBars.
                            if (PressedState.MenuLeft)
                            {
                                if (!PreviousPressedState.MenuLeft ||                                    
                                    (PreviousPressedState.MenuLeft && WaitToRepeatKeyCounter == 0))
                                {
                                    WaitToRepeatKeyCounter = !PreviousPressedState.MenuLeft ? Constants.WaitToRepeatKeyLongPause : Constants.WaitToRepeatKeyShortPause;
                                    if (this.SelectedIndex == 0 && Globals.GameOptions.SoundVolumeBars > 0) { Globals.GameOptions.SoundVolumeBars--; Sounds.MenuMove.Play(); }
                                    if (this.SelectedIndex == 1 && Globals.GameOptions.MusicVolumeBars > 0) { Globals.GameOptions.MusicVolumeBars--; Sounds.MenuMove.Play(); }
                                    // The new factors are applied at once so the change can be
                                    // heard. They are written to storage only when Save options
                                    // runs.
                                    SoundEffect.MasterVolume = Globals.GameOptions.SoundVolumeFactor;
                                    MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor;
                                    return;
                                }
                            }
                            if (PressedState.MenuRight) 
                            {
                                if (!PreviousPressedState.MenuRight ||
                                    (PreviousPressedState.MenuRight && WaitToRepeatKeyCounter == 0))
                                {
                                    WaitToRepeatKeyCounter = !PreviousPressedState.MenuRight ? Constants.WaitToRepeatKeyLongPause : Constants.WaitToRepeatKeyShortPause;
                                    if (this.SelectedIndex == 0 && Globals.GameOptions.SoundVolumeBars < Constants.TotalVolumeBars) { Globals.GameOptions.SoundVolumeBars++; Sounds.MenuMove.Play(); }
                                    if (this.SelectedIndex == 1 && Globals.GameOptions.MusicVolumeBars < Constants.TotalVolumeBars) { Globals.GameOptions.MusicVolumeBars++; Sounds.MenuMove.Play(); }
                                    SoundEffect.MasterVolume = Globals.GameOptions.SoundVolumeFactor;
                                    MediaPlayer.Volume = Globals.GameOptions.MusicVolumeFactor;
                                    return;
                                }
                            }
                            break;
                        // Vibration toggles on a fresh left or right press and does not use the
                        // repeat counter.
                        case 2:
                            if ((PressedState.MenuLeft && !PreviousPressedState.MenuLeft) || (PressedState.MenuRight && !PreviousPressedState.MenuRight))
                            {
                                Sounds.MenuSelect.Play();
                                Globals.GameOptions.VibrationEnabled = !Globals.GameOptions.VibrationEnabled;
                            }
                            break;
                    }
                    break;
                /////////////
                case ECurrentMenu.LevelSelector:
                    // Same repeat scheme as the volume rows, but a held key repeats at the medium
                    // pause.
                    if (WaitToRepeatKeyCounter > 0) WaitToRepeatKeyCounter--;
                    if (PressedState.MenuLeft)
                    {
                        if (!PreviousPressedState.MenuLeft ||
                                    (PreviousPressedState.MenuLeft && WaitToRepeatKeyCounter == 0))
                        {
                            WaitToRepeatKeyCounter = !PreviousPressedState.MenuLeft ? Constants.WaitToRepeatKeyLongPause : Constants.WaitToRepeatKeyMediumPause;
                            switch (this.SelectedIndex)
                            {
                                // World stays between 1 and Globals.LastWorld. Stage stays between
                                // 1 and Globals.StagesPerWorld, which is indexed by world number.
                                case 0: if (this.LevelSelectorMenu_World > 1) { this.LevelSelectorMenu_World--; Sounds.MenuMove.Play(); } break;
                                case 1: if (this.LevelSelectorMenu_Stage > 1) { this.LevelSelectorMenu_Stage--; Sounds.MenuMove.Play(); } break;
                            }
                            // Returning here skips the stage clamp below, so after a world change
                            // the clamp takes effect on the next update.
                            return;
                        }
                    }
                    if (PressedState.MenuRight)
                    {
                        if (!PreviousPressedState.MenuRight ||
                                    (PreviousPressedState.MenuRight && WaitToRepeatKeyCounter == 0))
                        {
                            WaitToRepeatKeyCounter = !PreviousPressedState.MenuRight ? Constants.WaitToRepeatKeyLongPause : Constants.WaitToRepeatKeyMediumPause;
                            switch (this.SelectedIndex)
                            {
                                case 0: if (this.LevelSelectorMenu_World < Globals.LastWorld) { this.LevelSelectorMenu_World++; Sounds.MenuMove.Play(); } break;
                                case 1: if (this.LevelSelectorMenu_Stage < Globals.StagesPerWorld[this.LevelSelectorMenu_World]) { this.LevelSelectorMenu_Stage++; Sounds.MenuMove.Play(); }
                                    break;
                            }
                            return;
                        }
                    }
                    // Pulls the stage down to the selected world's stage count. For example, stage
                    // 8 with a new world that has 5 stages becomes stage 5.
                    if (this.LevelSelectorMenu_Stage > Globals.StagesPerWorld[this.LevelSelectorMenu_World]) this.LevelSelectorMenu_Stage = Globals.StagesPerWorld[this.LevelSelectorMenu_World];
                    if (PressedState.MenuA && !PreviousPressedState.MenuA)
                    {
                        Sounds.MenuSelect.Play();
                        // The choice is written into the saved slot before the fade, so
                        // FadeAction_PlaySelectedGame starts the game from it.
                        Globals.SavedGames[SelectedSavedGameIndex].World = this.LevelSelectorMenu_World;
                        Globals.SavedGames[SelectedSavedGameIndex].Stage = this.LevelSelectorMenu_Stage;
                        FadeToBlack.StartFadeIn(FadeAction_PlaySelectedGame, true);
                    }
                    else if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); this.LoadSavedGamesMenu(SelectedSavedGameIndex); }
                    break;
                /////////////
                case ECurrentMenu.HighScores:
                case ECurrentMenu.Credits:
                    // Both screens only show information, so B or Back is the only input, and it
                    // returns to the main menu.
                    if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); LoadMainMenu(); }
                    break;
                /////////////
                case ECurrentMenu.DemoAdForHighScores:
                    // A goes back to the main menu only when ShowBuy returns true; otherwise this
                    // screen stays open behind the error message.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); if (ShowBuy()) { this.LoadMainMenu(); } }
                    else if (PressedState.MenuB && !PreviousPressedState.MenuB) { Sounds.MenuSelect.Play(); this.LoadMainMenu(); }
                    break;
                /////////////
                case ECurrentMenu.DemoAdBeforePlaying:
                    // Before the demo, A plays the demo level and B offers the purchase.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_PlayDemoLevelGame, true); }
                    else if (PressedState.MenuB && !PreviousPressedState.MenuB) { Sounds.MenuSelect.Play(); if (ShowBuy()) { this.LoadMainMenu(); } }
                    break;
                /////////////
                case ECurrentMenu.DemoAdBeforeExit:
                    // Before exiting, A offers the purchase and B fades out and then closes the
                    // game through UserGameExitEventHandler.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); if (ShowBuy()) { this.LoadMainMenu(); } }
                    else if (PressedState.MenuB && !PreviousPressedState.MenuB) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(UserGameExitEventHandler, false); }
                    break;
                /////////////
                case ECurrentMenu.DemoAdAfterDemoLevelCompleted:
                    // After the demo level, a purchase that ShowBuy reports as started fades back
                    // to a reset game; B fades back to the main menu.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); if (ShowBuy()) { FadeToBlack.StartFadeIn(FadeAction_DemoAdAfterDemoLevelCompletedMenuBuy, false); } }
                    else if (PressedState.MenuB && !PreviousPressedState.MenuB) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_DemoAdAfterDemoLevelCompletedMenuExitToMainMenu, false); }
                    break;
                ////////////
                case ECurrentMenu.GameOver:
                    // A fades into a new attempt with the data that LoadGameOverMenu reset, and B
                    // fades back to the main menu.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_GameOverMenuPlayAgain, true); }
                    else if (PressedState.MenuB && !PreviousPressedState.MenuB) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_GameOverMenuExitToMainMenu, false); }
                    break;
                ////////////
                case ECurrentMenu.GameCompleted:
                    // The single action fades out and then resets the game, which returns to the
                    // main menu.
                    if (PressedState.MenuA && !PreviousPressedState.MenuA) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(Globals.GameInstance.ResetGame, false); }
                    break;
                ////////////
                case ECurrentMenu.LevelCompleted:
                    // After the opening pause, each update runs one count step until the shown
                    // time reaches Globals.FramesSinceLevelStart.
                    if (LevelCompleteMenu_PauseFrames > 0)
                    {
                        LevelCompleteMenu_PauseFrames--;
                    }
                    else if (LevelCompleteMenu_TimeCounterFrames < Globals.FramesSinceLevelStart)
                    {
                        // Each step moves the shown time forward 120 frames and removes 20 points,
                        // which is one point per 6 frames. Example with 300 frames: steps reach
                        // 120 and 240 at 20 points each. The third step reaches 360, which is at
                        // least 300, so the last part, 300 - 240 = 60 frames, costs 60 / 6 = 10.
                        // The shown time is clamped to 300, continue is enabled, and the total
                        // cost is 50 points.
                        LevelCompleteMenu_TimeCounterFrames += 120;
                        LevelCompleteMenu_SoundCounterFrames++;
                        // The tick sound plays on every third step, not on every step.
                        if (LevelCompleteMenu_SoundCounterFrames % 3 == 0) { Sounds.ScoreCounter.Play(); }

                        if (LevelCompleteMenu_TimeCounterFrames >= Globals.FramesSinceLevelStart)
                        {
                            //Penalty for the remaining used time
                            int TempTime = Globals.FramesSinceLevelStart - (LevelCompleteMenu_TimeCounterFrames - 120);
                            Globals.GameData.Score -= TempTime / 6;
                            LevelCompleteMenu_TimeCounterFrames = Globals.FramesSinceLevelStart;
                            LevelCompleteMenu_ContinueDisabled = false;
                        }
                        else { Globals.GameData.Score -= 20; }
                    }

                    // Continue is ignored until the count has finished. Trial players then see the
                    // demo ad instead of moving on to another level.
                    if (!LevelCompleteMenu_ContinueDisabled)
                    {
                        if (PressedState.MenuA && !PreviousPressedState.MenuA) 
                        { 
                            Sounds.MenuSelect.Play();
                            if (Globals.IsTrial) { LoadDemoAdMenu(ECurrentMenu.DemoAdAfterDemoLevelCompleted); }
                            else { FadeToBlack.StartFadeIn(FadeAction_LevelCompletedMenuContinue, false); }                            
                        }
                    }
                    break;
                ////////////
                case ECurrentMenu.LevelIntroScreen:
                    // A or Start fades into the level, and B or Back fades back to the main menu.
                    if (PressedState.MenuAOrStart && !PreviousPressedState.MenuAOrStart) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_LevelIntroScreenPlay, false); }
                    else if (PressedState.MenuBOrBack && !PreviousPressedState.MenuBOrBack) { Sounds.MenuSelect.Play(); FadeToBlack.StartFadeIn(FadeAction_LevelIntroScreenExitToMainMenu, false); }                    
                    break;
            }
        }

        //Draw a string with shadow
        public void DrawStringWithShadow(SpriteBatch MySpriteBatch, String Text, Vector2 Location, Color TextColor)
        {
            // The text is drawn 3 pixels below the given point. The shadow is drawn first, offset
            // by 5 pixels, so the coloured text sits on top of it.
            Location.Y += 3;
            MySpriteBatch.DrawString(Textures.MenuSpriteFont, Text, Location + new Vector2(5, 5), ShadowColor);
            MySpriteBatch.DrawString(Textures.MenuSpriteFont, Text, Location, TextColor);
        }
        public void DrawStringWithShadowCenteredInPoint(SpriteBatch MySpriteBatch, String Text, Vector2 Location, Color TextColor)
        {            
            // Centring moves X left by half the measured width and leaves Y unchanged.
            Location.X -= Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Text).X / 2.0f);
            DrawStringWithShadow(MySpriteBatch, Text, Location, TextColor);            
        }
        public void DrawSmallStringWithShadow(SpriteBatch MySpriteBatch, String Text, Vector2 Location, Color TextColor)
        {            
            // The small font uses a smaller shadow offset and no extra vertical shift.
            MySpriteBatch.DrawString(Textures.SmallSpriteFont, Text, Location + new Vector2(3.75f, 3.75f), ShadowColor);
            MySpriteBatch.DrawString(Textures.SmallSpriteFont, Text, Location, TextColor);
        }
        public void DrawSmallStringWithShadowCenteredInPoint(SpriteBatch MySpriteBatch, String Text, Vector2 Location, Color TextColor)
        {            
            Location.X -= Convert.ToInt32(Textures.SmallSpriteFont.MeasureString(Text).X / 2.0f);
            DrawSmallStringWithShadow(MySpriteBatch, Text, Location, TextColor);
        }

        //Obtain pixels of the longest string
        public int GetLongestStringWidth(params String[] Texts)
        {
            // Starting at zero means a call with no strings returns 0. The widest measurement is
            // rounded to an integer.
            float MaximumWidth = 0.0f;

            foreach (String Text in Texts)
            {
                if (Textures.MenuSpriteFont.MeasureString(Text).X > MaximumWidth)
                {
                    MaximumWidth = Textures.MenuSpriteFont.MeasureString(Text).X;
                }
            }

            return Convert.ToInt32(MaximumWidth);
        }

        //Draw a button with text. Adjust according to disable status
        public void DrawButtonWithString(SpriteBatch MySpriteBatch, Texture2D ButtonTexture, String Text, Boolean Disabled, Vector2 Location)
        {            
            //Draw correct button texture according to disabled status
            if (ButtonTexture == Textures.ButtonA) { if (Disabled) ButtonTexture = Textures.ButtonA_BN; }            
            // Only ButtonA has a grey variant; other button textures are drawn unchanged even when
            // Disabled is true. The label turns grey when disabled.
            MySpriteBatch.Draw(ButtonTexture, Location, Color.White);
            
            //Draw text next to button
            DrawStringWithShadow(MySpriteBatch, Text, Location + new Vector2(ButtonTexture.Width + SeparationBetweenButtonAndText, 0.0f), Disabled ? TextColorDisabled : Color.White);

        }

        //Obtain pixels that a string occupies with button
        public int GetButtonWithStringWidth(String Text)
        {
            // Label width plus gap plus the width of Textures.ButtonA, the same span
            // DrawButtonWithString covers when it draws ButtonA. Callers use it to centre or
            // right-align buttons.
            return Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Text).X) + SeparationBetweenButtonAndText + Textures.ButtonA.Width;
        }

        //Draw
        public void Draw(SpriteBatch MySpriteBatch)
        {
            // The intro screen draws its own full-screen layout, so it returns before the panel is
            // drawn.
            if (CurrentMenu == ECurrentMenu.None) { return; }
            if (CurrentMenu == ECurrentMenu.LevelIntroScreen) { DrawLevelIntroScreen(MySpriteBatch); return; }

            int TempBlockX;
            Vector2 TempOffsetInBlockLetter;

            //Draw bottom bar if in demo replay mode            
            if ((Globals.DemoReplayMode && CurrentMenu != ECurrentMenu.None) || CurrentMenu == ECurrentMenu.OnlyBottomBar)
            {
                // The bottom bar tiles the black texture along the bottom block row, from block 0
                // to Pixel2BlockX(ScreenWidth) inclusive.
                for (TempBlockX = 0; TempBlockX <= Globals.Pixel2BlockX(Constants.ScreenWidth); TempBlockX++)
                {
                    MySpriteBatch.Draw(Textures.Black, Globals.Block2Pixel(TempBlockX, Globals.Pixel2BlockY(Constants.ScreenHeight)), Color.White);
                }
            
                TempOffsetInBlockLetter = new Vector2(0.0f, 3.0f);
                // Trial or full mode text goes on the left, and the version text is right-aligned
                // to x 1160 by subtracting its measured width.
                MySpriteBatch.DrawString(Textures.PericlesSpriteFont, (Globals.IsTrial ? Texts.TrialMode : Texts.FullMode), Globals.Block2Pixel(1, Constants.ScoreBlockY) + TempOffsetInBlockLetter, TextColor);
                MySpriteBatch.DrawString(Textures.PericlesSpriteFont, Texts.Version, new Vector2(1160 - Convert.ToInt32(Textures.PericlesSpriteFont.MeasureString(Texts.Version).X), Globals.Block2PixelY(Constants.ScoreBlockY)) + TempOffsetInBlockLetter, TextColor);
            }

            // The bottom-bar-only state has no panel, so drawing stops here.
            if (CurrentMenu == ECurrentMenu.OnlyBottomBar) { return; }

            // Centres the panel within 14 block rows using integer division, so a height of 5
            // gives (14 - 5) / 2 = 4. The main menu is fixed at row 6, and the title is drawn in
            // the space above it.
            PanelBlockY = (14 - PanelBlockHeight) / 2;
            if (CurrentMenu == ECurrentMenu.Main) { PanelBlockY = 6; }
            // The rectangle adds 40 pixels on each side and 20 pixels above and below the block
            // area, and is centred horizontally. On a 1280-pixel screen, PanelWidth 400 gives
            // width 480 at x (1280 - 480) / 2 = 400.
            Rectangle PanelRectangle = new Rectangle((Constants.ScreenWidth - (PanelWidth + 2 * 40)) / 2, Globals.Block2PixelY(PanelBlockY) - 20, PanelWidth + 2 * 40, PanelBlockHeight * Constants.BlockSize + 2 * 20);
            MySpriteBatch.Draw(Textures.White, PanelRectangle, PanelColor); //Panel

            //Other
            Int32 MenuOffsetInBlockX;
            Int32 TempY,
                  TempNumber,
                  TempNumber2,
                  TempNumber3;
            String TempText;
            Vector2 TempStringVector;
            Int32 TempLongestStringWidth;
            Int32 TempLeftMax,
                  TempSeparationBetweenButtons;

            //Draw menu items
            MenuOffsetInBlockX = 11;
            // Item rows are PanelBlockY + MenuItemsBlockY + index, so the Load method's
            // MenuItemsBlockY decides how many panel rows come before the list.
            for (int MenuItemsIndex = 0; MenuItemsIndex < MenuItems.Count; MenuItemsIndex++)
            {
                //Calculate blocky
                TempY = PanelBlockY + MenuItemsBlockY + MenuItemsIndex;

                //Draw menu item based on multiple conditions
                Color TempColor = Color.White;
                if (MenuItemsIndex == SelectedIndex) { TempColor = new Color(255, 200, 0); }
                // This check runs after the selection colour, so a disabled item is grey even when
                // the cursor is on it.
                if (MenuItems[MenuItemsIndex].Disabled) { TempColor = TextColorDisabled; }
                TempText = MenuItems[MenuItemsIndex].Text;
                // The width used for centring is measured with padding, so the world or stage
                // value appended below does not shift the label off centre.
                if (CurrentMenu == ECurrentMenu.LevelSelector) { TempText += ":   "; }
                TempStringVector = new Vector2((Constants.ScreenWidth - Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(TempText).X)) / 2, Globals.Block2PixelY(TempY));
                // The saved games and options labels are left-aligned at the panel's inner edge so
                // their value columns can line up.
                if (CurrentMenu == ECurrentMenu.SavedGames || CurrentMenu == ECurrentMenu.Options) { TempStringVector.X = PanelRectangle.Left + 40; }

                //In level selector menu, add value of world or stage               
                TempText = MenuItems[MenuItemsIndex].Text;
                if (CurrentMenu == ECurrentMenu.LevelSelector && MenuItemsIndex == 0) { TempText += ":  " + this.LevelSelectorMenu_World; }
                if (CurrentMenu == ECurrentMenu.LevelSelector && MenuItemsIndex == 1) { TempText += ":  " + this.LevelSelectorMenu_Stage; }

                DrawStringWithShadow(MySpriteBatch, TempText, TempStringVector, TempColor); //Menu item

                //Draw a description of the game in the saved game selector
                if (CurrentMenu == ECurrentMenu.SavedGames && Globals.SavedGames != null)
                {
                    // The row index is also the slot index. Each row shows world-stage, lives,
                    // score and time played, and a completed game is drawn with world and stage
                    // set to 9.
                    TempNumber = Globals.SavedGames[MenuItemsIndex].World;
                    TempNumber2 = Globals.SavedGames[MenuItemsIndex].Stage;
                    if (Globals.SavedGames[MenuItemsIndex].GameCompleted) { TempNumber = 9; TempNumber2 = 9; }
                    MideNia.DrawLEDLevel(MySpriteBatch, TempNumber, TempNumber2, Globals.Block2PixelFloat(MenuOffsetInBlockX, TempY)); //Level
                    MySpriteBatch.Draw(Textures.Lives, Globals.Block2PixelFloat(MenuOffsetInBlockX + 2.5f, TempY), Color.White); //Lives texture
                    MideNia.DrawLEDNumber(MySpriteBatch, Globals.SavedGames[MenuItemsIndex].Lives, 2, false, Globals.Block2PixelFloat(MenuOffsetInBlockX + 3.5f, TempY), Textures.LEDNumbersGreen); //Lives
                    MideNia.DrawLEDNumber(MySpriteBatch, Globals.SavedGames[MenuItemsIndex].Score, 8, false, Globals.Block2PixelFloat(MenuOffsetInBlockX + 5.5f, TempY), Textures.LEDNumbersGreen); //Score
                    MideNia.DrawHoursMinutesSecondsLEDClock(MySpriteBatch, Globals.SavedGames[MenuItemsIndex].TotalFramesPlayed, Globals.Block2PixelFloat(MenuOffsetInBlockX + 5.5f + 5, TempY)); //Time played
                }

                //Draw options menu volume lines
                if (CurrentMenu == ECurrentMenu.Options)
                {
                    // The value column starts 80 pixels right of the panel's left edge plus the
                    // widest options label, so all three rows line up.
                    TempLongestStringWidth = GetLongestStringWidth(Texts.OptionsMenu_SoundVolume, Texts.OptionsMenu_MusicVolume, Texts.OptionsMenu_Vibration);
                    TempLeftMax = PanelRectangle.X + 2 * 40 + TempLongestStringWidth;
                    if (MenuItemsIndex == 0 || MenuItemsIndex == 1)
                    {
                        // Bars are "I" characters spaced one character width apart. Those up to
                        // the current value are green and the rest grey, so with 3 bars set the
                        // first three are green.
                        Int32 TempWidthOfChar = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString("I").X);
                        for (TempNumber = 1; TempNumber <= Constants.TotalVolumeBars; TempNumber++)
                        {
                            if (MenuItemsIndex == 0) { TempColor = TempNumber > Globals.GameOptions.SoundVolumeBars ? TextColorDisabled : Color.LightGreen; } else { TempColor = TempNumber > Globals.GameOptions.MusicVolumeBars ? TextColorDisabled : Color.LightGreen; }
                            DrawStringWithShadow(MySpriteBatch, "I", new Vector2(TempLeftMax + (TempNumber - 1) * TempWidthOfChar, Globals.Block2PixelY(TempY)), TempColor); //Volumen bar
                        }
                    }
                    if (MenuItemsIndex == 2)
                    {
                        DrawStringWithShadow(MySpriteBatch, (Globals.GameOptions.VibrationEnabled ? Texts.OptionsMenu_VibrationEnabled : Texts.OptionsMenu_VibrationDisabled), new Vector2(TempLeftMax, Globals.Block2PixelY(TempY)), Color.White); //Text for vibration enabled/disabled
                    }
                }
            }

            //Draw title above main menu
            if (CurrentMenu == ECurrentMenu.Main)
            {
                // The title is centred horizontally and placed halfway down the space above the
                // panel, then shifted 15 pixels lower.
                MySpriteBatch.Draw(Textures.Title, new Vector2((Constants.ScreenWidth - Textures.Title.Width) / 2, 15 + (PanelRectangle.Y - Textures.Title.Height) / 2), Color.White);
            }

            //Draw saved games header and buttons
            if (CurrentMenu == ECurrentMenu.SavedGames)
            {
                Color TempHeaderColor = TextColor;
                // The headers go on the panel's first row; the slot rows start one row lower
                // because LoadSavedGamesMenu sets MenuItemsBlockY to 1.
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.Level.ToUpper(), new Vector2(Globals.Block2PixelX(MenuOffsetInBlockX) + 30.0f, Globals.Block2PixelY(PanelBlockY)), TempHeaderColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.Lives.ToUpper(), new Vector2(Globals.Block2PixelX(MenuOffsetInBlockX) + 100.0f + 40.0f, Globals.Block2PixelY(PanelBlockY)), TempHeaderColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.Score.ToUpper(), new Vector2(Globals.Block2PixelX(MenuOffsetInBlockX) + 220.0f + 80.0f, Globals.Block2PixelY(PanelBlockY)), TempHeaderColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.TimePlayed.ToUpper(), new Vector2(Globals.Block2PixelX(MenuOffsetInBlockX) + 420.0f + 80.0f, Globals.Block2PixelY(PanelBlockY)), TempHeaderColor);

                // The buttons sit one row below the last slot, which the extra rows in
                // LoadSavedGamesMenu's PanelBlockHeight make room for.
                Int32 TempButtonsY = PanelBlockY + MenuItemsBlockY + MenuItems.Count + 1;
                Int32 TempLeft = PanelRectangle.Left + 40;
                Int32 TempRight = PanelRectangle.Right - 40;
                Int32 TempSelectWidth = GetButtonWithStringWidth(Texts.Select);
                Int32 TempBackWidth = GetButtonWithStringWidth(Texts.Back);
                Int32 TempResetWidth = GetButtonWithStringWidth(Texts.ResetSelected);
                // The leftover width is split between the two spaces between three buttons, so the
                // first button starts at the left inner edge and the last ends near the right one.
                // Example: 700 inner pixels and buttons of 150, 150 and 200 give gaps of (700 -
                // 500) / 2 = 100.
                Int32 TempGap = (TempRight - TempLeft - (TempSelectWidth + TempBackWidth + TempResetWidth)) / 2;
                Int32 TempButtonX = TempLeft;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.Select, false, new Vector2(TempButtonX, Globals.Block2PixelY(TempButtonsY)));
                TempButtonX += TempSelectWidth + TempGap;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2(TempButtonX, Globals.Block2PixelY(TempButtonsY)));
                TempButtonX += TempBackWidth + TempGap;
                MySpriteBatch.Draw(Textures.ButtonX, new Vector2(TempButtonX, Globals.Block2PixelY(TempButtonsY)), Color.White);
                DrawButtonWithString(MySpriteBatch, Textures.ButtonX, Texts.ResetSelected, false, new Vector2(TempButtonX, Globals.Block2PixelY(TempButtonsY)));
            }

            //Draw High scores panel
            if (CurrentMenu == ECurrentMenu.HighScores)
            {
                Color TempColor = TextColor;
                // The high score columns use fixed pixel positions chained from x 100 rather than
                // the panel's edges.
                TempNumber = 100;
                TempNumber2 = TempNumber + 2 * 40;
                TempNumber3 = TempNumber2 + 460;
                TempLongestStringWidth = TempNumber3 + 100;
                TempSeparationBetweenButtons = TempLongestStringWidth + 200;
                DrawStringWithShadow(MySpriteBatch, Texts.Gamertag.ToUpper(), new Vector2(TempNumber2, Globals.Block2PixelY(PanelBlockY)), TempColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.Level.ToUpper(), new Vector2(TempNumber3 + 30.0f, Globals.Block2PixelY(PanelBlockY)), TempColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.Score.ToUpper(), new Vector2(TempLongestStringWidth + 2 * 40, Globals.Block2PixelY(PanelBlockY)), TempColor);
                DrawStringWithShadowCenteredInPoint(MySpriteBatch, Texts.TimePlayed.ToUpper(), new Vector2(TempSeparationBetweenButtons + 2 * 40, Globals.Block2PixelY(PanelBlockY)), TempColor);

                for (int DescriptionCounter = 0; DescriptionCounter < Constants.MaxHighScoresCount; DescriptionCounter++)
                {
                    TempY = Globals.Block2PixelY((PanelBlockY + 1) + DescriptionCounter);
                    // Numbers are right-aligned to the width of "10.", so "1." through "10." all
                    // end at the same x.
                    TempLeftMax = TempNumber + Convert.ToInt32(Textures.MenuSpriteFont.MeasureString("10.").X);
                    String Numeration = (DescriptionCounter + 1).ToString() + ".";
                    DrawStringWithShadow(MySpriteBatch, Numeration, new Vector2(TempLeftMax - Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(Numeration).X), TempY), TempColor);

                    // Rows past the stored entries keep null values, so the LED helpers get nulls
                    // for empty rows and no gamertag is drawn.
                    int? TempWorld = null, TempStage = null, TempScore = null, TempTotalFramesPlayed = null;
                    String TempGamerTag = null;
                    if (DescriptionCounter < Globals.HighScores.Count)
                    {
                        TempGamerTag = Globals.HighScores[DescriptionCounter].Gamertag;
                        TempWorld = Globals.HighScores[DescriptionCounter].World;
                        TempStage = Globals.HighScores[DescriptionCounter].Stage;
                        TempScore = Globals.HighScores[DescriptionCounter].Score;
                        TempTotalFramesPlayed = Globals.HighScores[DescriptionCounter].TotalFramesPlayed;
                        if (Globals.HighScores[DescriptionCounter].GameCompleted) { TempWorld = 9; TempStage = 9; }
                    }
                    if (TempGamerTag != null)
                    {
                        // Gamertags longer than 20 characters are cut to their first 20 so they
                        // fit the column.
                        if (TempGamerTag.Length > 20) { TempGamerTag = TempGamerTag.Substring(0, 20); }
                        DrawStringWithShadow(MySpriteBatch, TempGamerTag, new Vector2(TempNumber2, TempY), TextColor2);
                    }
                    MideNia.DrawLEDLevel(MySpriteBatch, TempWorld, TempStage, new Vector2(TempNumber3, TempY));
                    MideNia.DrawLEDNumber(MySpriteBatch, TempScore, 8, false, new Vector2(TempLongestStringWidth, TempY), Textures.LEDNumbersGreen);
                    MideNia.DrawHoursMinutesSecondsLEDClock(MySpriteBatch, TempTotalFramesPlayed, new Vector2(TempSeparationBetweenButtons, TempY));
                }

                //Back button
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2((PanelRectangle.Left + (PanelRectangle.Width - GetButtonWithStringWidth(Texts.Back)) / 2), Globals.Block2PixelY(PanelBlockY + PanelBlockHeight - 1)));
            }

            //Draw question panels with two buttons
            if (CurrentMenu == ECurrentMenu.ResetSavedGame || CurrentMenu == ECurrentMenu.InGameExit || CurrentMenu == ECurrentMenu.DemoAdBeforePlaying || CurrentMenu == ECurrentMenu.DemoAdBeforeExit || CurrentMenu == ECurrentMenu.DemoAdAfterDemoLevelCompleted || CurrentMenu == ECurrentMenu.DemoAdForHighScores || CurrentMenu == ECurrentMenu.LevelSelector)
            {
                // Question screens share this layout: a fixed 100-pixel space between the A and B
                // buttons, with the pair centred in the panel.
                TempSeparationBetweenButtons = 100;
                String TempButtonAString = "", TempButtonBString = "";
                switch (CurrentMenu)
                {
                    case ECurrentMenu.ResetSavedGame:
                        DrawStringWithShadow(MySpriteBatch, ResetSavedGameQuestion, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                        TempButtonAString = Texts.Yes;
                        TempButtonBString = Texts.No;
                        break;
                    case ECurrentMenu.LevelSelector:
                        DrawStringWithShadow(MySpriteBatch, Texts.LevelSelectorMenu1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.LevelSelectorMenu2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 1)), TextColor);
                        TempButtonAString = Texts.Play;
                        TempButtonBString = Texts.Back;
                        break;
                    case ECurrentMenu.InGameExit:
                        // World 0 shows only the second question line, which matches the 3-row
                        // panel LoadInGameExitMenu sets for that case.
                        if (Globals.GameData.World == 0) { DrawStringWithShadow(MySpriteBatch, Texts.InGameExitMenu_Question2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor); }
                        else
                        {
                            DrawStringWithShadow(MySpriteBatch, Texts.InGameExitMenu_Question1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                            DrawStringWithShadow(MySpriteBatch, Texts.InGameExitMenu_Question2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 1)), TextColor);
                        }
                        TempButtonAString = Texts.Yes;
                        TempButtonBString = Texts.No;
                        break;
                    case ECurrentMenu.DemoAdForHighScores:
                        DrawStringWithShadow(MySpriteBatch, Texts.HighScoresDemoNotice1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                        TempButtonAString = Texts.UnlockFullGame;
                        TempButtonBString = Texts.Back;
                        break;
                    case ECurrentMenu.DemoAdBeforePlaying:
                    case ECurrentMenu.DemoAdBeforeExit:
                    case ECurrentMenu.DemoAdAfterDemoLevelCompleted:
                        DrawStringWithShadow(MySpriteBatch, Texts.DemoNotice1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.DemoNotice2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 1)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.DemoNotice3, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 2)), TextColor);
                        switch (CurrentMenu)
                        {
                            case ECurrentMenu.DemoAdBeforePlaying: TempButtonAString = Texts.PlayDemo; TempButtonBString = Texts.UnlockFullGame; break;
                            case ECurrentMenu.DemoAdBeforeExit: TempButtonAString = Texts.UnlockFullGame; TempButtonBString = Texts.Exit; break;
                            case ECurrentMenu.DemoAdAfterDemoLevelCompleted: TempButtonAString = Texts.UnlockFullGame; TempButtonBString = Texts.ExitToMainMenu; break;
                        }
                        break;
                }
                // Both buttons go on the panel's last block row.
                Int32 TempReferenceY = PanelBlockY + PanelBlockHeight - 1;
                Int32 TempButtonAWidth = GetButtonWithStringWidth(TempButtonAString);
                Int32 TempButtonBWidth = GetButtonWithStringWidth(TempButtonBString);
                // Example: panel width 600 with two 150-pixel buttons gives whitespace (600 - 150
                // - 150 - 100) / 2 = 100. A is drawn at x + 100 and B ends 100 pixels before the
                // right edge, leaving exactly 100 pixels between them.
                Int32 TempWhiteSpace = (PanelRectangle.Width - TempButtonAWidth - TempButtonBWidth - TempSeparationBetweenButtons) / 2;
                Int32 TempButtonX = PanelRectangle.X + TempWhiteSpace;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, TempButtonAString, false, new Vector2(TempButtonX, Globals.Block2PixelY(TempReferenceY)));
                TempButtonX = PanelRectangle.Right - TempWhiteSpace - TempButtonBWidth;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, TempButtonBString, false, new Vector2(TempButtonX, Globals.Block2PixelY(TempReferenceY)));
            }

            //Credits menu
            if (CurrentMenu == ECurrentMenu.Credits)
            {
                // Credit lines are stacked one block row apart, with one empty row after the first
                // credit.
                TempNumber = PanelBlockY;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_TitleGeneral, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor2); TempNumber++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditTALSATOR, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor); TempNumber += 2;

                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_TitleSounds, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor2); TempNumber++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditTALSATOR, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor); TempNumber++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditSounds1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor); TempNumber++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditSounds2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor); TempNumber++;
                DrawStringWithShadow(MySpriteBatch, Texts.CreditsMenu_CreditSounds3, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempNumber)), TextColor);

                Int32 TempButtonWidth = GetButtonWithStringWidth(Texts.Back);
                // The Back button is centred on the panel's last row.
                Int32 TempWhiteSpace = (PanelRectangle.Width - TempButtonWidth) / 2;
                Int32 TempButtonX = PanelRectangle.X + TempWhiteSpace;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.Back, false, new Vector2(TempButtonX, Globals.Block2PixelY(PanelBlockY + PanelBlockHeight - 1)));
            }

            //Game Over Menu
            if (CurrentMenu == ECurrentMenu.GameOver)
            {
                MySpriteBatch.Draw(Textures.GameOver, new Vector2(PanelRectangle.Left + 40, PanelRectangle.Top + 40), Color.White);
                // World 0 shows only the picture. Other worlds show the notice lines, moved down
                // two rows when the high score notice comes first, matching the 11 or 9 row panel
                // set in LoadGameOverMenu.
                if (Globals.GameData.World == 0)
                {                    
                    //Game Over without highscores
                }
                else
                {                    
                    //Game over with new high score
                    if (GameOverMenuHasNewHighScore)
                    {
                        DrawStringWithShadow(MySpriteBatch, Texts.NewHighScoreNotice, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 4)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 6)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 7)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice3, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 8)), TextColor);
                    }
                    else
                    {
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 4)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 5)), TextColor);
                        DrawStringWithShadow(MySpriteBatch, Texts.GameOverNotice3, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 6)), TextColor);
                    }
                }

                // On the last row, A is left-aligned and B is right-aligned against the panel's
                // 40-pixel margins.
                TempY = PanelBlockY + PanelBlockHeight - 1;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.PlayAgain, false, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempY)));
                DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.ExitToMainMenu, false, new Vector2(PanelRectangle.Right - 40 - GetButtonWithStringWidth(Texts.ExitToMainMenu), Globals.Block2PixelY(TempY)));
            }

            //Game Completed Menu
            if (CurrentMenu == ECurrentMenu.GameCompleted)
            {
                DrawStringWithShadow(MySpriteBatch, Texts.EndSequence1, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.EndSequence2, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 1)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.EndSequence3, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 2)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.EndSequence4, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 3)), TextColor);
                // The high score line uses row 5, which exists because LoadGameCompletedMenu gives
                // 8 rows when this flag is set.
                if (GameCompletedMenuHasNewHighScore) { DrawStringWithShadow(MySpriteBatch, Texts.NewHighScoreNotice, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(PanelBlockY + 5)), TextColor); }
                Int32 TempButtonWidth = GetButtonWithStringWidth(Texts.ReturnToMainMenu);
                Int32 TempWhiteSpace = (PanelRectangle.Width - TempButtonWidth) / 2;
                Int32 TempButtonX = PanelRectangle.X + TempWhiteSpace;
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.ReturnToMainMenu, false, new Vector2(TempButtonX, Globals.Block2PixelY(PanelBlockY + PanelBlockHeight - 1)));
            }

            //Level Completed Menu
            if (CurrentMenu == ECurrentMenu.LevelCompleted)
            {
                //Picture
                MySpriteBatch.Draw(Textures.LevelCompleted, new Vector2(PanelRectangle.Left + 40, PanelRectangle.Top + 40), Color.White);

                //Time
                TempY = PanelBlockY + 2;
                DrawStringWithShadow(MySpriteBatch, Texts.LevelCompletedMenu_TimeUsed, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempY)), TextColor);
                DrawStringWithShadow(MySpriteBatch, Texts.LevelCompletedMenu_FinalScore, new Vector2((PanelRectangle.Left + 40), Globals.Block2PixelY(TempY + 1)), TextColor);

                //Numbers in menu
                MideNia.DrawMinutesSecondsLEDClock(MySpriteBatch, this.LevelCompleteMenu_TimeCounterFrames, Globals.Block2PixelFloat(MenuOffsetInBlockX + 6.5f, TempY));
                // The clock above shows LevelCompleteMenu_TimeCounterFrames as it counts up, and
                // this score drops alongside it because Update takes points off
                // Globals.GameData.Score on each step.
                MideNia.DrawLEDNumber(MySpriteBatch, Globals.GameData.Score, 8, false, Globals.Block2Pixel(16, TempY + 1), Textures.LEDNumbersGreen); //Score

                //Continue button
                Int32 TempButtonWidth = GetButtonWithStringWidth(Texts.LevelCompletedMenu_Continue);
                Int32 TempWhiteSpace = (PanelRectangle.Width - TempButtonWidth) / 2;
                Int32 TempButtonX = PanelRectangle.X + TempWhiteSpace;                
                // The Continue button stays grey until Update finishes the count and clears
                // LevelCompleteMenu_ContinueDisabled.
                DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.LevelCompletedMenu_Continue, LevelCompleteMenu_ContinueDisabled, new Vector2(TempButtonX, Globals.Block2PixelY(TempY + 3)));
            }
        }

        //Level intro screen
        void DrawLevelIntroScreen(SpriteBatch MySpriteBatch)
        {
            // Covers the full width of the top 600 pixels in black. Everything below is placed at
            // fixed pixel positions shifted by TempXOffset.
            MySpriteBatch.Draw(Textures.Black, new Rectangle(0, 0, Constants.ScreenWidth, 600), Color.White);
            Int32 TempXOffset = -40;
            Single TempControllerYOffset = 15.0f;
            Single TempControllerDescriptionYOffset = 35.0f;
            Color TempControllerDescriptionTextColor = new Color(255, 200, 0);
            MySpriteBatch.Draw(Textures.Controller, new Vector2(TempXOffset + Constants.ScreenWidth - 20 - Textures.Controller.Width, Constants.ScreenHeight - Textures.Controller.Height - TempControllerYOffset), Color.White); //Controller
            Vector2 TempStickLocation = new Vector2(TempXOffset + 756 - 40, 143 - TempControllerYOffset - TempControllerDescriptionYOffset);
            Vector2 TempButtonXLocation = new Vector2(TempXOffset + 957 - 40, 143 - TempControllerYOffset - TempControllerDescriptionYOffset);
            // The Start label is centred halfway between the stick and X labels.
            Vector2 TempButtonStartLocation = new Vector2(TempStickLocation.X + ((TempButtonXLocation.X - TempStickLocation.X) / 2) + 2, 187 - TempControllerYOffset - TempControllerDescriptionYOffset);
            Vector2 TempButtonALocation = new Vector2(TempXOffset + 1029 - 40, 99 - TempControllerYOffset - TempControllerDescriptionYOffset);
            Vector2 TempButtonBLocation = new Vector2(TempXOffset + 1140 - 40, 143 - TempControllerYOffset - TempControllerDescriptionYOffset);
            Vector2 TempButtonBLocation2 = new Vector2(TempXOffset + 1140 - 40, 165 - TempControllerYOffset - TempControllerDescriptionYOffset);            
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_Stick, TempStickLocation, TempControllerDescriptionTextColor);
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_Start, TempButtonStartLocation, TempControllerDescriptionTextColor);
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_X, TempButtonXLocation, TempControllerDescriptionTextColor);
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_A, TempButtonALocation, TempControllerDescriptionTextColor);            
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_B1, TempButtonBLocation, TempControllerDescriptionTextColor);
            DrawSmallStringWithShadowCenteredInPoint(MySpriteBatch, Texts.ControllerDescription_B2, TempButtonBLocation2, TempControllerDescriptionTextColor);

            String TempLevelText; Vector2 TempStringLocation;

            //Level selected
            TempLevelText = Globals.GameData.World != 0 ? Texts.Level + " " + Globals.GameData.World + "-" + Globals.GameData.Stage : Texts.MainMenu_DemoLevel;
            // The level text is centred in a 580-pixel column starting at 20 + TempXOffset; world
            // 0 shows the demo level name instead of world-stage.
            TempStringLocation = new Vector2(TempXOffset + 20 + Convert.ToInt32((580.0f - Textures.MenuSpriteFont.MeasureString(TempLevelText).X) / 2.0f), Globals.Block2PixelY(4 - 1));
            DrawStringWithShadow(MySpriteBatch, TempLevelText, TempStringLocation, new Color(202, 213, 231));

            //Draw an small version of name
            MySpriteBatch.Draw(Textures.TitleSmall, new Vector2(TempXOffset + 20 + (580 - Textures.TitleSmall.Width) / 2, TempStringLocation.Y - Textures.TitleSmall.Height + 15), Color.White);
                        
            //Menu buttons
            Boolean TempFirstLoad = false;
            // The buttons share one left edge, computed from the widest button label so the stack
            // is centred in the same column.
            Int32 TempLongestStringWidth = 0;
            if (TempLongestStringWidth < GetButtonWithStringWidth(Texts.Play)) { TempLongestStringWidth = GetButtonWithStringWidth(Texts.Play); }
            if (TempLongestStringWidth < GetButtonWithStringWidth(Texts.ExitToMainMenu)) { TempLongestStringWidth = GetButtonWithStringWidth(Texts.ExitToMainMenu); }
            if (TempFirstLoad) { if (TempLongestStringWidth < GetButtonWithStringWidth(Texts.ReplayLastLevel)) { TempLongestStringWidth = GetButtonWithStringWidth(Texts.ReplayLastLevel); } }

            Int32 TempNumber = TempXOffset + 20 + (580 - TempLongestStringWidth) / 2;
            Vector2 TempPlayLocation = new Vector2(TempNumber, TempFirstLoad ? Globals.Block2PixelY(10) - 20 : Globals.Block2PixelY(11));
            Vector2 TempReplayLocation = new Vector2(TempNumber, Globals.Block2PixelY(11));
            Vector2 TempExitToMainMenuLocation = new Vector2(TempNumber, Globals.Block2PixelY(12) + 20);
            DrawButtonWithString(MySpriteBatch, Textures.ButtonA, Texts.Play, false, TempPlayLocation);
            DrawButtonWithString(MySpriteBatch, Textures.ButtonB, Texts.ExitToMainMenu, false, TempExitToMainMenuLocation);
            if (TempFirstLoad) { DrawButtonWithString(MySpriteBatch, Textures.ButtonX, "Replay last level", false, TempReplayLocation); }

            //Robot Icon            
            Vector2 TempRobotLocation = new Vector2(TempXOffset + 20 + (580 - Textures.X.Width) / 2, Globals.Block2PixelY(5 + 2) - 10);
            // Draws Textures.X and then the first 40×80 frame of the robot's walk and laser
            // textures 40 pixels left and 20 pixels up, with the lives count to the right.
            MySpriteBatch.Draw(Textures.X, TempRobotLocation, Color.White);
            MySpriteBatch.Draw(Globals.Robot.WalkTexture, TempRobotLocation - new Vector2(40, 20), new Rectangle(0, 0, 40, 80), Color.White);
            MySpriteBatch.Draw(Globals.Robot.LaserTexture, TempRobotLocation - new Vector2(40, 20), new Rectangle(0 * 40, 0, 40, 80), Color.White);
            MideNia.DrawLEDNumber(MySpriteBatch, Globals.GameData.Lives, 2, false, TempRobotLocation + new Vector2(Textures.X.Width, 0), Textures.LEDNumbersGreen); //Lives            
        }

        //Functions
        public void DisableMenu() { CurrentMenu = ECurrentMenu.None; }
        /// <summary>
        /// Keeps the demo-mode bottom bar on screen while Update ignores all menu input.
        /// </summary>
        public void DisableMenuToOnlyBottomBar() { CurrentMenu = ECurrentMenu.OnlyBottomBar; }

        /// <summary>
        /// Depends on the main menu order: index 0 is Full game and index 2 is Unlock. Trial
        /// disables Full game and enables Unlock, and full mode does the reverse. Update calls this
        /// on every frame of the main menu, so a change in trial status shows at once.
        /// </summary>
        void SetMainMenuDisabledAccordingToIsTrial()
        {
            if (Globals.IsTrial) { MenuItems[0].Disabled = true; MenuItems[2].Disabled = false; }
            else 
            { 
                MenuItems[0].Disabled = false; 
                MenuItems[2].Disabled = true;
                //if item was disabled, reset cursor position to prevent problems when switching IsTrial false to true
                if (SelectedIndex == 2) { SelectedIndex = 0; }
            }
        }
        /// <summary>
        /// The starting cursor lands on an enabled item: Demo level (index 1) in trial, Full game
        /// (index 0) otherwise.
        /// </summary>
        void SetMainMenuSelectedIndexAccordingToIsTrial()
        {
            if (Globals.IsTrial) { SelectedIndex = 1; }
            else { SelectedIndex = 0; }
        }
        /// <summary>
        /// The item order must stay fixed, because SetMainMenuDisabledAccordingToIsTrial sets
        /// indexes 0 and 2 directly.
        /// </summary>
        public void LoadMainMenu()
        {
            CurrentMenu = ECurrentMenu.Main;
            MenuItems.Clear();
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_FullGame, MainMenu_FullGameEventHandler, true));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_DemoLevel, MainMenu_DemoLevelEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_UnlockFullGame, MainMenu_UnlockFullGameEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_HighScores, MainMenu_HighScoresEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Options, MainMenu_OptionsEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Credits, MainMenu_CreditsEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Exit, MainMenu_ExitEventHandler, false));
            SetMainMenuDisabledAccordingToIsTrial();
            SetMainMenuSelectedIndexAccordingToIsTrial();

            // One panel row per item, and the width of the widest label.
            PanelBlockHeight = MenuItems.Count;
            MenuItemsBlockY = 0;
            PanelWidth = 0;
            foreach (SMenuItem MenuItem in MenuItems)
            {
                if (Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X) > PanelWidth)
                {
                    PanelWidth = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X);
                }
            }
        }
        /// <summary>
        /// The parameter hides the field, hence this.SelectedIndex. There are five fixed slots; the
        /// height adds a header row and two rows for the gap and buttons, and the items start on
        /// row 1 below the header.
        /// </summary>
        public void LoadSavedGamesMenu(Int32 SelectedIndex)
        {
            CurrentMenu = ECurrentMenu.SavedGames;
            MenuItems.Clear();
            for (int Counter = 0; Counter < 5; Counter++) { MenuItems.Add(SMenuItem.CreateNew(Texts.SavedGame + " " + (Counter + 1), null, false)); }
            PanelBlockHeight = MenuItems.Count + 1 + 2;
            MenuItemsBlockY = 1;
            this.SelectedIndex = SelectedIndex;
            this.PanelWidth = 840;
        }
        /// <summary>
        /// Three rows: the question on row 0 and the buttons on the last row. The question text
        /// uses SelectedSavedGameIndex, which Update sets on the saved games screen before this
        /// runs.
        /// </summary>
        public void LoadResetSavedGameMenu()
        {
            CurrentMenu = ECurrentMenu.ResetSavedGame;
            MenuItems.Clear();
            PanelBlockHeight = 3;
            ResetSavedGameQuestion = Texts.ResetSavedGameMenu_Question + " " + Texts.SavedGame + " " + (SelectedSavedGameIndex + 1) + "?";
            PanelWidth = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(ResetSavedGameQuestion).X);
        }
        public void LoadOptionsMenu()
        {
            // The previous screen is recorded before CurrentMenu changes, because
            // OptionsMenu_BackEventHandler reads it to choose where to go back to.
            MenuBeforeOptions = CurrentMenu;
            CurrentMenu = ECurrentMenu.Options;
            MenuItems.Clear();
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_SoundVolume, null, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_MusicVolume, null, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_Vibration, OptionsMenu_VibrationEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_SaveOptions, OptionsMenu_SaveOptionsEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.OptionsMenu_Back, OptionsMenu_BackEventHandler, false));
            PanelBlockHeight = MenuItems.Count;
            MenuItemsBlockY = 0;
            SelectedIndex = 0;
            // Width is 40 plus the wider of the two volume labels plus the width of
            // TotalVolumeBars "I" characters.
            PanelWidth = 40 + Convert.ToInt32(Math.Max(Textures.MenuSpriteFont.MeasureString(Texts.OptionsMenu_SoundVolume).X, Textures.MenuSpriteFont.MeasureString(Texts.OptionsMenu_MusicVolume).X)) + Constants.TotalVolumeBars * Convert.ToInt32(Textures.MenuSpriteFont.MeasureString("I").X);
        }
        /// <summary>
        /// Seven rows: two text lines, an empty row, world and stage on rows 3 and 4, another empty
        /// row, then buttons on row 6. The selector starts from the slot's saved world and stage.
        /// </summary>
        public void LoadLevelSelectorMenu()
        {
            CurrentMenu = ECurrentMenu.LevelSelector;
            MenuItems.Clear();
            MenuItems.Add(SMenuItem.CreateNew(Texts.World, null, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.Stage, null, false));
            PanelBlockHeight = (MenuItems.Count + 2 + 1 + 2);
            MenuItemsBlockY = 3;
            SelectedIndex = 0;
            PanelWidth = GetLongestStringWidth(Texts.LevelSelectorMenu1, Texts.LevelSelectorMenu2);
            this.LevelSelectorMenu_World = Globals.SavedGames[SelectedSavedGameIndex].World;
            this.LevelSelectorMenu_Stage = Globals.SavedGames[SelectedSavedGameIndex].Stage;
        }
        /// <summary>
        /// Fixed size of 12 rows and 1000 pixels for the header, score rows and Back button.
        /// </summary>
        public void LoadHighScoresMenu()
        {
            CurrentMenu = ECurrentMenu.HighScores;
            MenuItems.Clear();
            PanelBlockHeight = 12;
            PanelWidth = 1000;
        }
        public void LoadCreditsMenu()
        {
            CurrentMenu = ECurrentMenu.Credits;
            MenuItems.Clear();
            PanelBlockHeight = 10;
            PanelWidth = GetLongestStringWidth(Texts.CreditsMenu_TitleGeneral, Texts.CreditsMenu_TitleSounds, Texts.CreditsMenu_CreditTALSATOR, Texts.CreditsMenu_CreditSounds1, Texts.CreditsMenu_CreditSounds2, Texts.CreditsMenu_CreditSounds3);
        }
        /// <summary>
        /// Five rows: three notice lines, one empty row and the button row.
        /// </summary>
        public void LoadDemoAdMenu(ECurrentMenu DemoAdMenu)
        {
            CurrentMenu = DemoAdMenu;
            MenuItems.Clear();
            PanelBlockHeight = 3 + 1 + 1;
            PanelWidth = GetLongestStringWidth(Texts.DemoNotice1, Texts.DemoNotice2, Texts.DemoNotice3);
        }
        public void LoadDemoAdForHighScoresMenu()
        {
            CurrentMenu = ECurrentMenu.DemoAdForHighScores;
            MenuItems.Clear();
            PanelBlockHeight = 3;
            PanelWidth = GetLongestStringWidth(Texts.HighScoresDemoNotice1);
        }
        /// <summary>
        /// Pauses play. The Unlock item appears only in trial, which shifts the positions of the
        /// items after it, but each item carries its own handler, so Execute still runs the right
        /// action. The release flags are cleared so an earlier press cannot trigger an action here.
        /// </summary>
        public void LoadInGameMenu()
        {
            Globals.GamePaused = true;
            CurrentMenu = ECurrentMenu.InGame;
            MenuItems.Clear();
            MenuItems.Add(SMenuItem.CreateNew(Texts.InGameMenu_ContinuePlaying, InGameMenu_ContinuePlayingEventHandler, false));
            if (Globals.IsTrial) { MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_UnlockFullGame, InGameMenu_UnlockFullGameEventHandler, false)); }
            MenuItems.Add(SMenuItem.CreateNew(Texts.MainMenu_Options, InGameMenu_OptionsEventHandler, false));
            MenuItems.Add(SMenuItem.CreateNew(Texts.InGameMenu_ExitToMainMenu, InGameMenu_ExitToMainMenuEventHandler, false));
            PanelBlockHeight = MenuItems.Count;
            MenuItemsBlockY = 0;
            SelectedIndex = 0;
            PanelWidth = 0;
            foreach (SMenuItem MenuItem in MenuItems)
            {
                if (Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X) > PanelWidth)
                {
                    PanelWidth = Convert.ToInt32(Textures.MenuSpriteFont.MeasureString(MenuItem.Text).X);
                }
            }            
            MenuAWaitForRelease = false;
            MenuBWaitForRelease = false;
            MenuStartWaitForRelease = false;
        }
        /// <summary>
        /// World 0 shows one question line in 3 rows; other worlds show two lines in 4 rows.
        /// </summary>
        public void LoadInGameExitMenu()
        {
            CurrentMenu = ECurrentMenu.InGameExit;
            MenuItems.Clear();
            if (Globals.GameData.World == 0)
            {
                PanelBlockHeight = 3;
                PanelWidth = GetLongestStringWidth("", Texts.InGameExitMenu_Question2);
            }
            else
            {
                PanelBlockHeight = 4;
                PanelWidth = GetLongestStringWidth(Texts.InGameExitMenu_Question1, Texts.InGameExitMenu_Question2);
            }
            MenuAWaitForRelease = false;
            MenuBWaitForRelease = false;
            MenuStartWaitForRelease = false;
        }
        /// <summary>
        /// The high score is recorded before ResetGameDataForGameOverAndSave zeroes the score, so
        /// the finished game's score is used. World 0 never records one. The row counts match the
        /// layout in Draw.
        /// </summary>
        public void LoadGameOverMenu()
        {            
            if (Globals.GameData.World == 0)
            {
                GameOverMenuHasNewHighScore = false;
                PanelBlockHeight = 5;
            }
            else
            {
                GameOverMenuHasNewHighScore = Globals.AddHighScoreAndSave(Globals.GameData);
                PanelBlockHeight = GameOverMenuHasNewHighScore ? 11 : 9;
            }
            ResetGameDataForGameOverAndSave();
            CurrentMenu = ECurrentMenu.GameOver;
            MenuItems.Clear();
            PanelWidth = Textures.GameOver.Width;
        }
        /// <summary>
        /// Reads GameCompletedMenuHasNewHighScore, which FadeAction_LevelCompletedMenuContinue sets
        /// before the end sequence starts.
        /// </summary>
        public void LoadGameCompletedMenu()
        {            
            if (GameCompletedMenuHasNewHighScore)
            {
                PanelBlockHeight = 8;
                PanelWidth = GetLongestStringWidth(Texts.NewHighScoreNotice, Texts.EndSequence1, Texts.EndSequence2, Texts.EndSequence3);
            }
            else
            {
                PanelBlockHeight = 6;
                PanelWidth = GetLongestStringWidth(Texts.EndSequence1, Texts.EndSequence2, Texts.EndSequence3);
            }
            CurrentMenu = ECurrentMenu.GameCompleted;
            MenuItems.Clear();
        }
        /// <summary>
        /// The count begins after 60 updates of pause, and continue stays disabled until it ends.
        /// </summary>
        public void LoadLevelCompletedMenu()
        {
            CurrentMenu = ECurrentMenu.LevelCompleted;
            MenuItems.Clear();
            PanelBlockHeight = 6;
            PanelWidth = 400;
            LevelCompleteMenu_PauseFrames = 60;
            LevelCompleteMenu_TimeCounterFrames = 0;
            LevelCompleteMenu_SoundCounterFrames = 0;
            LevelCompleteMenu_ContinueDisabled = true;
        }
        /// <summary>
        /// Saves on this thread, not in the background, before the intro screen appears; it then
        /// pauses play, stops the music and clears the current song.
        /// </summary>
        public void LoadLevelIntroScreen()
        {
            //Save game data
            Globals.SaveSavedGames();

            //Pause game and stop music
            Globals.GamePaused = true;
            CurrentMenu = ECurrentMenu.LevelIntroScreen;
            MediaPlayer.Stop();
            Songs.CurrentSong = null;
        }

        //Main menu event handlers
        void MainMenu_DemoLevelEventHandler() { if (Globals.IsTrial) { this.LoadDemoAdMenu(ECurrentMenu.DemoAdBeforePlaying); } else { FadeToBlack.StartFadeIn(FadeAction_PlayDemoLevelGame, true); } }
        void MainMenu_HighScoresEventHandler() { if (Globals.IsTrial) { this.LoadDemoAdForHighScoresMenu(); } else { this.LoadHighScoresMenu(); } }
        /// <summary>
        /// Opens the saved games list with the cursor on the first slot.
        /// </summary>
        void MainMenu_FullGameEventHandler() { LoadSavedGamesMenu(0); }
        void MainMenu_CreditsEventHandler() { this.LoadCreditsMenu(); }
        void MainMenu_OptionsEventHandler() { this.LoadOptionsMenu(); }
        /// <summary>
        /// Trial players see the demo ad before the game can close.
        /// </summary>
        void MainMenu_ExitEventHandler() { if (Globals.IsTrial) { this.LoadDemoAdMenu(ECurrentMenu.DemoAdBeforeExit); } else { FadeToBlack.StartFadeIn(UserGameExitEventHandler, false); } }
        void MainMenu_UnlockFullGameEventHandler() { ShowBuy(); }
        /// <summary>
        /// Returns true in full mode or when the marketplace was opened for the last used player.
        /// Returns false when that player lacks purchase rights or any call in the try block
        /// throws.
        /// </summary>
        bool ShowBuy()
        {
            bool Result;
            if (Globals.IsTrial)
            {
                Result = true;
                try
                {
                    if (Gamer.SignedInGamers[GameInput.LastUsedPlayerIndex].Privileges.AllowPurchaseContent)
                    {
                        Guide.ShowMarketplace(GameInput.LastUsedPlayerIndex);
                    }
                    else
                    {  Result = false; } 
                }
                catch 
                { 
                    Result = false; 
                }
                if (!Result)
                {
                    // On failure an error message box is shown without waiting, and callers stay
                    // on their current screen.
                    Guide.BeginShowMessageBox(Texts.CantBuyMessageBox_Title, Texts.CantBuyMessageBox_Text, new[] { Texts.OKMessageBox_Button }, 0, MessageBoxIcon.Error, null, null);
                }                
            }
            else { Result = true; }
            return Result;
        }

        //Options menu event handlers
        void OptionsMenu_SaveOptionsEventHandler() { Globals.RunInTheBackground(Globals.SaveOptions); this.OptionsMenu_BackEventHandler(); }
        /// <summary>
        /// Lets A on the vibration row toggle it the same way left or right does.
        /// </summary>
        void OptionsMenu_VibrationEventHandler() { Globals.GameOptions.VibrationEnabled = !Globals.GameOptions.VibrationEnabled; }
        /// <summary>
        /// Only the main menu and the in-game menu are handled; for any other stored screen the
        /// options screen stays open.
        /// </summary>
        void OptionsMenu_BackEventHandler()
        {            
            switch (MenuBeforeOptions)
            {
                case ECurrentMenu.Main: LoadMainMenu(); break;
                case ECurrentMenu.InGame: LoadInGameMenu(); break;
            }
        }

        //In game menu event handlers
        void InGameMenu_ContinuePlayingEventHandler() { DisableMenu(); Globals.GamePaused = false; }
        /// <summary>
        /// Play resumes whatever the purchase outcome.
        /// </summary>
        void InGameMenu_UnlockFullGameEventHandler() { ShowBuy(); this.InGameMenu_ContinuePlayingEventHandler(); }
        void InGameMenu_OptionsEventHandler() { this.LoadOptionsMenu(); }
        void InGameMenu_ExitToMainMenuEventHandler() { this.LoadInGameExitMenu(); }

        //Fade actions event handlers
        void FadeAction_PlaySelectedGame() { Globals.GameInstance.StartNormalGame(Globals.SavedGames[SelectedSavedGameIndex]); }
        void FadeAction_PlayDemoLevelGame() { Globals.GameInstance.StartDemoLevelGame(); }
        void FadeAction_InGameExitCurrentGame()
        {
            //Restore game data from before the level and save it
            if (Globals.GameData.World != 0 && Globals.TestLevelMode == null)
            {
                // The slot is found by reference and replaced with the snapshot taken before the
                // level, so progress in the abandoned level is dropped while the time played
                // carries over. World 0 and test level mode skip this.
                for (int Counter = 0; Counter < Globals.SavedGames.Count(); Counter++)
                {
                    if (Globals.SavedGames[Counter] == Globals.GameData)
                    {
                        Globals.SavedGames[Counter] = Globals.GameDataBeforePlayLevel;

                        //Update TotalFramesPlayed
                        Globals.SavedGames[Counter].TotalFramesPlayed = Globals.GameData.TotalFramesPlayed;

                        break;
                    }
                }
                // Saved on this thread before the reset below takes the game back to the main
                // menu.
                Globals.SaveSavedGames();
            }
            //Return to main menu
            Globals.GameInstance.ResetGame();            
        }
        /// <summary>
        /// The menu is turned off first so the level plays without an overlay.
        /// </summary>
        void FadeAction_LevelIntroScreenPlay() { DisableMenu(); Globals.GameInstance.PlayLevel(); }
        void FadeAction_LevelIntroScreenExitToMainMenu() { Globals.GameInstance.ResetGame(); }

        //Game over menu
        void ResetGameDataForGameOverAndSave()
        {
            // Order matters: keep the original, clone it, reset lives, score, chips and stage on
            // the original, start a background save, then point Globals.GameData at the clone.
            GameOverOriginalGameData = Globals.GameData;
            GameOverClonedTemporalGameData = (CGameData)Globals.GameData.Clone();
            Globals.GameData.Chips = 0;
            Globals.GameData.Score = 0;            
            if (Globals.GameData.World != 0) { Globals.GameData.Stage = 1; }
            Globals.GameData.Lives = Constants.StartingLives;
            Globals.RunInTheBackground(Globals.SaveSavedGames);
            // From here the game over screen and its World check read the finished game's values
            // from the clone.
            Globals.GameData = GameOverClonedTemporalGameData;
        }
        void FadeAction_GameOverMenuPlayAgain()
        {
            // Play again brings back the reset original and starts from it; test level mode
            // returns to the main menu instead.
            if (Globals.TestLevelMode == null)
            {
                Globals.GameData = GameOverOriginalGameData;
                Globals.GameInstance.StartNormalGame(Globals.GameData); 
            }
            else { Globals.GameInstance.ResetGame(); }
        }
        void FadeAction_GameOverMenuExitToMainMenu() { Globals.GameInstance.ResetGame(); }

        //Level completed
        void FadeAction_LevelCompletedMenuContinue()         
        {
            //Quick exit for demo level
            if (Globals.GameData.World == 0) { Globals.GameInstance.ResetGame(); return; }

            //Set world and next stage to load
            Int32 TempWorld = Globals.GameData.World;
            // The current world and stage are kept so they can be put back if no further level
            // exists.
            Int32 TempStage = Globals.GameData.Stage;
            // The stage is advanced before the file check. Example: from 2-5 the check is for 2-6;
            // if that is missing it tries 3-1, and if that is missing too it goes back to 2-5 and
            // marks the game completed.
            Globals.GameData.Stage++;

            //If level does not already exists…
            if (!System.IO.File.Exists(Globals.GetLevelFileString())) 
            {
                //Try to load level in next world initial stage
                Globals.GameData.World++;
                Globals.GameData.Stage = 1;
                if (!System.IO.File.Exists(Globals.GetLevelFileString()))
                {
                    //If not exist, game completed
                    Globals.GameData.World = TempWorld;
                    Globals.GameData.Stage = TempStage;
                    // The earlier completion flag is passed on to AddHighScoreAndSave together
                    // with the game data.
                    Boolean TempGamePreviouslyCompleted = Globals.GameData.GameCompleted;
                    Globals.GameData.GameCompleted = true;                                        
                    Globals.SaveSavedGames();
                    GameCompletedMenuHasNewHighScore = Globals.AddHighScoreAndSave(Globals.GameData, TempGamePreviouslyCompleted);
                    // The menu is hidden and the end sequence starts; LoadGameCompletedMenu later
                    // reads the high score flag set just above.
                    DisableMenu();
                    Globals.GameInstance.StartEndSequence();                    
                    return;
                }
            }
             
            //And start new game
            Globals.GameInstance.LoadLevelFromFile(Globals.GetLevelFileString());
            // The robot's laser and batteries carry over into the next level.
            Globals.NextPlayLaser = Globals.Robot.HasLaser;
            Globals.NextPlayBatteries = Globals.Robot.Batteries;
            // This runs when the fade-in completes, so the intro screen is loaded and then the
            // fade is reversed to show it.
            this.LoadLevelIntroScreen();
            FadeToBlack.StartFadeOut();
        }

        //Demo ad after demo level completed
        void FadeAction_DemoAdAfterDemoLevelCompletedMenuBuy() { Globals.GameInstance.ResetGame(); }
        /// <summary>
        /// Both choices after the demo level end by resetting the game.
        /// </summary>
        void FadeAction_DemoAdAfterDemoLevelCompletedMenuExitToMainMenu() { Globals.GameInstance.ResetGame(); }

        //Exit the game
        void UserGameExitEventHandler()         
        { 
            // Saves first, then holds the fade at its full length in the FadeIn state before
            // asking the game to exit.
            Globals.SaveSavedGames();
            FadeToBlack.FadeToBlackLevel = Constants.FadeToBlackFramesLength;
            FadeToBlack.FadeToBlackStatus = EFadeToBlackStatus.FadeIn;
            Globals.GameInstance.Exit();            
        }

    }
}
