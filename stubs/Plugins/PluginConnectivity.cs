// Stand-in for Plugin.Connectivity, written from Smartscan's callers.
// IsConnected is true when a network interface other than loopback is up on this machine.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new MachineConnectivity();
    }

    internal class MachineConnectivity : IConnectivity
    {
        public bool IsConnected
            => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }
}
