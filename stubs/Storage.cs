// Stand-in for Microsoft.Xna.Framework.Storage (the console's storage device), which MonoGame does
// not have. The one device is a folder: ZENLEMEX_STORAGE when set, else ~/.local/share/ZenleMex.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("ZENLEMEX_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ZenleMex");
            var container = new StorageContainer { Path = System.IO.Path.Combine(root, titleName) };
            Directory.CreateDirectory(container.Path);
            return container;
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path { get; internal set; }

        public void Dispose() { }
    }
}
