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
        public static string StorageFolder;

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
            StorageFolder = Path.Combine(Path.GetTempPath(), "zenlemex-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ZENLEMEX_STORAGE", StorageFolder);
            GameElements.DefineElements();
            Game = new MideNia();
            Globals.GameInstance = Game;
            Game.IsFixedTimeStep = false;
            Platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
            PumpEvents = Platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);
            Frames(1);
            VirtualGamePad.Attach();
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
