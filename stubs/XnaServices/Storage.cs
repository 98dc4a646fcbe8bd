// Stand-in for Microsoft.Xna.Framework.Storage (the XNA 3.1 storage device), which MonoGame lacks.
// A container is a real folder for its title under the user's data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer : IDisposable
    {
        /// <summary>The program's own folder.</summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }

        public string Path { get; private set; }

        internal StorageContainer(string titleName)
        {
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName);
            Directory.CreateDirectory(Path);
        }

        public void Dispose() { }
    }
}
