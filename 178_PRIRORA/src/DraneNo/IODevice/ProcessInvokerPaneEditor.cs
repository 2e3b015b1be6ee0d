/*
 * Maps each browsing NodeNetworkStatus value to the NetworkStatus value of the same name, the
 * reverse of IconListPaneEditor.
 */
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using DNF = PRIRORA.DanteDotNet.Browsing;

namespace DraneNo.IODevice
{
    internal static class ProcessInvokerPaneEditor
    {
        public static NetworkStatus ListDomain(this DNF.NodeNetworkStatus old)
        {
            switch (old)
            {
                case DNF.NodeNetworkStatus.Unknown:
                    return NetworkStatus.Unknown;
                case DNF.NodeNetworkStatus.Discovering:
                    return NetworkStatus.Discovering;
                case DNF.NodeNetworkStatus.Known:
                    return NetworkStatus.Known;
                // An unmatched value raises an assertion failure, then falls back to Unknown.
                default:
                    PriroraAssert.Fail("Unhandled NodeNetworkStatus value.");
                    return NetworkStatus.Unknown;
            }
        }
    }
}
