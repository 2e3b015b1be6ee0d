/*
 * Integrates an SdpDevice into routing and updates its routing data with a NodeNetworkStatus.
 */
using PRIRORA.DanteDotNet.Browsing;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IIntegratesSdpDevicesIntoRouting
    {
        void IntegrateIntoRouting(SdpDevice sdpDevice);
        void UpdateRoutingData(SdpDevice sdpDevice, NodeNetworkStatus nodeNetworkStatus);
    }
}
