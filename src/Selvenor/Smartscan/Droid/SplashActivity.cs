/*
 * A launcher activity shown with the splash theme that opens MainActivity at once. NoHistory drops
 * it from the back stack, so Back from MainActivity does not return to the splash.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Selvenor.Smartscan.Droid
{
    [Activity(Label = "Smartscan", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/Theme.Splash", NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashActivity : Android.Support.V7.App.AppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartMainActivity();
        }

        void StartMainActivity()
        {
            var intent = new Intent(this, typeof(MainActivity));
            // No content view is set, so only the theme is visible before MainActivity appears.
            StartActivity(intent);
        }
    }
}
