/*
 * Provides one shared IP address monitor for configured Dante HC devices as an init component,
 * handing the configured-device detector and a data name to the base monitor, which does the work.
 */
using System.ComponentModel.Composition;
using PRIRORA.BridgeDevice;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Dante HC Device IP Addresses Monitor.
    /// </summary>
    [Export(typeof (IDanteHcInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DanteHcDeviceIpAddressesMonitor : DeviceIpAddressesMonitor<DeviceConfiguration>, IDanteHcInitComponent
    {
        /// <summary>
        /// Passed to the base monitor as its data name.
        /// </summary>
        const string dataName = "DanteHcDeviceIpAddress";

        [ImportingConstructor]
        DanteHcDeviceIpAddressesMonitor(DanteHcConfiguredDeviceDetector deviceDetector)
            : base(deviceDetector, dataName)
        {}
    }
}
