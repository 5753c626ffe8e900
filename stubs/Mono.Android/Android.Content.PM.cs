// A stand-in for Android.Content.PM of Mono.Android, for running the app on Linux: the package
// manager answers from the .NET assembly that holds the app's Android head.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Content.PM
{
    /// <summary>Configuration changes an activity handles itself.</summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    /// <summary>The result of a runtime permission request.</summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    /// <summary>What GetPackageInfo includes besides the basic facts.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
    }

    /// <summary>Facts about an installed package.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName)
        {
            PackageName = packageName;
            VersionName = versionName;
        }

        public string PackageName { get; }

        public string VersionName { get; }
    }

    /// <summary>
    /// The installed packages are the loaded assemblies: a package name is an assembly name, its
    /// version name the assembly's informational version (without a "+build" suffix).
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, packageName, StringComparison.OrdinalIgnoreCase));
            if (assembly == null)
            {
                throw new InvalidOperationException($"Package {packageName} is not installed.");
            }

            var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (string.IsNullOrEmpty(version))
            {
                version = assembly.GetName().Version?.ToString(2) ?? "1.0";
            }

            var plus = version.IndexOf('+');
            if (plus >= 0)
            {
                version = version.Substring(0, plus);
            }

            return new PackageInfo(assembly.GetName().Name, version);
        }
    }
}
