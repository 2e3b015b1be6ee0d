using System.Net;

namespace PRIRORA.UtilsLib
{
    public static class PortHelpers
    {
        /// <summary>True for the IP ports that a service can be given, 1 to 65535.</summary>
        public static bool PortIsWithinRange(int port) => port >= 1 && port <= IPEndPoint.MaxPort;
    }
}
