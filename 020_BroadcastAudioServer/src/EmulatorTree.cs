/*
 * Builds device drivers from the domain schema for every network IO host whose status is NetOk,
 * once the drivers builder is ready. A build pass runs at construction, whenever the builder's
 * readiness changes and after each snapshot load. Each pass does nothing while the builder is not
 * ready.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BroadcastAudioServer
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class EmulatorTree : ServerBootstrapComponent
    {
        private readonly DomainSchemaDeviceDriversBuilder _deviceDriversBuilder;

        [ImportingConstructor]
        private EmulatorTree(DomainSchemaDeviceDriversBuilder deviceDriversBuilder)
        {
            _deviceDriversBuilder = deviceDriversBuilder;
            // Subscribing before the first Startup call means a readiness change or snapshot load
            // after construction still triggers a build.
            _deviceDriversBuilder.IsReadyChanged += DeviceDriversBuilderOnIsReadyChanged;
            NetManager.Instance.Snapshotter.LoadedSnapshot += SnapshotterOnLoadedSnapshot;
            Startup();
        }
        
        private static bool FoundNetOkStatus(Host host)
        {
            return host.NetStatus == NetworkStatus.NetOk;
        }
        
        private void Startup()
        {
            // Any event that arrives while the builder is not ready does nothing, and the next
            // readiness change or snapshot load tries again.
            if (!_deviceDriversBuilder.IsReady)
            {
                return;
            }
            
            // Hosts whose status is anything other than NetOk are skipped on this pass and only
            // picked up by a later event.
            foreach (var host in NetworkIoHostsProvider.NetworkIoHosts.Where(FoundNetOkStatus))
            {
                _deviceDriversBuilder.BuildDeviceDriverFromDomainSchema(host);
            }
        }

        private void DeviceDriversBuilderOnIsReadyChanged(object sender, EventArgs e)
        {
            Startup();
        }

        private void SnapshotterOnLoadedSnapshot(object sender, EventArgs eventArgs)
        {
            Startup();
        }
    }
}
