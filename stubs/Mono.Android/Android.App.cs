// A stand-in for Android.App of Mono.Android, for running the app on Linux: activities and
// services with the lifecycle calls the app overrides, driven by Android.Content.Context.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>Declares an activity (the manifest entry on Android).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        /// <summary>The activity the launcher starts.</summary>
        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }
    }

    /// <summary>Declares a service (the manifest entry on Android).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    /// <summary>The application context. The device creates one, named by the app's package.</summary>
    public class Application : Context
    {
        readonly string packageName;

        public Application(string packageName)
        {
            this.packageName = packageName ?? throw new ArgumentNullException(nameof(packageName));
        }

        public override string PackageName => packageName;
    }

    /// <summary>A screen of the app.</summary>
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>The activity becomes visible, after OnCreate.</summary>
        internal virtual void PerformStart()
        {
        }

        internal void PerformPause() => OnPause();
    }

    /// <summary>A background component of the app.</summary>
    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>What the system does with a started service whose process was killed.</summary>
    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    /// <summary>How a start command is delivered.</summary>
    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }
}
