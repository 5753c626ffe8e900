/*
 * An Android started service that runs ISyncService.SyncAsync in the background with credentials
 * taken from the start intent. When the run ends after the service has cancelled it on destroy, it
 * sends a SyncError message carrying an OperationCanceledException.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Droid.Services
{
    [Service]
    public class SyncNativeService : Service
    {
        System.Threading.CancellationTokenSource cts;

        public override IBinder OnBind(Android.Content.Intent intent)
        {
            // Binding is not supported; the service is only started.
            return null;
        }

        public override StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {
            // A sticky restart after the process died brings no intent, so no credentials: nothing
            // to sync.
            if (intent == null)
                return StartCommandResult.NotSticky;

            // Create a new token source for this sync execution
            cts = new System.Threading.CancellationTokenSource();
            var syncService = Xamarin.Forms.DependencyService.Get<ISyncService>();

            string username = intent.GetStringExtra("username");
            string password = intent.GetStringExtra("password");
            // A missing tenantId extra reads as 0.
            int tenantId = intent.GetIntExtra("tenantId", 0);

            // cts.Token only keeps the task from starting if it is cancelled first; SyncAsync
            // receives no token, so a running sync is not interrupted.
            Task.Run(async () =>
            {
                try
                {
                    await syncService.SyncAsync(username, password, tenantId);
                }
                catch (System.OperationCanceledException)
                {
                }
                finally
                {
                    if (cts.IsCancellationRequested)
                    {
                        var error = new System.OperationCanceledException("Sync operation canceled");
                        // The sender is cast to SyncService so that subscribers registered for
                        // that sender type receive the message.
                        MessagingCenter.Send((Selvenor.Smartscan.Services.SyncService)syncService, ViewModels.Messages.SyncError, (Exception)error);
                    }
                }

            }, cts.Token);

            // Sticky lets Android restart the service after a kill, and that restart arrives with
            // a null intent, which is handled above.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            if (cts != null)
            {
                cts.Token.ThrowIfCancellationRequested();
                // Each start replaces cts, so this cancels only the latest run's source, and the
                // finally block then sees that cancellation.
                cts.Cancel();
            }
            base.OnDestroy();
        }
    }
}
