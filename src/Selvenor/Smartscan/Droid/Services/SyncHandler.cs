/*
 * Starts SyncNativeService with the credentials and tenant as intent extras, then returns a task
 * that is already complete, so the caller does not wait for the sync itself.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Plugin.CurrentActivity;
using Selvenor.Smartscan.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.SyncHandler))]

namespace Selvenor.Smartscan.Droid.Services
{
    public class SyncHandler : Selvenor.Smartscan.Services.ISyncHandler
    {
        public Task Run(string username, string password, int tenantId)
        {
            var args = new Selvenor.Smartscan.Services.SyncParams(username, password, tenantId);

            Activity current = CrossCurrentActivity.Current.Activity;
            var intent = new Intent(current, typeof(SyncNativeService));
            // These extra keys must match the ones SyncNativeService.OnStartCommand reads.
            intent.PutExtra("username", args.Username);
            intent.PutExtra("password", args.Password);
            intent.PutExtra("tenantId", args.TenantId);
            current.StartService(intent);
            return Task.FromResult<object>(null);
        }
    }
}
