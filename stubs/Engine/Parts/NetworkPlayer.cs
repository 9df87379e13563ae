// Stand-in for Unity's legacy UnityEngine.Network.player: this machine's address.
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        // The first IPv4 address of an interface that is up and not loopback, else 127.0.0.1.
        public string ipAddress
        {
            get
            {
                try
                {
                    foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                        foreach (var ua in ni.GetIPProperties().UnicastAddresses)
                            if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(ua.Address))
                                return ua.Address.ToString();
                    }
                }
                catch (NetworkInformationException) { }
                return "127.0.0.1";
            }
        }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
