using System;
using System.Configuration;
using System.Net;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>
    /// Where discovery runs: the local address it sends from and listens on (setting
    /// "NetworkDatabase.InterfaceAddress", else the machine's main address, which is 127.0.0.1 until an
    /// adapter is set up), the multicast group and port ("NetworkDatabase.MulticastAddress",
    /// "NetworkDatabase.Port"), how long a pass waits for replies and how often passes run.
    /// </summary>
    public class NetworkDatabaseSettings
    {
        public IPAddress InterfaceAddress { get; set; }
        public IPAddress MulticastAddress { get; set; } = IPAddress.Parse("239.255.255.250");
        public int Port { get; set; } = 3702;
        public TimeSpan ReplyWait { get; set; } = TimeSpan.FromSeconds(2);
        public TimeSpan PassInterval { get; set; } = TimeSpan.FromSeconds(30);

        public static NetworkDatabaseSettings FromConfiguration()
        {
            var settings = new NetworkDatabaseSettings();
            string interfaceAddress = ConfigurationManager.AppSettings["NetworkDatabase.InterfaceAddress"];
            settings.InterfaceAddress = IPAddress.Parse(string.IsNullOrWhiteSpace(interfaceAddress)
                ? Singleton<HostNetworkInfo>.Instance.GetMainIpAddress()
                : interfaceAddress);
            string multicastAddress = ConfigurationManager.AppSettings["NetworkDatabase.MulticastAddress"];
            if (!string.IsNullOrWhiteSpace(multicastAddress))
            {
                settings.MulticastAddress = IPAddress.Parse(multicastAddress);
            }
            if (int.TryParse(ConfigurationManager.AppSettings["NetworkDatabase.Port"], out int port))
            {
                settings.Port = port;
            }
            return settings;
        }
    }
}
