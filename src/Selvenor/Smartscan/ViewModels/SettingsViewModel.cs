/*
 * Backs the general settings page: the constructor reads the sync server base address, app version
 * and last sync date once, and the page offers backup, data reset, log export and close. Backup
 * and reset ask for confirmation first, then show a loading indicator that is cleared on both
 * success and failure. Reset deletes the database file, recreates it through the shared session
 * and then logs out. Close is disabled while this view model or the session is busy, and during
 * login it sends the initial sync message after leaving the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PCLStorage;

using Xamarin.Forms;

using Selvenor.Smartscan;
using Selvenor.Smartscan.Services;

namespace Selvenor.Smartscan.ViewModels
{
    internal class SettingsViewModel : BaseViewModel
	{
        public string SyncUrl { get; private set; }
        public string AppVersion { get; private set; }
        public string LastSyncDate { get; private set; }

        private readonly SessionViewModel sessionViewModel;
		public SettingsViewModel()
		{
            sessionViewModel = SessionViewModel.Instance;

            var syncService = DependencyService.Get<ISyncService>();
            var platformInfo = DependencyService.Get<IPlatformInfo>();

            // Extract server URL base.
            var uri = syncService.ServiceUri;
            SyncUrl = string.Format("{0}{1}{2}", uri.Scheme, Uri.SchemeDelimiter, uri.Authority);

            // Get sync data
            LastSyncDate = syncService.Configuration.LastSyncDate.ToString("ddd dd, MMM yyyy @ HH:mm:ss G\\MT");
            AppVersion = platformInfo.AppVersion;
		}

        #region ExportDbCommand
        private Command exportDbCommand;
        public Command ExportDbCommand
        {
            get
            {
                return exportDbCommand ?? (exportDbCommand = new Command(async () => await ExecuteExportDbCommand()));
            }
        }
        async Task ExecuteExportDbCommand()
        {
            // If the user declines, the command returns before the loading indicator is shown, so
            // there is nothing to hide.
            var res = await Dialog.ConfirmAsync("Do you really want to backup now?", "Confirmation", "Yes", "No");
            if (! res)
            {
                return;
            }

            Dialog.ShowLoading(" Backing up data...");

            try
            {
                // NewInstance gives each backup its own IDataExport instead of a shared one.
                var dataExport = DependencyService.Get<IDataExport>(DependencyFetchTarget.NewInstance);
                string path = await dataExport.Process();
                Dialog.HideLoading();

                // A null or empty path from Process is read as no external card, not as an error.
                if (! String.IsNullOrEmpty(path))
                {
                    await Dialog.AlertAsync("Backup path: " + path);
                }
                else
                {
                    await Dialog.AlertAsync("No external card found.");
                }
            }
            catch (Exception ex)
            {
                Dialog.HideLoading();
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }
        #endregion

        #region ResetDbCommand
        private Command resetDbCommand;
        public Command ResetDbCommand
        {
            get
            {
                return resetDbCommand ?? (resetDbCommand = new Command(async () => await ExecuteResetDbCommand()));
            }
        }
        async Task ExecuteResetDbCommand()
        {
            var ok = await Dialog.ConfirmAsync("Resetting removes all selvenor data from your device. Would you want to proceed now?", "Confirmation", "Yes", "No");
            if (! ok)
            {
                return;
            }

            Dialog.ShowLoading("Resetting data...");

            try
            {
                var rootFolder = FileSystem.Current.LocalStorage;        // PClStorage
                // If the lookup or delete fails, the catch hides the loader, and the recreate and
                // logout steps are skipped.
                var dbFile = await rootFolder.GetFileAsync(SessionViewModel.DatabaseName);
                await dbFile.DeleteAsync();
                // Runs after the delete, so the existence check finds no file and a new database
                // is created.
                await sessionViewModel.CreateDatabaseIfNotExistAsync();
                // The loader is hidden before Logout so it does not stay up while Logout runs.
                Dialog.HideLoading();

                await sessionViewModel.Logout();
            }
            catch (Exception ex)
            {
                Dialog.HideLoading();
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }
        #endregion

        #region ExportLogCommand
        private Command exportLogCommand;
        public Command ExportLogCommand
        {
            get { return exportLogCommand ?? (exportLogCommand = new Command(async () => await ExecuteExportLogCommand())); }
        }
        async Task ExecuteExportLogCommand()
        {
            try
            {
                var localStorage = FileSystem.Current.LocalStorage;
                var existsRes = await localStorage.CheckExistsAsync(SessionViewModel.LogFilename);
                if (existsRes == ExistenceCheckResult.NotFound)
                {
                    Dialog.Toast("No log yet.");
                    return;
                }

                Dialog.ShowLoading("Sending log...");

                var time = DateTimeOffset.UtcNow.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // LogFilename needs a dot; for log.txt the parts are log and txt, and if there are
                // more dots, parts after the second are ignored.
                var fileParts = SessionViewModel.LogFilename.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);   // remove .txt
                // For log.txt and acronym ABC this gives log_ABC_<yyyyMMdd_HHmmss>.txt, with the
                // stamp in UTC.
                var fileName = String.Format(@"{0}_{1}_{2}.{3}", fileParts[0], SessionViewModel.Tenant.Acronym, time, fileParts[1]);

                var cloudStorage = DependencyService.Get<ICloudStorage>();
                // Upload returns its failure instead of throwing; rethrowing sends it to the red
                // toast below.
                var ex = await cloudStorage.Upload(System.IO.Path.Combine(localStorage.Path, SessionViewModel.LogFilename), SessionViewModel.LogFilename, null, fileName); // Dropbox
                if (ex != null)
                {
                    throw ex;
                }

                Dialog.HideLoading();
                Dialog.Toast("Sending log completed.");
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                Dialog.HideLoading();
                // Failure is shown as a one-second red toast, while success uses a plain toast.
                var config = new ToastConfig("Sending log failed.")
                    {
                        BackgroundColor = System.Drawing.Color.Red,
                        Duration = TimeSpan.FromMilliseconds(1000)
                    };
                Dialog.Toast(config);
            }
        }
        #endregion

        #region CloseCommand
        private Command closeCommand;
        public Command CloseCommand
        {
            get
            {
                // The predicate disables Close while this view model or the shared session is
                // busy; Command checks it again when its can-execute state is refreshed.
                return closeCommand ?? (closeCommand = new Command(async () => await ExecuteCloseCommand(),
                                                                   () => ! IsBusy && ! sessionViewModel.IsBusy));
            }
        }
        protected async Task ExecuteCloseCommand()
		{
			try
			{
				await NavigationService.RemoveLastFromBackStackAsync();

				// Checked after the page has been popped; while logging in, InitialSyncDone is
				// sent to its subscribers with this view model as the sender.
				if (SessionViewModel.IsLoggingIn)
				{
					MessagingCenter.Send(this, Messages.InitialSyncDone);
				}
			}
			catch (Exception ex)
			{
				Log.Error(null, ex);
				ShowErrorMessage();
			}
		}
        #endregion
	}
}
