// Stand-in for the Xam.Plugin.Connectivity package, which no registry here serves: only the
// members that the app calls. IsConnected follows the device's network interfaces and can be
// set, which is how the phone stand-in's airplane mode and the tests take the device offline.
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();

        class DeviceConnectivity : IConnectivity
        {
            bool? forced;

            /// <summary>
            /// True while an interface other than loopback is up, unless set.
            /// </summary>
            public bool IsConnected
            {
                get
                {
                    return forced ?? NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                        n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                }
                set { forced = value; }
            }
        }
    }
}
