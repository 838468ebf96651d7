// Stand-in for the console's storage device (Microsoft.Xna.Framework.Storage). The one device is a
// folder: each container is a subfolder of StorageDevice.Root (the user's local application data),
// and the container's files are real files in it.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>The folder that holds the containers; tests point it at a temporary folder.</summary>
        public static string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AirportAnarchy");

        /// <summary>The device is there while its folder is, or can be made.</summary>
        public bool IsConnected
        {
            get
            {
                try { Directory.CreateDirectory(Root); return true; }
                catch (IOException) { return false; }
                catch (UnauthorizedAccessException) { return false; }
            }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            var result = new CompletedResult(state, new StorageDevice());
            if (callback != null) callback(result);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            var result = new CompletedResult(state, new StorageContainer(Path.Combine(Root, displayName)));
            if (callback != null) callback(result);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string theFolder)
        {
            folder = theFolder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file) { return File.Exists(Path.Combine(folder, file)); }

        public void DeleteFile(string file) { File.Delete(Path.Combine(folder, file)); }

        public Stream CreateFile(string file) { return File.Create(Path.Combine(folder, file)); }

        public Stream OpenFile(string file, FileMode mode) { return File.Open(Path.Combine(folder, file), mode); }

        public void Dispose() { }
    }
}
