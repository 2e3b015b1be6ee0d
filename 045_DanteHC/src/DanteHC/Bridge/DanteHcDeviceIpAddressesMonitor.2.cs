/*
 * Shared init component that monitors device IP addresses for HC device configurations through the
 * generic base monitor.
 */
using System.ComponentModel.Composition;
using PRIRORA.BridgeDevice;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;

namespace DanteHC.Bridge
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IDanteHcInitComponent))]
    internal sealed class DanteHcDeviceIpAddressesMonitor : DeviceIpAddressesMonitor<DeviceConfiguration>, IDanteHcInitComponent
    {
        /// <summary>
        /// Setting name passed to the base monitor.
        /// </summary>
        private const string IpAddressSettingName = "DanteHcDeviceIpAddress";

        /// <summary>
        /// MEF injects the constructor argument, which is forwarded unchanged to the base.
        /// </summary>
        [ImportingConstructor]
        private DanteHcDeviceIpAddressesMonitor(PaneStackPluginEventArgs deviceDetector)
            : base(deviceDetector, IpAddressSettingName)
        {
        }
    }
}
