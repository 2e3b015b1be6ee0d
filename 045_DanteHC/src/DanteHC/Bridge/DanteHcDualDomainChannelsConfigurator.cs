/*
 * After a network snapshot loads, applies each configured DanteHC device's dual-domain channel
 * configuration to its matching host. The constructor registers the part with the NetManager
 * singleton, so MEF construction alone wires it in. The net manager then calls Configure, which
 * pairs hosts with configurations by name.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

namespace DanteHC.Bridge
{
    [Export(typeof(IDanteHcInitComponent))]
    internal sealed class DanteHcDualDomainChannelsConfigurator : IPostSnapshotLoadConfigurationStep, IDanteHcInitComponent
    {
        private DanteHcDualDomainChannelsConfigurator()
        {
            NetManager.Instance.RegisterPostSnapshotLoadConfigurationStep(this);
        }

        void IPostSnapshotLoadConfigurationStep.Configure(NetManager netManager)
        {
            this.ApplyConfigurations(netManager);
        }

        private void ApplyConfigurations(NetManager netManager)
        {
            // Only hosts classified as DanteHC are considered.
            var danteHcHosts =
                netManager.Hosts.AllHosts.Where(h => h.Classification.Equals(DanteHcDeviceClassification.Instance));

            var activeDeviceConfigurations = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber.Values;

            // An inner join on host name and device name drops hosts without a configuration and
            // configurations without a host; if a name repeats on one side, every resulting pair
            // is applied.
            var tdmHosts =
                danteHcHosts.Join(activeDeviceConfigurations,
                                        h => h.Name,
                                        c => c.DeviceName,
                                        (h, c) => new { hostDomain = h, dualDomainDeviceConfiguration = c });

            foreach (var tdmAndConfiguredDevice in tdmHosts) 
            {
                tdmAndConfiguredDevice.hostDomain.ApplyDualDomainChannelsConfiguration(tdmAndConfiguredDevice.dualDomainDeviceConfiguration);
            }
        }
    }
}
