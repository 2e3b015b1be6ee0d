using System;
using System.Configuration;
using System.ServiceModel.Discovery;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// The UDP discovery endpoint with a multicast time-to-live long enough to cross the routers between
    /// the console's networks (the default of 1 stops at the first). The multicast address comes from the
    /// setting "DiscoveryMulticastAddress" when set.
    /// </summary>
    public class LongTtlWorkaroundUdpDiscoveryEndpoint : UdpDiscoveryEndpoint
    {
        private const int LongTimeToLive = 32;

        public LongTtlWorkaroundUdpDiscoveryEndpoint()
            : base(DiscoveryVersion.WSDiscovery11, MulticastAddress())
        {
            TransportSettings.TimeToLive = LongTimeToLive;
        }

        private static Uri MulticastAddress()
        {
            string address = ConfigurationManager.AppSettings["DiscoveryMulticastAddress"];
            return string.IsNullOrWhiteSpace(address) ? DiscoveryVersion.WSDiscovery11.AdhocAddress : new Uri(address);
        }
    }
}
