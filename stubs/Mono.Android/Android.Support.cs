// A stand-in for Android.Support.V7.App (the support library), for running the app on Linux.
namespace Android.Support.V7.App
{
    /// <summary>An activity with the compatibility action bar; nothing beyond Activity here.</summary>
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
