// A stand-in for Android.Content of Mono.Android, for running the app on Linux: contexts start
// activities and services in-process, as the Android system would.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Plugin.CurrentActivity;

namespace Android.Content
{
    /// <summary>
    /// An application, activity or service. Starting an activity creates it, makes it the current
    /// activity and runs its OnCreate and start. Starting a service creates it once (one running
    /// instance per type) and runs OnStartCommand for every start; stopping it runs OnDestroy.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";

        static readonly Dictionary<Type, Service> RunningServices = new Dictionary<Type, Service>();
        static int lastStartId;

        Android.App.Application application;

        /// <summary>The application this context belongs to (an Application is its own).</summary>
        internal Android.App.Application OwningApplication
        {
            get => application ?? this as Android.App.Application;
            set => application = value;
        }

        public virtual string PackageName => OwningApplication?.PackageName;

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                default:
                    return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            var type = TargetType(intent, typeof(Activity));
            var activity = (Activity)Activator.CreateInstance(type);
            activity.OwningApplication = OwningApplication;

            // The activity in front is paused before the new one comes up.
            CrossCurrentActivity.Current.Activity?.PerformPause();
            CrossCurrentActivity.Current.Activity = activity;
            activity.PerformCreate(null);
            activity.PerformStart();
        }

        public virtual ComponentName StartService(Intent service)
        {
            var type = TargetType(service, typeof(Service));
            Service instance;
            int startId;
            lock (RunningServices)
            {
                if (!RunningServices.TryGetValue(type, out instance))
                {
                    instance = (Service)Activator.CreateInstance(type);
                    instance.OwningApplication = OwningApplication;
                    RunningServices.Add(type, instance);
                }

                startId = ++lastStartId;
            }

            instance.OnStartCommand(service, 0, startId);
            return service.Component;
        }

        public virtual bool StopService(Intent name)
        {
            var type = TargetType(name, typeof(Service));
            Service instance;
            lock (RunningServices)
            {
                if (!RunningServices.Remove(type, out instance))
                {
                    return false;
                }
            }

            instance.OnDestroy();
            return true;
        }

        static Type TargetType(Intent intent, Type expected)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }

            if (intent.ComponentType == null || !expected.IsAssignableFrom(intent.ComponentType))
            {
                throw new ArgumentException($"The intent does not name a {expected.Name}.", nameof(intent));
            }

            return intent.ComponentType;
        }
    }

    /// <summary>An explicit intent: the component to start and its extras.</summary>
    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(Context packageContext, Type type)
        {
            if (packageContext == null)
            {
                throw new ArgumentNullException(nameof(packageContext));
            }

            ComponentType = type ?? throw new ArgumentNullException(nameof(type));
            Component = new ComponentName(packageContext.PackageName, type.FullName);
        }

        public ComponentName Component { get; }

        internal Type ComponentType { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }
    }

    /// <summary>Names an application component: its package and class.</summary>
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString() => $"{PackageName}/{ClassName}";
    }
}
