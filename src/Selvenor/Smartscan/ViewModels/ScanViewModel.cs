/*
 * Gives the main page two commands: one opens the barcode scanner, and the other opens the sync
 * page and then starts a sync with the signed-in user's saved username and password.
 */
using System;
using System.Threading.Tasks;

namespace Selvenor.Smartscan.ViewModels
{
    class ScanViewModel : BaseViewModel
    {
        public System.Windows.Input.ICommand LaunchScannerCommand => new Xamarin.Forms.Command(async () => await ExecuteLaunchScannerCommand());
        public System.Windows.Input.ICommand LaunchSyncCommand => new Xamarin.Forms.Command(async () => await ExecuteLaunchSyncCommand());

        private Task ExecuteLaunchScannerCommand()
        {
            return NavigationService.NavigateToAsync<RbScannerViewModel>();
        }

        private async Task ExecuteLaunchSyncCommand()
        {
            // The sync page opens before the sync starts, and any exception from SyncAsync, such
            // as a tenant mismatch, propagates out of the command.
            await NavigationService.NavigateToAsync<SyncViewModel>();
            await SessionViewModel.Instance.SyncAsync(SessionViewModel.User.UserName, SessionViewModel.User.Password);
        }
    }
}
