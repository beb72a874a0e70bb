// Replacement for Microsoft.Xna.Framework.Storage, which MonoGame does not have: the device is the
// local disk, and a container is a real folder under MOLES_SAVE_DIR (default: the user's
// ~/.local/share/Moles), created when it is opened.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("MOLES_SAVE_DIR");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Moles");
                return root;
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Path.Combine(RootPath, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
