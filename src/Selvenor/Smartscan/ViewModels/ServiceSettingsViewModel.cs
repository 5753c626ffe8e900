/*
 * Backs the page where the sync server address is viewed and changed, and where the log file can
 * be exported. The constructor reads the current service URI, the app version and the last sync
 * date once, and SyncUrl is the one property here with a notifying setter, so edits from the view
 * flow into it. SetSyncUrlCommand checks SyncUrl, passes the parsed URI to the sync service and
 * then pops the page. ResetSyncUrlCommand only refills the field, so the service changes only
 * after a later set. Each command catches its own errors and shows them as dialogs instead of
 * letting them propagate.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Selvenor.Smartscan.Services;
using Selvenor.Smartscan.Utilities;

using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class ServiceSettingsViewModel : BaseViewModel
	{
        #region SyncUrl Property
        /// <summary>
        /// Name passed to SetProperty; it has to match the property name for bindings on SyncUrl to
        /// refresh.
        /// </summary>
        public const string SyncUrlPropertyName = "SyncUrl";
		private string syncUrl;
		public string SyncUrl
		{
			get { return syncUrl; }
			set { SetProperty (ref syncUrl, value, SyncUrlPropertyName); }
		}
		#endregion

        public string AppVersion { get; private set; }
        public string LastSyncDate { get; private set; }

        private readonly SessionViewModel sessionViewModel;
        private readonly ISyncService syncService;
		public ServiceSettingsViewModel()
		{
            sessionViewModel = SessionViewModel.Instance;
            syncService = DependencyService.Get<ISyncService>();

            var platformInfo = DependencyService.Get<IPlatformInfo>();

            // Extract server URL base.
            var uri = syncService.ServiceUri;
            SyncUrl = string.Format("{0}{1}{2}", uri.Scheme, Uri.SchemeDelimiter, uri.Authority);

            // Get syncService data
            LastSyncDate = syncService.Configuration.LastSyncDate.ToString("ddd dd, MMM yyyy @ HH:mm:ss G\\MT");
            AppVersion = platformInfo.AppVersion;
		}

        /// <summary>
        /// Read from SessionViewModel's static state on every access; nothing here raises a change
        /// notification, so a bound view sees a new value only when it reads the property again.
        /// </summary>
        public bool SyncInitialized { get { return SessionViewModel.SyncInitialized; } }
        public bool SyncNotInitialized { get { return ! SyncInitialized; } }



        #region SetSyncUrlCommand
        private Command setSyncUrlCommand;
        public Command SetSyncUrlCommand
        {
            // Created on first access and then cached, so every binding gets the same Command
            // instance.
            get { return setSyncUrlCommand ?? (setSyncUrlCommand = new Command(async () => await ExecuteSetSyncUrlCommand())); }
        }

        private async Task ExecuteSetSyncUrlCommand()
        {
            try
            {
                var urlRegEx = new Regex(@"^(?i)(https?|ftp)://[^\s/$.?#].[^\s]*$");
                if (! urlRegEx.IsMatch(SyncUrl))
                {
                    await Dialog.AlertAsync("Invalid URL. Please verify and try again.");
                    return;
                }
                
                // The regex alone does not ensure a parsable URI; a UriFormatException here falls
                // to the general catch and is logged.
                var newuri = new Uri(SyncUrl, UriKind.Absolute);     // throws if url is invalid

                // Applied only after the check and parsing succeed; the page is popped afterwards,
                // so if Config fails the user stays on this page and sees the error.
                syncService.Config(newuri);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (WebException ex)
            {
                // Clears any loading indicator that is still showing before the message appears.
                Dialog.HideLoading();
				var wresp = ex.Response as HttpWebResponse;
				// Response is null for failures that have no HTTP response; the null-conditional
				// then compares null with Unauthorized, which is false, so those failures get the
				// generic network message.
				if (wresp?.StatusCode == HttpStatusCode.Unauthorized)
				{
					Dialog.Alert("Login or password incorrect.", "Authentication", "ok");
				}
				else
				{
                    ShowErrorMessage("Network or server connection problems.");
				}
            }
            catch (Utilities.ApplicationException ex)
            {
                Dialog.HideLoading();
                ShowErrorMessage(ex.Message);
            }
            catch (Exception ex)
            {
                Dialog.HideLoading();
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }
        #endregion

        #region ResetSyncUrlCommand
        private Command resetSyncUrlCommand;
        public Command ResetSyncUrlCommand
        {
            get { return resetSyncUrlCommand ?? (resetSyncUrlCommand = new Command(async () => await ExecuteResetSyncUrlCommand())); }
        }
        private async Task ExecuteResetSyncUrlCommand()
        {
            try
            {
                await Task.Delay(5);
                // Only the edited field is refilled with the service's base address;
                // syncService.Config is not called, so the active URI stays unchanged until
                // SetSyncUrlCommand runs.
                SyncUrl = Services.SyncService.BaseSyncUri;
            }
            catch (Exception ex)
            {
                Dialog.HideLoading();
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }
        #endregion

        #region CancelSyncUrlCommand
        async Task ExecuteCancelSyncUrlCommand()
        {
            try
            {
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception ex)
            {
                Dialog.HideLoading();
                Log.Error(null, ex);
                ShowErrorMessage();
            }
        }
        #endregion

        #region CloseCommand
        private Command closeCommand;
        public Command CloseCommand
        {
            get
            {
                return closeCommand ?? (closeCommand = new Command(async () => await ExecuteCloseCommand()));
            }
        }
        async Task ExecuteCloseCommand()
        {
            try
            {
                await NavigationService.RemoveLastFromBackStackAsync();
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
                var localStorage = PCLStorage.FileSystem.Current.LocalStorage;
                // A missing log file ends the command with a toast before any loading indicator is
                // shown, so nothing needs hiding.
                var existsRes = await localStorage.CheckExistsAsync(SessionViewModel.LogFilename);
                if (existsRes == PCLStorage.ExistenceCheckResult.NotFound)
                {
                    Dialog.Toast("No log yet.");
                    return;
                }

                Dialog.ShowLoading("Sending log...");

                // UTC and the invariant culture keep the stamp free of local time zone and
                // calendar differences.
                var time = DateTimeOffset.UtcNow.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // LogFilename needs a dot; for log.txt the parts are log and txt, and if there are
                // more dots, parts after the second are ignored.
                var fileParts = SessionViewModel.LogFilename.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);   // remove .txt
                // For log.txt and tenant acronym ABC this gives log_ABC_<yyyyMMdd_HHmmss>.txt; a
                // null Tenant leaves the middle empty, giving log__<stamp>.txt.
                var fileName = String.Format(@"{0}_{1}_{2}.{3}", fileParts[0], SessionViewModel.Tenant?.Acronym, time, fileParts[1]);

                var cloudStorage = DependencyService.Get<ICloudStorage>();
                // Upload reports failure by returning an exception instead of throwing; rethrowing
                // it sends it to the catch below, which logs it and shows the error.
                var ex = await cloudStorage.Upload(System.IO.Path.Combine(localStorage.Path, SessionViewModel.LogFilename), SessionViewModel.LogFilename, null, fileName); // Dropbox
                if (ex != null)
                {
                    throw ex;
                }

                Dialog.HideLoading();
                // 2000 is the timeout passed to the success display; the failure path passes 1000.
                Dialog.ShowSuccess("Sending log completed.", 2000);
            }
            catch (Exception ex)
            {
                Log.Error(null, ex);
                Dialog.HideLoading();
                Dialog.ShowError("Sending log failed.", 1000);
            }
        }
        #endregion
    }
}
