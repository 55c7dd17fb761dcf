// Stand-in for the console's Microsoft.Xna.Framework.Storage, which MonoGame does not have. The
// storage device is a folder on this machine: SavedGames under the user's local application data.
#region Using Statements
using System;
using System.IO;
#endregion

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// This machine's one storage device; deleting its folder unplugs it.
    /// </summary>
    public class StorageDevice
    {
        private readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames");

        internal StorageDevice()
        {
            Directory.CreateDirectory(folder);
        }

        public bool IsConnected { get { return Directory.Exists(folder); } }

        /// <summary>
        /// Creates the named folder on the device.
        /// </summary>
        public StorageContainer OpenContainer(string name)
        {
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(folder, name)).FullName);
        }
    }

    /// <summary>
    /// A game's folder on the storage device.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
