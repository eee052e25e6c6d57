// Stand-in for Microsoft.Xna.Framework.GamerServices (the console's guide, sign-in and
// marketplace), which MonoGame does not have. Only the members the game calls are here: there is
// no guide overlay, nobody is signed in, nothing can be bought and the game is always a trial.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("ZenleMex.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        public static bool IsVisible { get { return false; } }

        /// <summary>The purchase check: unpaid. Only a test's own call may change it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static IAsyncResult BeginShowMessageBox(string title, string text, System.Collections.Generic.IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Error.WriteLine(title + ": " + text);
            return Complete(null, callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            return Complete(new Storage.StorageDevice(), callback, state);
        }

        public static Storage.StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (Storage.StorageDevice)((CompletedResult)result).Value;
        }

        /// <summary>Nothing can be bought here.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            var result = new CompletedResult { Value = value, AsyncState = state };
            callback?.Invoke(result);
            return result;
        }

        class CompletedResult : IAsyncResult
        {
            public object Value;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; set; }
    }

    public class SignedInGamer
    {
        public string Gamertag { get; set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        /// <summary>Nobody is signed in on any index.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
