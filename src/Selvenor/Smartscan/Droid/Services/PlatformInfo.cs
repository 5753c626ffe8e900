/*
 * Reads the device model, OS release and app version from Android build constants and the package
 * manager.
 */
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;
using Selvenor.Smartscan.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.PlatformInfo))]

namespace Selvenor.Smartscan.Droid.Services
{
    public class PlatformInfo : IPlatformInfo
    {
        /// <summary>
        /// E.g. maker M and model X1 give "M X1".
        /// </summary>
        public string DeviceModel => $"{Android.OS.Build.Manufacturer} {Android.OS.Build.Model}";
        public string OSVersion => Android.OS.Build.VERSION.Release;

        public string AppVersion
        {
            get
            {
                var context = Forms.Context;
                // Flags 0 asks for the basic package info, which includes VersionName.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }
    }
}
