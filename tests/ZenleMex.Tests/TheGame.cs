using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using ZenleMex.Stubs;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleMex.Tests
{
    /// <summary>
    /// The one running game of the test run, started as Program.Main starts it and stepped frame
    /// by frame on a thread of its own, since SDL and OpenGL stay on the thread that made them.
    /// Input comes from the virtual pad of stubs/.
    /// </summary>
    public static class TheGame
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        static Thread GameThread;
        static object Platform;
        static MethodInfo PumpEvents;

        public static MideNia Game;
        static string Storage;

        /// <summary>The folder the storage stand-in uses for this run; asking for it starts the game.</summary>
        public static string StorageFolder
        {
            get
            {
                if (Storage == null)
                    Do(() => { });
                return Storage;
            }
        }
        /// <summary>What the first start read from the storage device, which the harness seeds.</summary>
        public static int SoundVolumeBarsAtStart, HighScoresAtStart;

        public static ECurrentMenu Menu { get { return Globals.GameMenu.CurrentMenu; } }

        /// <summary>The game has asked its platform to close (Game.Exit) since it was last at the title.</summary>
        public static bool Exiting
        {
            get { return (int)ExitCount.GetValue(Platform) > 0; }
        }

        static FieldInfo ExitCount { get { return Platform.GetType().GetField("_isExiting", BindingFlags.Instance | BindingFlags.NonPublic); } }

        /// <summary>Waits up to five seconds for work the game does on a thread of its own.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++)
                Thread.Sleep(20);
            return condition();
        }

        /// <summary>Runs the action on the game thread and waits for it.</summary>
        public static void Do(Action action)
        {
            lock (Work)
            {
                if (GameThread == null)
                {
                    GameThread = new Thread(() => { foreach (Action work in Work.GetConsumingEnumerable()) work(); }) { IsBackground = true };
                    GameThread.Start();
                    Run(Start);
                }
            }
            Run(action);
        }

        static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                throw new Exception("on the game thread: " + error.Message, error);
        }

        static void Start()
        {
            Storage = Path.Combine(Path.GetTempPath(), "zenlemex-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ZENLEMEX_STORAGE", Storage);
            string container = Path.Combine(Storage, Texts.GameName);
            Directory.CreateDirectory(container);
            File.WriteAllText(Path.Combine(container, "Options.dat"), "<?xml version=\"1.0\"?><CGameOptions><VibrationEnabled>true</VibrationEnabled><SoundVolumeBars>17</SoundVolumeBars><MusicVolumeBars>30</MusicVolumeBars></CGameOptions>");
            File.WriteAllText(Path.Combine(container, "HighScores.dat"), "<?xml version=\"1.0\"?><ArrayOfCGameData><CGameData><Gamertag>Seed</Gamertag><World>1</World><Stage>2</Stage><Score>500</Score></CGameData></ArrayOfCGameData>");
            GameElements.DefineElements();
            Game = new MideNia();
            Globals.GameInstance = Game;
            Game.IsFixedTimeStep = false;
            Globals.MyGraphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
            Platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
            PumpEvents = Platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);
            Frames(1);
            VirtualGamePad.Attach();
            for (int i = 0; i < 100 && Globals.GameMenu.CurrentMenu != ECurrentMenu.Main; i++)
                Frames(1);
            SoundVolumeBarsAtStart = Globals.GameOptions.SoundVolumeBars;
            HighScoresAtStart = Globals.HighScores.Count;
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PumpEvents.Invoke(Platform, null);
                Game.RunOneFrame();
            }
        }

        public static void Step(int frames = 1)
        {
            Do(() => Frames(frames));
        }

        /// <summary>Steps until the condition holds; false if it did not within maxFrames.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames)
        {
            bool met = false;
            Do(() =>
            {
                for (int i = 0; i < maxFrames && !(met = condition()); i++)
                    Frames(1);
            });
            return met;
        }

        public static void Hold(Buttons button, bool pressed)
        {
            Do(() => VirtualGamePad.Set(button, pressed));
        }

        /// <summary>The left stick, -1 to 1 on each axis (Y up).</summary>
        public static void Stick(float x, float y = 0)
        {
            Do(() => VirtualGamePad.SetLeftStick(x, y));
        }

        /// <summary>Waits for the screen fade of the menus to end.</summary>
        public static void FinishFade()
        {
            StepUntil(() => FadeToBlack.FadeToBlackStatus == EFadeToBlackStatus.Inactive, 200);
            Step(2);
        }

        /// <summary>Back at the title, as the game resets to it.</summary>
        public static void ToTitle(bool trial = true)
        {
            Do(() =>
            {
                Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = trial;
                Globals.TestLevelMode = null;
                FadeToBlack.FadeToBlackStatus = EFadeToBlackStatus.Inactive;
                ExitCount.SetValue(Platform, 0);
                Game.ResetGame();
            });
            Step(2);
        }

        /// <summary>Writes the level and plays it from its starting door as a game of that world and stage.</summary>
        public static void Play(LevelWriter level, int world = 1, int stage = 1)
        {
            Play(level, new CGameData { World = world, Stage = stage });
        }

        /// <summary>Writes the level and plays it from its starting door with that game data.</summary>
        public static void Play(LevelWriter level, CGameData game)
        {
            Do(() =>
            {
                string path = Path.Combine(Storage, "level.lvl");
                level.Save(path);
                FadeToBlack.FadeToBlackStatus = EFadeToBlackStatus.Inactive;
                VirtualGamePad.SetLeftStick(0, 0);
                Globals.DemoReplayMode = false;
                Globals.GameData = game;
                Game.LoadLevelFromFile(path);
                Globals.GameMenu.DisableMenu();
                Game.PlayLevel();
            });
            StepUntil(() => Globals.InGameFadeToBlackStatus == EFadeToBlackStatus.Inactive, 100);
        }

        /// <summary>Presses and releases a button, as a player taps it.</summary>
        public static void Press(Buttons button, int holdFrames = 3)
        {
            Hold(button, true);
            Step(holdFrames);
            Hold(button, false);
            Step(3);
        }
    }
}
