/*
 * Runs the sign-in screen, where the login command either signs in directly or, when the first
 * full sync has not completed, asks to run it and opens the sync page. The screen's busy state
 * mirrors the shared session's busy flag, and both commands are disabled while either one is busy.
 * When the sync page later posts InitialSyncDone, the login runs again with the same username and
 * password, and it takes the sign-in branch once the session reports the sync as completed.
 * Network, application and other errors become user messages instead of propagating.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Utilities;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public const string UsernamePropertyName = "Username";
        public const string PasswordPropertyName = "Password";

        private readonly IDataManager dataManager;

        Command loginCommand;
        Command settingsCommand;

        private string password;
        private string username;
        private readonly SessionViewModel sessionViewModel;
        /// <summary>
        /// This is the most recently created instance, kept only so the next constructor can detach
        /// its busy handler from the session.
        /// </summary>
        private static LoginViewModel current;

        public LoginViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();

            // The state is copied once at the start because the session event only reports later
            // changes.
            IsBusy = sessionViewModel.IsBusy;
            // Detaching the sign-in screen made before this one keeps one handler on the shared
            // session when this view model is created again, and lets the old one be freed.
            if (current != null)
                sessionViewModel.IsBusyChanged -= current.OnSessionIsBusyChanged;
            current = this;
            sessionViewModel.IsBusyChanged += OnSessionIsBusyChanged;

            MessagingCenter.Unsubscribe<SyncViewModel>(this, Messages.InitialSyncDone);
            // After the sync page reports that the initial sync finished, the credentials still
            // held by this screen are used to log in again.
            MessagingCenter.Subscribe<SyncViewModel>(this, Messages.InitialSyncDone,
                async (sender) =>
                {
                    await ExecuteLoginCommand();
                });
        }

        private void OnSessionIsBusyChanged(object sender, EventArgs eventArgs)
        {
            IsBusy = sessionViewModel.IsBusy;
        }

        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value, UsernamePropertyName); }
        }

        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value, PasswordPropertyName); }
        }

        #region Commands

        public Command LoginCommand
        {
            get
            {
                // The predicate is checked again only when OnIsBusyChanged calls ChangeCanExecute,
                // so both the local and the session busy flags have to flow through IsBusy.
                return loginCommand ?? (loginCommand = new Command(
                    async () => await ExecuteLoginCommand(),
                    () => !IsBusy && !sessionViewModel.IsBusy));
            }
        }

        protected async Task ExecuteLoginCommand()
        {
            try
            {
                if (!SessionViewModel.InitialSyncDone())
                {
                    // Declining leaves the screen as it is, with no sync and no sign-in.
                    var confirmResult = await Dialog.ConfirmAsync("Initial sync required. Would you want to proceed now?", okText: "Proceed");
                    if (confirmResult)
                    {
                        // The session marks a login in progress and holds the typed credentials
                        // before the sync page opens.
                        SessionViewModel.IsLoggingIn = true;
                        SessionViewModel.User = new User { UserName = Username, Password = Password };
                        await NavigationService.NavigateToAsync<SyncViewModel>();
                        try
                        {
                            // SyncAsync throws on a tenant mismatch and returns false without
                            // syncing when the remote tenant id is zero or less.
                            await SessionViewModel.Instance.SyncAsync(Username, Password);
                        }
                        catch
                        {
                            // The sync did not start, so the sync page is closed again.
                            await NavigationService.RemoveLastFromBackStackAsync();
                            // Rethrowing lets the outer handlers choose the message shown to the
                            // user.
                            throw;
                        }
                    }
                }
                else
                {
                    await sessionViewModel.Signin(Username, Password);
                }
            }
            catch (WebException we)
            {
                var response = we.Response as HttpWebResponse;
                // Only a 401 reply is treated as wrong credentials; any other WebException,
                // including one without a response, is reported as a connection problem.
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Dialog.Alert("Login or password incorrect.", "Authentication", "ok");
                    return;
                }

                ShowErrorMessage("Network or server connection problems.");
            }
            catch (Utilities.ApplicationException ase)
            {
                // Application exceptions, such as the tenant mismatch raised in
                // SessionViewModel.SyncAsync, carry a message meant for the user.
                ShowErrorMessage(ase.Message);
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        public Command SettingsCommand
        {
            get
            {
                return settingsCommand ?? (settingsCommand = new Command(async () => await ExecuteSettingsCommand(), () => !IsBusy && !sessionViewModel.IsBusy));
            }
        }

        private async Task ExecuteSettingsCommand()
        {
            try
            {
                await NavigationService.NavigateToAsync<ServiceSettingsViewModel>();
            }
            catch (Exception e)
            {
                Log.Error(null, e);
                ShowErrorMessage();
            }
        }

        #endregion Commands

        /// <summary>
        /// Without these calls the buttons would keep their old enabled state, because Command does
        /// not query its predicate again on its own.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            LoginCommand.ChangeCanExecute();
            SettingsCommand.ChangeCanExecute();
        }
    }
}
