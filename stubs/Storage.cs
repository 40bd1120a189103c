// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame does not have. It is not
// the console's storage: the one "device" is a folder on this machine, named by the environment
// variable BRABEDOR_SAVE_DIR, or else LocalApplicationData/BRABEDOR. Guide's storage device
// selector hands it out.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string mFolder;

        internal StorageDevice()
        {
            mFolder = Environment.GetEnvironmentVariable("BRABEDOR_SAVE_DIR");
            if (string.IsNullOrEmpty(mFolder))
            {
                mFolder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRABEDOR");
            }
            Directory.CreateDirectory(mFolder);
        }

        /// <summary>
        /// False once the folder is gone, like a memory unit pulled out.
        /// </summary>
        public bool IsConnected
        {
            get { return Directory.Exists(mFolder); }
        }

        /// <summary>
        /// Free bytes of the disk that holds the folder.
        /// </summary>
        public long FreeSpace
        {
            get { return new DriveInfo(mFolder).AvailableFreeSpace; }
        }

        /// <summary>
        /// The container is a sub-folder of the device folder, made on first use.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(mFolder, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        private readonly string mPath;
        private bool mDisposed;

        internal StorageContainer(string path)
        {
            mPath = path;
        }

        /// <summary>
        /// The folder the game runs from.
        /// </summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        public string Path
        {
            get
            {
                if (mDisposed) throw new ObjectDisposedException("StorageContainer");
                return mPath;
            }
        }

        /// <summary>
        /// Files are written straight to the folder, so closing only ends this container's use.
        /// </summary>
        public void Dispose()
        {
            mDisposed = true;
        }
    }
}
