/*
 * Uploads a local file to Dropbox and overwrites any file at the target path. It returns the
 * caught exception instead of throwing, so a null result means either success or a missing local
 * file.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Dropbox.Api;
using Dropbox.Api.Files;
using Selvenor.Smartscan.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.DropBoxCloudStorage))]

namespace Selvenor.Smartscan.Droid.Services
{
    class DropBoxCloudStorage : ICloudStorage
    {
        public async Task<Exception> Upload(string filepath, string filename, string hostPath = null, string hostFilename = null)
        {
            Exception exception = null;

			if (!System.IO.File.Exists(filepath))
		    {
		        return null;                       
		    }

			try
            {
                byte[] fileContents = System.IO.File.ReadAllBytes(filepath);
                // With hostPath "/backups" and filename a.bak the path is /backups/a.bak, and a
                // null hostPath gives /a.bak.
                var path = $"{hostPath}/{filename}";

                // A non-blank hostFilename replaces filename in the remote path.
                if(!string.IsNullOrWhiteSpace(hostFilename))
                    path = $"{hostPath}/{hostFilename}";

                await DropboxMgr.Client.Files.UploadAsync(
                    path,
                    WriteMode.Overwrite.Instance,
                    body: new System.IO.MemoryStream(fileContents));
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return exception;
        }
    }
}
