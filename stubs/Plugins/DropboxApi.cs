// Stand-in for Dropbox.Api (Files upload only), written from Smartscan's callers.
// The account is a local folder: env SMARTSCAN_DROPBOX, or else "dropbox" beside the app's Personal
// folder (<Personal>/../dropbox, i.e. the device data folder's dropbox/). An upload path is taken
// relative to that folder (leading '/' stripped); missing folders are created.
using System;
using System.IO;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    public class DropboxClient
    {
        public DropboxClient(string oauth2AccessToken)
        {
            if (oauth2AccessToken == null)
            {
                throw new ArgumentNullException(nameof(oauth2AccessToken));
            }
            Files = new FilesUserRoutes();
        }

        public FilesUserRoutes Files { get; }

        /// <summary>Read at each upload, so it follows the device's data folder.</summary>
        internal static string AccountFolder()
        {
            var configured = Environment.GetEnvironmentVariable("SMARTSCAN_DROPBOX");
            if (!string.IsNullOrEmpty(configured))
            {
                return Path.GetFullPath(configured);
            }
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            return Path.GetFullPath(Path.Combine(personal, "..", "dropbox"));
        }
    }
}

namespace Dropbox.Api.Files
{
    public abstract class WriteMode
    {
        /// <summary>Replace whatever file is at the path.</summary>
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();

            Overwrite()
            {
            }
        }
    }

    public class FileMetadata
    {
        public FileMetadata(string name, string pathDisplay, ulong size)
        {
            Name = name;
            PathDisplay = pathDisplay;
            Size = size;
        }

        public string Name { get; }
        public string PathDisplay { get; }
        public ulong Size { get; }
    }

    public class FilesUserRoutes
    {
        internal FilesUserRoutes()
        {
        }

        /// <summary>
        /// Stores body at path in the account folder. Without WriteMode.Overwrite an existing file
        /// is a conflict (IOException).
        /// </summary>
        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode = null, Stream body = null)
        {
            var relative = (path ?? string.Empty).TrimStart('/');
            if (relative.Length == 0)
            {
                throw new ArgumentException("An upload needs a file path.", nameof(path));
            }

            var rootFull = DropboxClient.AccountFolder();
            var target = Path.GetFullPath(Path.Combine(rootFull, relative));
            if (!target.StartsWith(rootFull + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new ArgumentException($"Path {path} is outside the account.", nameof(path));
            }
            if (File.Exists(target) && !(mode is WriteMode.Overwrite))
            {
                throw new IOException($"Conflict: {path} already exists.");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var file = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                if (body != null)
                {
                    await body.CopyToAsync(file);
                }
            }

            var display = "/" + Path.GetRelativePath(rootFull, target).Replace(Path.DirectorySeparatorChar, '/');
            return new FileMetadata(Path.GetFileName(target), display, (ulong)new FileInfo(target).Length);
        }
    }
}
