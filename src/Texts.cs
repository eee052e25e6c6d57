using System;
using System.Linq;

namespace ZenleMex
{
    public static class Texts
    {
        /// <summary>
        /// Not a literal: LoadEnglish builds it from the major and minor numbers in Constants.
        /// </summary>
        public static string Version;

        public static string MainMenu_FullGame;
        public static string MainMenu_UnlockFullGame;
        public static string MainMenu_DemoLevel;
        public static string MainMenu_Options;
        public static string MainMenu_HighScores;
        public static string MainMenu_Exit;
        public static string MainMenu_Credits;

        public static string OptionsMenu_SoundVolume;        
        public static string OptionsMenu_MusicVolume;
        public static string OptionsMenu_Vibration;
        /// <summary>
        /// The two state words that go with OptionsMenu_Vibration, one for each setting.
        /// </summary>
        public static string OptionsMenu_VibrationEnabled;
        public static string OptionsMenu_VibrationDisabled;
        public static string OptionsMenu_SaveOptions;
        public static string OptionsMenu_Back;

        public static string InGameMenu_ContinuePlaying;
        public static string InGameMenu_ExitToMainMenu;
        /// <summary>
        /// Two pieces of one prompt: the first says where the game will be saved, the second asks
        /// for confirmation.
        /// </summary>
        public static string InGameExitMenu_Question1;
        public static string InGameExitMenu_Question2;

        public static string Loading;
        public static string Gamertag;
        public static string Yes;
        public static string No;
        public static string SavedGame;
        public static string Select;
        public static string Back;
        public static string Exit;
        public static string ResetSelected;
        public static string PlayDemo;
        public static string UnlockFullGame;

        public static string World;
        public static string Stage;
        public static string Level;

        public static string Play;
        /// <summary>
        /// PlayAgain, ReplayLastLevel and ReturnToMainMenu are separate choices, each with its own
        /// string.
        /// </summary>
        public static string PlayAgain;
        public static string ExitToMainMenu;
        public static string ReturnToMainMenu;
        public static string ReplayLastLevel;
        public static string NewHighScoreNotice;
        public static string TrialMode;
        public static string FullMode;

        public static string Lives;
        public static string Score;
        public static string TimePlayed;

        public static string ResetSavedGameMenu_Question;

        /// <summary>
        /// Titles and credit lines in the order the fields are declared. The numbered sound lines
        /// continue one another.
        /// </summary>
        public static string CreditsMenu_TitleGeneral;
        public static string CreditsMenu_CreditTALSATOR;
        public static string CreditsMenu_TitleSounds;
        public static string CreditsMenu_CreditSounds1;
        public static string CreditsMenu_CreditSounds2;
        public static string CreditsMenu_CreditSounds3;

        /// <summary>
        /// Holds text before LoadEnglish runs, and LoadEnglish never overwrites it.
        /// </summary>
        public static string Copyright = "©2010  Jordan Vale Crest";
        public static string GameName = "A Jumper Robot Adventure";

        /// <summary>
        /// Numbered fields such as these and GameOverNotice1..3 are consecutive pieces of one
        /// sentence, meant to be read in number order.
        /// </summary>
        public static string DemoNotice1;
        public static string DemoNotice2;
        public static string DemoNotice3;

        public static string GameOverNotice1;
        public static string GameOverNotice2;
        public static string GameOverNotice3;

        public static string HighScoresDemoNotice1;

        /// <summary>
        /// Each field names the action of one controller button or the stick. B's text is split
        /// over B1 and B2 as two halves of one phrase.
        /// </summary>
        public static string ControllerDescription_Stick;
        public static string ControllerDescription_Start;
        public static string ControllerDescription_A;
        public static string ControllerDescription_B1;
        public static string ControllerDescription_B2;
        public static string ControllerDescription_X;

        /// <summary>
        /// Title and text pairs for three message boxes: device selection, device removed, and
        /// purchase not possible. OKMessageBox_Button is the single button label.
        /// </summary>
        public static string DeviceMessageBox_Title;
        public static string DeviceMessageBox_Text;
        public static string DeviceRemovedMessageBox_Title;
        public static string DeviceRemovedMessageBox_Text;
        public static string OKMessageBox_Button;
        public static string CantBuyMessageBox_Title;
        public static string CantBuyMessageBox_Text;

        /// <summary>
        /// Title, two labels and a button caption for the level-completed screen. The labels end in
        /// colons, so a value follows each.
        /// </summary>
        public static string LevelCompletedMenu_Title;
        public static string LevelCompletedMenu_TimeUsed;
        public static string LevelCompletedMenu_FinalScore;
        public static string LevelCompletedMenu_Continue;

        /// <summary>
        /// Four consecutive parts of one message; the sentence begun in EndSequence3 ends in
        /// EndSequence4.
        /// </summary>
        public static string EndSequence1;
        public static string EndSequence2;
        public static string EndSequence3;
        public static string EndSequence4;

        /// <summary>
        /// Two sentences, one per field, shown together in the level selector.
        /// </summary>
        public static string LevelSelectorMenu1;
        public static string LevelSelectorMenu2;

