// Stand-in for Plugin.Media (and Plugin.Media.Abstractions), written from Smartscan's callers.
// The camera and the gallery are the device: a Forms prompt on the current page asks for the path
// of a picture or video file (Cancel or an empty answer = the user backed out, null).
// Take*: the file is copied into <Personal>/<options.Directory>/<options.Name> as the plugin stores
// a capture; MediaFile.Path is that copy and AlbumPath the original. Pick*: both are the file.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugins;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
    }

    public class MediaFile : IDisposable
    {
        bool disposed;

        public MediaFile(string path, string albumPath)
        {
            Path = path;
            AlbumPath = albumPath;
        }

        public string Path { get; }
        public string AlbumPath { get; }

        /// <summary>A new stream over the file on each call.</summary>
        public Stream GetStream()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();
    }

    internal class DeviceMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public bool IsTakeVideoSupported => true;
        public bool IsPickVideoSupported => true;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var original = await AskPathAsync("Camera", "Path of a picture file");
            return original == null ? null : Store(original, options);
        }

        public async Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            var original = await AskPathAsync("Video camera", "Path of a video file");
            return original == null ? null : Store(original, options);
        }

        public async Task<MediaFile> PickPhotoAsync()
        {
            var file = await AskPathAsync("Gallery", "Path of a picture file");
            return file == null ? null : new MediaFile(file, file);
        }

        public async Task<MediaFile> PickVideoAsync()
        {
            var file = await AskPathAsync("Gallery", "Path of a video file");
            return file == null ? null : new MediaFile(file, file);
        }

        /// <summary>The full path of an existing file the user gave, or null when cancelled.</summary>
        static async Task<string> AskPathAsync(string title, string message)
        {
            var answer = await Screen.Ask(
                page => page.DisplayPromptAsync(title, message, "OK", "Cancel", "/path/to/file"),
                $"[{title}] {message} (no screen: cancelled)",
                (string)null);
            if (string.IsNullOrWhiteSpace(answer))
            {
                return null;
            }

            var path = Path.GetFullPath(answer.Trim());
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"No file at {path}.", path);
            }
            return path;
        }

        /// <summary>
        /// Copies the capture into the app's Personal folder under options.Directory, named
        /// options.Name; a name already taken gets "_1", "_2"... before its extension.
        /// </summary>
        static MediaFile Store(string original, StoreCameraMediaOptions options)
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var folder = string.IsNullOrEmpty(options?.Directory) ? personal : Path.Combine(personal, options.Directory);
            Directory.CreateDirectory(folder);

            var name = string.IsNullOrEmpty(options?.Name) ? Path.GetFileName(original) : options.Name;
            var target = Path.Combine(folder, name);
            for (var n = 1; File.Exists(target); n++)
            {
                target = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(name)}_{n}{Path.GetExtension(name)}");
            }

            File.Copy(original, target);
            return new MediaFile(target, original);
        }
    }
}
