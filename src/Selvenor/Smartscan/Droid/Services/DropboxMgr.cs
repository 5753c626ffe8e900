using Dropbox.Api;

namespace Selvenor.Smartscan.Droid.Services
{
    /// <summary>
    /// The app's Dropbox account, where exported logs are sent.
    /// </summary>
    static class DropboxMgr
    {
        private static DropboxClient client;

        /// <summary>
        /// The account's access token.
        /// </summary>
        public static string AccessToken { get; set; } = string.Empty;

        public static DropboxClient Client => client ?? (client = new DropboxClient(AccessToken));
    }
}
