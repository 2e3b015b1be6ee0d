// Stand-in for ServiceModelEx's DiscoveryHelper (the WCF helper library, not served by NuGet): only the member that
// ManagedService (126) calls, written from that caller.
using System.Net;
using System.Net.Sockets;

namespace ServiceModelEx
{
    public static class DiscoveryHelper
    {
        /// <summary>A TCP port that is free on this machine now (the system hands one out and it is released).</summary>
        public static int FindAvailablePort()
        {
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            try
            {
                return ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
