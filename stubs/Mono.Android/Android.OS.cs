// A stand-in for Android.OS of Mono.Android, for running the app on Linux: the device's build
// facts and its external storage folder.
using System;
using System.IO;

namespace Android.OS
{
    /// <summary>Saved activity state. The device never restores an activity, so it is always null.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    /// <summary>Android API levels the app compares against.</summary>
    public enum BuildVersionCodes
    {
        M = 23,
        P = 28,
        Q = 29,
    }

    /// <summary>Facts about the device. The stand-in device runs Android 10 (API 29).</summary>
    public static class Build
    {
        public static string Manufacturer => "Linux";

        public static string Model => "Device stand-in";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;

            public static string Release => "10";
        }
    }

    /// <summary>
    /// The device's external storage ("SD card"): the folder named by SMARTSCAN_EXTERNAL, else
    /// "external" in the device data folder (SMARTSCAN_DATA, default ./device-data). It is not
    /// created here: a missing folder means no card is mounted.
    /// </summary>
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(ExternalStoragePath());

        static string ExternalStoragePath()
        {
            var external = System.Environment.GetEnvironmentVariable("SMARTSCAN_EXTERNAL");
            if (!string.IsNullOrEmpty(external))
            {
                return Path.GetFullPath(external);
            }

            var data = System.Environment.GetEnvironmentVariable("SMARTSCAN_DATA");
            if (string.IsNullOrEmpty(data))
            {
                data = "device-data";
            }

            return Path.Combine(Path.GetFullPath(data), "external");
        }
    }

    /// <summary>What a bound service hands to its clients.</summary>
    public interface IBinder
    {
    }

    /// <summary>Android's own cancellation exception (android.os.OperationCanceledException).</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException()
        {
        }

        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}
