/*
 * Converts network status values in both directions between NodeNetworkStatus and NetworkStatus
 * through two extension methods. Online and Offline map to themselves, and Unknown pairs with
 * Initializing, so a round trip through both methods returns the starting value for these three
 * cases. Any other value fails an assertion instead of being mapped.
 */
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;

namespace DraneNo.IODevice
{
    internal static class NodeNetworkStatusExtensions
    {
        /// <summary>
        /// Online maps to Online, Offline to Offline, Unknown to Initializing; the inverse is
        /// ToNodeNetworkStatus.
        /// </summary>
        public static NetworkStatus ToNetworkStatus(this NodeNetworkStatus status)
        {
            switch (status)
            {
                case NodeNetworkStatus.Online:
                    {
                        return NetworkStatus.Online;
                    }

                case NodeNetworkStatus.Offline:
                    {
                        return NetworkStatus.Offline;
                    }

                case NodeNetworkStatus.Unknown:
                    {
                        return NetworkStatus.Initializing;
                    }

                default:
                    {
                        // Reached only for a value outside the three named members; after the
                        // assertion the method still falls back to returning
                        // default(NetworkStatus) instead of throwing.
                        PriroraAssert.Fail("Unhandled NodeNetworkStatus value.");
                        return default(NetworkStatus);
                    }
            }
        }
    }
}

namespace DraneNo.IODevice
{
    internal static class NetworkStatusExtensions
    {
        /// <summary>
        /// This is the inverse of ToNetworkStatus, with the same assertion-then-default handling
        /// for unlisted values.
        /// </summary>
        public static NodeNetworkStatus ToNodeNetworkStatus(this NetworkStatus status)
        {
            switch (status)
            {
                case NetworkStatus.Online:
                    {
                        return NodeNetworkStatus.Online;
                    }

                case NetworkStatus.Offline:
                    {
                        return NodeNetworkStatus.Offline;
                    }

                // Initializing goes back to Unknown, which keeps the two conversions symmetric.
                case NetworkStatus.Initializing:
                    {
                        return NodeNetworkStatus.Unknown;
                    }

                default:
                    {
                        PriroraAssert.Fail("Unhandled NetworkStatus value.");
                        return default(NodeNetworkStatus);
                    }
            }
        }
    }
}