        public static void LoadEnglish()
        {
            // {0} is replaced by the major number and {1} by the minor, giving "Version
            // major.minor" with a dot between them.
            Version = String.Format("Version {0}.{1}", Constants.GameVersionMajor, Constants.GameVersionMinor);

            MainMenu_FullGame = "Full Game";
            MainMenu_DemoLevel = "Trial Level";
            MainMenu_Options = "Options";
            MainMenu_HighScores = "High Scores";
            MainMenu_UnlockFullGame = "Unlock Full Game";
            MainMenu_Exit = "Exit";
            MainMenu_Credits = "Credits";

            InGameMenu_ContinuePlaying = "Continue";
            // Same text as MainMenu_Exit and Exit, but each field can be changed on its own.
            InGameMenu_ExitToMainMenu = "Exit";

            OptionsMenu_SoundVolume = "Sound Volume:";
            OptionsMenu_MusicVolume = "Music Volume:";
            OptionsMenu_Vibration = "Vibration:";
            OptionsMenu_VibrationEnabled = "Enabled";
            OptionsMenu_VibrationDisabled = "Disabled";
            OptionsMenu_SaveOptions = "Save Options";
            OptionsMenu_Back = "Back";

            Loading = "Loading...";
            Gamertag = "Gamertag";
            Yes = "Yes";
            No = "No";
            Exit = "Exit";
            Select = "Select";
            Back = "Back";

            World = "World";
            Level = "Level";
            Stage = "Stage";

            Lives = "Lives";
            Score = "Score";

            TimePlayed = "Time Played";

            Play = "Play";
            PlayAgain = "Play Again";

            SavedGame = "Saved Game";
            ResetSelected = "Reset Selected";
            ExitToMainMenu = "Exit to Main Menu";
            ReturnToMainMenu = "Return to Main Menu";
            ReplayLastLevel = "Replay Last Level";
            NewHighScoreNotice = "You have a new high score!";

            // Ends without a question mark or an object; the prompt is completed from another
            // source.
            ResetSavedGameMenu_Question = "Are you sure you want to reset";

            DemoNotice1 = "This is a trial version. The full game contains";
            DemoNotice2 = "much more levels and the ability to save games";
            DemoNotice3 = "and high scores.";

            HighScoresDemoNotice1 = "Feature not available on the trial version.";

            GameOverNotice1 = "Your score will be reset, and the next";
            GameOverNotice2 = "time you play, the game will start from";
            GameOverNotice3 = "the beginning of the world.";

            // The first of two separate strings, split between the two InGameExitMenu_Question
            // fields.
            InGameExitMenu_Question1 = "The game will be saved at the beginning of the level.";
            InGameExitMenu_Question2 = "Are you sure you want to exit?";

            PlayDemo = "Play Trial";
            UnlockFullGame = "Unlock Full Game";

            // Label for each of the two modes: trial, or full game.
            TrialMode = "Trial Mode";
            FullMode = "Full Game";
            
            ControllerDescription_Stick = "Move, use ladder";
            ControllerDescription_Start = "Pause, menu";
            ControllerDescription_X = "Laser";
            ControllerDescription_A = "Jump, swim, undo ladder";
            // Together with B2 this reads "Use door, lever, info monitor"; the trailing comma
            // joins the two halves.
            ControllerDescription_B1 = "Use door, lever,";
            ControllerDescription_B2 = "info monitor";

            DeviceMessageBox_Title = "Device selection";
            DeviceMessageBox_Text = "Select a device for settings and saved games to continue.";
            DeviceRemovedMessageBox_Title = "Device removed";
            // The whole device-removed message is a single long string with no line breaks.
            DeviceRemovedMessageBox_Text = "Please, insert the device again. If only one device is connected and you continue, that device will be used and its saved games will be overwritten with the current ones.";
            CantBuyMessageBox_Title = "Marketplace";
            CantBuyMessageBox_Text = "Please, use a controller signed in with an account that can buy games in order to unlock the full game.";
            OKMessageBox_Button = "OK";


            LevelCompletedMenu_Title = "Level Completed";
            LevelCompletedMenu_TimeUsed = "Time used:";
            LevelCompletedMenu_FinalScore = "Final score:";
            LevelCompletedMenu_Continue = "Continue";

            EndSequence1 = "We are sorry for trying to harm you.";
            EndSequence2 = "We were under control of the evil robot.";
            // The sentence runs on into EndSequence4, so neither line stands alone.
            EndSequence3 = "Now that you have defeated him, we are";
            EndSequence4 = "free. Thank you very much!";

            LevelSelectorMenu1 = "Congratulations! You have completed the game!";
            LevelSelectorMenu2 = "You can now choose which level you want to play.";

            CreditsMenu_TitleGeneral = "Game programming, design, graphics and music:";
            CreditsMenu_CreditTALSATOR = "Jordan Vale Crest";
            CreditsMenu_TitleSounds = "Sounds:";
            CreditsMenu_CreditSounds1 = "freesound.org contributors:";
            // The leading spaces indent this line and the next beneath CreditSounds1, the line
            // they continue.
            CreditsMenu_CreditSounds2 = "       clipmaker1, humtone, studiofx, leafaudio, zapper7,";
            CreditsMenu_CreditSounds3 = "       farfield, emberfx, kfoley, mullsound, s.rowe";
        }
    }
}
