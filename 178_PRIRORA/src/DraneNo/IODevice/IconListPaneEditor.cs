/*
 * Maps each NetworkStatus value to the browsing NodeNetworkStatus value of the same name.
 * ProcessInvokerPaneEditor does the reverse mapping.
 */
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using DND = PRIRORA.DanteDotNet.Browsing;

namespace DraneNo.IODevice
{
    internal static class IconListPaneEditor
    {
        public static DND.NodeNetworkStatus ListDomain(this NetworkStatus old)
        {
            switch (old)
            {
                case NetworkStatus.Unknown:
                    return DND.NodeNetworkStatus.Unknown;
                case NetworkStatus.Discovering:
                    return DND.NodeNetworkStatus.Discovering;
                case NetworkStatus.Known:
                    return DND.NodeNetworkStatus.Known;
                // An unmatched value raises an assertion failure, then still returns Unknown so
                // the caller gets a usable status.
                default:
                    PriroraAssert.Fail("Unhandled NetworkStatus value.");
                    return DND.NodeNetworkStatus.Unknown;
            }
        }
    }
}
