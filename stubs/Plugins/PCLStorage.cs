// Stand-in for PCLStorage (1.0 shape), written from Smartscan's callers: real files and folders.
// LocalStorage is the app's Personal folder (Environment.SpecialFolder.Personal, created if missing).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Backs the storage interfaces with real System.IO files and folders. This enum has no
    /// GenerateUniqueName member, unlike PCLStorage's, so callers here cannot ask for a unique name
    /// on a collision.
    /// </summary>
    public enum CreationCollisionOption
    {
        FailIfExists,
        ReplaceExisting,
        OpenIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        /// <summary>The folder at that full path, or null when there is none.</summary>
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default);
        /// <summary>The file at that full path, or null when there is none.</summary>
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Has only Path and four methods, unlike PCLStorage's IFolder, which also offers Name,
    /// DeleteAsync, GetFolderAsync, GetFilesAsync and GetFoldersAsync.
    /// </summary>
    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Has no Path, RenameAsync or MoveAsync, unlike PCLStorage's IFile, which has all three.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();
    }

    internal class LocalFileSystem : IFileSystem
    {
        public IFolder LocalStorage
            => new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));

        public async Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Directory.Exists(path) ? new LocalFolder(path) : null;
        }

        public async Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return File.Exists(path) ? new LocalFile(path) : null;
        }
    }

    internal class LocalFolder : IFolder
    {
        public LocalFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public async Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, desiredName);
            if (File.Exists(path))
            {
                throw new IOException($"A file named {desiredName} is in the way.");
            }
            if (Directory.Exists(path))
            {
                switch (option)
                {
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException($"Folder {desiredName} already exists.");
                    case CreationCollisionOption.ReplaceExisting:
                        Directory.Delete(path, true);
                        break;
                }
            }
            Directory.CreateDirectory(path);
            return new LocalFolder(path);
        }

        public async Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, desiredName);
            if (Directory.Exists(path))
            {
                throw new IOException($"A folder named {desiredName} is in the way.");
            }
            if (File.Exists(path))
            {
                switch (option)
                {
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException($"File {desiredName} already exists.");
                    case CreationCollisionOption.OpenIfExists:
                        return new LocalFile(path);
                }
            }
            // New, or replacing: an empty file.
            File.WriteAllBytes(path, Array.Empty<byte>());
            return new LocalFile(path);
        }

        public async Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"File {name} not found in {Path}.", path);
            }
            return new LocalFile(path);
        }

        public async Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            if (File.Exists(path))
            {
                return ExistenceCheckResult.FileExists;
            }
            return Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound;
        }
    }

    internal class LocalFile : IFile
    {
        readonly string path;

        public LocalFile(string path)
        {
            this.path = path;
        }

        public string Name => Path.GetFileName(path);

        public async Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return fileAccess == FileAccess.Read
                ? new FileStream(path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)
                : new FileStream(path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read);
        }

        public async Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"File {Name} not found.", path);
            }
            File.Delete(path);
        }
    }
}
