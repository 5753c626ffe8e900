// A stand-in for Xamarin.Forms.Platform.Android (Forms.Init and FormsAppCompatActivity), for
// running the app on Linux. Forms.Init gives Xamarin.Forms its platform services, as the real
// one does; the screen itself is drawn by the device (stubs/Device), not by renderers.
using System;
using System.Threading;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static global::Android.Content.Context context;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static global::Android.Content.Context Context => context;

        /// <summary>
        /// Called on the main thread: its SynchronizationContext becomes Forms' main thread
        /// (BeginInvokeOnMainThread, timers).
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            context = activity ?? throw new ArgumentNullException(nameof(activity));
            var mainContext = SynchronizationContext.Current ?? new SynchronizationContext();
            Device.PlatformServices = new AndroidPlatformServices(mainContext, Thread.CurrentThread);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new AndroidSystemResourcesProvider());
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Forms application. LoadApplication makes the application current;
    /// when the activity starts (after OnCreate) the application gets its start, and when the
    /// activity pauses, its sleep.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if (Device.PlatformServices == null)
            {
                throw new InvalidOperationException("Call Forms.Init before LoadApplication.");
            }

            Application.Current = application;
            this.application = application;
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            application?.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }
    }
}
