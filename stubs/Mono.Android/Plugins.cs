// A stand-in for Plugin.CurrentActivity and Plugin.Permissions (their Android parts), for running
// the app on Linux.
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;

namespace Plugin.CurrentActivity
{
    /// <summary>Gives the activity in front; Context.StartActivity sets it.</summary>
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        volatile Activity activity;

        public Activity Activity
        {
            get => activity;
            set => activity = value;
        }
    }
}

namespace Plugin.Permissions
{
    /// <summary>Keeps the answers the activity forwards to runtime permission requests.</summary>
    public class PermissionsImplementation
    {
        readonly Dictionary<string, Permission> results = new Dictionary<string, Permission>();

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (permissions == null || grantResults == null)
            {
                return;
            }

            lock (results)
            {
                for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
                {
                    results[permissions[i]] = grantResults[i];
                }
            }
        }
    }
}
