/*
 * Registers itself with the NetManager singleton as a post-snapshot-load step when MEF constructs
 * it. Each time that step runs, it pairs every DanteHC-classified host with the stored device
 * configurations whose device name equals the host name. It then applies each matched
 * configuration's dual-domain channel settings to that host.
 */
namespace DanteHC.Bridge
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.DanteHC.Bridge.Config;
    using PRIRORA.DanteHC.Driver;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.IONet;

    [Export(typeof(IDanteHcInitComponent))]
    internal sealed class PostSnapshotDualDomainConfigurator : IPostSnapshotLoadConfigurationStep, IDanteHcInitComponent
    {
        private PostSnapshotDualDomainConfigurator()
        {
            NetManager.Instance.RegisterPostSnapshotLoadConfigurationStep(this);
        }

        void IPostSnapshotLoadConfigurationStep.Configure(NetManager netManager)
        {
            this.ApplyDualDomainConfigurations(netManager);
        }

        private void ApplyDualDomainConfigurations(NetManager netManager)
        {
            var danteHcHosts = netManager.Hosts.AllHosts.Where(host => host.Classification.Equals(DanteHcDeviceClassification.Instance));
            var deviceConfigurations = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber.Values;
            // This is an inner join, so hosts with no configuration and configurations with no
            // matching host are skipped. If two configurations share a name, the host receives
            // both, one after another.
            var hostConfigurations = danteHcHosts.Join(
                deviceConfigurations,
                host => host.Name,
                configuration => configuration.DeviceName,
                (hostDomain, dualDomainDeviceConfiguration) => new { hostDomain, dualDomainDeviceConfiguration });
            foreach (var hostConfiguration in hostConfigurations)
            {
                hostConfiguration.hostDomain.ApplyDualDomainChannelsConfiguration(hostConfiguration.dualDomainDeviceConfiguration);
            }
        }
    }
}
