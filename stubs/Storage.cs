// Replacement for the platform's storage devices (Microsoft.Xna.Framework.Storage), which MonoGame
// does not have. The selector picks this machine's one device; a container is a folder named after
// the container under the user's local application data (XDG_DATA_HOME or ~/.local/share), and its
// files are real files. Begin calls run asynchronously and call back as the platform did.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        static readonly StorageDevice local = new StorageDevice();

        public bool IsConnected
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Begin(() => local, callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Begin(() => new StorageContainer(Path.Combine(root, displayName)), callback, state);
        }

        /// <summary>Waits for the container to be opened and returns it.</summary>
        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        static Task<T> Begin<T>(Func<T> open, AsyncCallback callback, object state)
        {
            Task<T> task = Task.Factory.StartNew(_ => open(), state);
            if (callback != null)
                task.ContinueWith(done => callback(done));
            return task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        public void Dispose()
        {
        }
    }
}
