/*
 * Android entry activity that sets up the platform before starting the shared Xamarin.Forms app.
 * It sets the tab and toolbar layouts, initializes Forms, user dialogs, ZXing and the barcode
 * scanner renderer, and then loads App and starts session initialization. Permission results are
 * passed on to the permissions plugin. SyncNativeService is stopped whenever the activity pauses.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Permissions;
using Rb.Forms.Barcode.Droid;
using Rb.Forms.Barcode.Pcl;
using Selvenor.Smartscan.Droid.Services;
using Selvenor.Smartscan.Ui;
using Selvenor.Smartscan.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms.Android;

namespace Selvenor.Smartscan.Droid
{
    [Activity(
        Label = "Smartscan",
        Icon = "@drawable/icon",
        Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // These layouts are assigned before base.OnCreate so the base activity can use them.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

           
            Forms.Init(this, bundle);

            UserDialogs.Init(this);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            var config = new Configuration
            {
                Barcodes = { Barcode.BarcodeFormat.QrCode },
                CompatibilityMode = Build.Manufacturer.Contains("samsung"),
                Zoom = 5
            };
            BarcodeScannerRenderer.Init(config);


            // All platform setup above runs before LoadApplication, so App starts with it in
            // place.
            LoadApplication(new App());

			// The returned task is not awaited, so OnCreate returns while session initialization
			// is still running.
			InitApp();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, 
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Handing the result to the plugin lets its pending permission requests complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions,
                grantResults);
        }

        protected override void OnPause()
        {
            StopService(new Intent(this, typeof(SyncNativeService)));
            base.OnPause();
        }

        private Task InitApp()
        {
            return SessionViewModel.Instance.InitAsync();
        }
    }
}
