using Xamarin.Forms;

namespace Selvenor.Smartscan.Helpers
{
    /// <summary>
    /// App-wide settings kept while the app runs.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The device token of the signed-in user.
        /// </summary>
        public static string AuthToken { get; set; }

        public static string AppVersionDisplay() => DependencyService.Get<IPlatformInfo>().AppVersion;
    }
}
