// A stand-in for Android.Net.Wifi of Mono.Android, for running the app on Linux: the Wi-Fi
// manager reports the hardware address of this machine's first working network interface.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net.Wifi
{
    /// <summary>The system Wi-Fi service, as Context.GetSystemService(Context.WifiService) returns it.</summary>
    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => new WifiInfo(ReadMacAddress());

        static string ReadMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Where(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                .FirstOrDefault();
            if (nic == null)
            {
                // Android's answer when the address is not available.
                return "02:00:00:00:00:00";
            }

            return string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
        }
    }

    /// <summary>The current Wi-Fi connection.</summary>
    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(string macAddress)
        {
            MacAddress = macAddress;
        }

        public string MacAddress { get; }
    }
}
