/*
 * Drives the title screen and its menus with virtual pad presses through TheGame, which runs one
 * shared game on a thread of its own, and checks which menu is reached, what options and files get
 * stored, and how trial and full game differ. Each test starts with ToTitle, so it begins at the
 * main menu whatever the previous test left behind. Tests that change options or trial mode put
 * them back before they end, because every test shares the same Globals. SelectMainMenuItem counts
 * DPadDown presses from the cursor's starting item, so it must follow a fresh ToTitle.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace ZenleMex.Tests
{
    /// <summary>The title and its menus, driven with the virtual pad.</summary>
    public class MenuTests
    {
        /// <summary>
        /// The folder inside the run's storage folder where the game writes its .dat files; reading
        /// StorageFolder starts the game if it has not started yet.
        /// </summary>
        static string Container { get { return Path.Combine(TheGame.StorageFolder, Texts.GameName); } }

        [Fact]
        public void StartLoadsTheStoredDataAndShowsTheMainMenuOverTheDemoReplay()
        {
            // The first step starts the game, which reads the Options.dat and HighScores.dat
            // seeded by the harness; the values checked next were captured at that start, because
            // later tests change the live options.
            TheGame.Step();
            Assert.Equal(17, TheGame.SoundVolumeBarsAtStart);
            Assert.Equal(1, TheGame.HighScoresAtStart);
            Assert.Equal(5, Globals.SavedGames.Length);
            TheGame.ToTitle();
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
            Assert.True(Globals.DemoReplayMode);
            Assert.Same(Songs.GameSongs[EGameSong.Title], Songs.CurrentSong);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // demo.ris drives the robot behind the menu.
            int x = Globals.Robot.Rectangle.X;
            // Nothing touches the pad here, so a move of more than 100 pixels in 200 frames can
            // only come from the demo replay.
            TheGame.Step(200);
            Assert.True(Globals.Robot.Rectangle.X > x + 100);
        }

        [Fact]
        public void UpAndDownSkipTheDisabledFullGameItemInTrialMode()
        {
            TheGame.ToTitle();
            // The cursor starts on Trial Level; up skips the disabled Full Game and wraps to Exit.
            TheGame.Press(Buttons.DPadUp);
            // In trial, Exit leads to an ad screen first instead of closing the game.
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.DemoAdBeforeExit, TheGame.Menu);
            TheGame.ToTitle();
            // From Exit, down wraps to Full Game, which is skipped, to Trial Level.
            TheGame.Press(Buttons.DPadUp);
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.DemoAdBeforePlaying, TheGame.Menu);
        }

        [Fact]
        public void OptionsAreChangedSavedAndReadBack()
        {
            TheGame.ToTitle();
            // Resets the options on the game thread so the bar counts below start from the
            // defaults.
            TheGame.Do(() => Globals.GameOptions = new CGameOptions());
            // Item 4 is Options; in trial that takes 3 presses down from item 1.
            SelectMainMenuItem(4);
            Assert.Equal(ECurrentMenu.Options, TheGame.Menu);
            // The sound bar stops at 30; the music bar goes down.
            TheGame.Press(Buttons.DPadRight);
            // A right press at the default level leaves the sound at TotalVolumeBars.
            Assert.Equal(Constants.TotalVolumeBars, Globals.GameOptions.SoundVolumeBars);
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.DPadLeft);
            TheGame.Press(Buttons.DPadLeft);
            // Two left presses take the music bar from 30 to 28.
            Assert.Equal(28, Globals.GameOptions.MusicVolumeBars);
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.DPadRight);
            // Right on the vibration row switches it off; the defaults have it on.
            Assert.False(Globals.GameOptions.VibrationEnabled);
            TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.A);
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);

            // The options are written by a thread of the game's own, so the file is reloaded for
            // up to five seconds until it holds 28 music bars.
            Assert.True(TheGame.Eventually(() => { Globals.LoadOptions(); return Globals.GameOptions.MusicVolumeBars == 28; }));
            Assert.False(Globals.GameOptions.VibrationEnabled);
            // Restores the defaults both in memory and on disk, so later tests and starts do not
            // read 28 bars with vibration off.
            TheGame.Do(() => { Globals.GameOptions = new CGameOptions(); Globals.SaveOptions(); });
        }

        [Fact]
        public void VolumeBarsStopAtZero()
        {
            TheGame.ToTitle();
            // Starting from 1 bar, the first left press reaches 0 and the second must not go below
            // it.
            TheGame.Do(() => Globals.GameOptions = new CGameOptions { SoundVolumeBars = 1 });
            SelectMainMenuItem(4);
            TheGame.Press(Buttons.DPadLeft);
            TheGame.Press(Buttons.DPadLeft);
            Assert.Equal(0, Globals.GameOptions.SoundVolumeBars);
            TheGame.Do(() => Globals.GameOptions = new CGameOptions());
        }

        [Fact]
        public void UnlockFullGameTellsThatNobodyCanBuyAndStaysInTrial()
        {
            TheGame.ToTitle();
            var messages = new StringWriter();
            TextWriter error = Console.Error;
            // The can't-buy message is checked on standard error, so that stream is captured; the
            // finally puts the old writer back even if the selection throws.
            Console.SetError(messages);
            try
            {
                SelectMainMenuItem(2);
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains(Texts.CantBuyMessageBox_Text, messages.ToString());
            Assert.True(Globals.IsTrial);
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
        }

        [Fact]
        public void HighScoresShowAnAdInTrialAndTheListInTheFullGame()
        {
            TheGame.ToTitle();
            SelectMainMenuItem(3);
            Assert.Equal(ECurrentMenu.DemoAdForHighScores, TheGame.Menu);
            TheGame.Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);

            // In the full game, item 3 also takes 2 presses: from item 0, skipping the disabled
            // item 2.
            TheGame.ToTitle(trial: false);
            SelectMainMenuItem(3);
            Assert.Equal(ECurrentMenu.HighScores, TheGame.Menu);
            TheGame.Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
            // Returns to trial mode, which the other tests expect.
            TheGame.ToTitle();
        }

        [Fact]
        public void CreditsOpenAndGoBack()
        {
            TheGame.ToTitle();
            SelectMainMenuItem(5);
            Assert.Equal(ECurrentMenu.Credits, TheGame.Menu);
            TheGame.Press(Buttons.B);
            Assert.Equal(ECurrentMenu.Main, TheGame.Menu);
        }

        [Fact]
        public void ExitWritesTheSavedGamesAndClosesTheGame()
        {
            TheGame.ToTitle(trial: false);
            // The file is deleted first, so finding it afterwards shows that Exit wrote it.
            File.Delete(Path.Combine(Container, "SavedGames.dat"));
            SelectMainMenuItem(6);
            // The saved games are written and the game closes only after the fade ends.
            TheGame.FinishFade();
            Assert.True(File.Exists(Path.Combine(Container, "SavedGames.dat")));
            // Exiting reads the platform's exit counter, which ToTitle sets back to 0.
            Assert.True(TheGame.Exiting);
            TheGame.ToTitle();
        }

        /// <summary>Moves the cursor of the main menu from its start to the item and presses A.</summary>
        internal static void SelectMainMenuItem(int index)
        {
            // Trial mode starts on item 1 past the disabled Full Game; the full game starts on item
            // 0 and skips the disabled Unlock Full Game (2).
            int presses = Globals.IsTrial ? index - 1 : (index > 2 ? index - 1 : index);
            // For example, index 4 gives 3 presses in trial (starting from item 1), and index 5 in
            // the full game gives 4 presses (starting from item 0 and skipping item 2).
            for (int i = 0; i < presses; i++)
                TheGame.Press(Buttons.DPadDown);
            TheGame.Press(Buttons.A);
        }
    }
}
