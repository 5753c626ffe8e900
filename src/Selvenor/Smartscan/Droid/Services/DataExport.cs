/*
 * Copies the app's SQLite database from the personal folder to a timestamped .bak file at the
 * external storage root, on a worker thread. It returns the backup's full path, or null when that
 * root directory is missing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.DataExport))]

namespace Selvenor.Smartscan.Droid.Services
{
    class DataExport : IDataExport
    {
        public async Task<string> Process()
        {
            return await Task.Run(() => 
			{
                var backupFolderpath = Android.OS.Environment.ExternalStorageDirectory.Path;

				if (!Directory.Exists(backupFolderpath))
				{
					return null;
				}
				
				var nowTime = DateTimeOffset.UtcNow.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
		
				// Needs DatabaseName to have at least two dot-separated parts, and only the first
				// two are used; e.g. data.db with acronym ABC gives data_ABC_<timestamp>.db.bak.
				var dbNameParts = ViewModels.SessionViewModel.DatabaseName.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				var dbFilename = $"{dbNameParts[0]}_{ViewModels.SessionViewModel.Tenant.Acronym}_{nowTime}.{dbNameParts[1]}.bak";
				var dbBackupFilepath = Path.Combine(backupFolderpath, dbFilename);	
				var docsFolderpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var docsDbFilepath = Path.Combine(docsFolderpath, ViewModels.SessionViewModel.DatabaseName);
				// File.Copy without overwrite throws if a backup with the same name, down to the
				// second, already exists.
				File.Copy(docsDbFilepath, dbBackupFilepath);

				return dbBackupFilepath;
			});
        }
    }
}
