/*
 * Copies a PCLStorage file to a destination and never overwrites an existing file. The single-path
 * overload splits the path and calls the folder-and-name overload. That overload finds or creates
 * the folder, rejects an existing name, creates the file and streams the bytes across.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PCLStorage;

namespace Selvenor.Smartscan.Extensions
{
    public static class PCLStorageExtensions
    {
        public static async Task CopyToAsync(this IFile source, string destinationPath, CancellationToken cancellationToken = default(CancellationToken))
        {
            // For example, "docs/a.jpg" splits into folder "docs" and file name "a.jpg".
            var destinationFolder = Path.GetDirectoryName(destinationPath);
            var destinationFilename = Path.GetFileName(destinationPath);

            await CopyToAsync(source, destinationFolder, destinationFilename, cancellationToken);
        }

        public static async Task CopyToAsync(this IFile source, string destinationFolderPath, string destinationFilename, CancellationToken cancellationToken = default(CancellationToken))
        {
            // If no folder exists at that path, it is created with its missing parents; a relative
            // path is taken under local storage.
            var destFolder = (await FileSystem.Current.GetFolderFromPathAsync(destinationFolderPath, cancellationToken)) ?? await FileSystem.Current.LocalStorage.CreateFolderAsync(destinationFolderPath, CreationCollisionOption.OpenIfExists, cancellationToken);

            // A null name falls back to the source file's own name.
            destinationFilename = destinationFilename ?? source.Name;
            // Any result other than NotFound throws an IOException before anything is created;
            // FailIfExists on the next call also refuses an existing file.
            if (await destFolder.CheckExistsAsync(destinationFilename, cancellationToken) != ExistenceCheckResult.NotFound) throw new IOException("File already exists.");

            var destFile = await destFolder.CreateFileAsync(destinationFilename, CreationCollisionOption.FailIfExists, cancellationToken);
            // Both streams are disposed once the copy ends, and the copy uses a 100-byte buffer.
            using (var src = await source.OpenAsync(PCLStorage.FileAccess.Read, cancellationToken))
            using (var dest = await destFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite, cancellationToken))
                await src.CopyToAsync(dest, 100, cancellationToken);
        }
    }
}
