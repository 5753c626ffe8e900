/*
 * Authenticates a user against the remote API on Android. It reads the device's Wi-Fi MAC address
 * and sends the username, password and MAC as escaped query parameters through the registered
 * SyncService. It then blocks until the call finishes. When the server returns an accepted user,
 * it stores an encrypted token built from the lowercased username, the lowercased MAC and the app
 * version in Settings.AuthToken. AppContext must be set before Authenticate runs on Android P and
 * below, because GetMAC reads the Wi-Fi service through it.
 */
using System;
using Android.Provider;
using Android.Telephony;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvenor.Smartscan.Helpers;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.Services;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.AuthService))]

namespace Selvenor.Smartscan.Droid.Services
{
    public class AuthService : IAuthService
    {
        public Android.Content.Context AppContext
        {
            get;
            set;
        }

        /// <summary>
        /// Any exception, such as an unset AppContext, is written to debug output and yields an
        /// empty string, so callers always get a non-null string; the interpolation also turns a
        /// null MacAddress into an empty string.
        /// </summary>
        private string GetMAC()
        {
            try
            {
                // Above Android P the Wi-Fi address is not read at all, and a fixed address string
                // is returned instead.
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.P)
                {
                    return "02:00:00:00:00:00";
                }
                else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
                {
                    var wifiMan = (Android.Net.Wifi.WifiManager)this.AppContext.GetSystemService(Android.Content.Context.WifiService);
                    var mac = wifiMan.ConnectionInfo.MacAddress;
                    return $"{mac}";
                }
                else
                {
                    var wifiMan = (Android.Net.Wifi.WifiManager)this.AppContext.GetSystemService(Android.Content.Context.WifiService);
                    var mac = wifiMan.ConnectionInfo.MacAddress;
                    return $"{mac}";
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        public User Authenticate(string username, string password)
        {
            var mac = GetMAC();

            // The cast needs the concrete SyncService for GetRemoteDataAsync; any other registered
            // implementation fails here with a bare Exception.
            var syncService = DependencyService.Resolve<ISyncService>() as SyncService;

            if (syncService == null)
                throw new Exception();

            // Null arguments are sent as empty values, and each value is URL-escaped, so an & or =
            // in a password cannot split the query string.
            var logonTask = syncService.GetRemoteDataAsync<User>($"Api/Security/PerformUserLogon?username={Uri.EscapeDataString(username ?? string.Empty)}&password={Uri.EscapeDataString(password ?? string.Empty)}&macAddress={Uri.EscapeDataString(mac ?? string.Empty)}");

            var appVersion = Helpers.Settings.AppVersionDisplay();

            var result = default(User);

            // Waits for the answer. A network or server error, however soon it comes, is thrown as
            // itself (a WebException), not wrapped, for the caller's handling.
            logonTask.GetAwaiter().GetResult();
            if (!logonTask.IsFaulted && !logonTask.IsCanceled)
            {
                result = logonTask.Result;
                // A null answer, or one whose UserName equals either marker string (case ignored),
                // counts as a failed logon and is returned as null.
                if (result != null &&
                    !result.UserName.Equals("Internal Server Error", StringComparison.OrdinalIgnoreCase) &&
                    !result.UserName.Equals("anonymousUser", StringComparison.OrdinalIgnoreCase))
                {
                    // For example, user "Ann" with MAC "AA:BB:CC:DD:EE:FF" gives
                    // "ann|aa:bb:cc:dd:ee:ff|" followed by the app version, which Crypto.Encrypt
                    // turns into Base64 AES output keyed by SiteDefs.Secret.
                    Settings.AuthToken = Helpers.Crypto.Encrypt($"{username.ToLower()}|{mac.ToLower()}|{appVersion}", SiteDefs.Secret);
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

    }
}
