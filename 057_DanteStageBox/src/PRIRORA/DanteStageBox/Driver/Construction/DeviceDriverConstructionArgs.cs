/*
 * Read-only holder for the hosting object and the device's index on it. The driver factory bundles
 * these values and passes them to a derived factory's construction method.
 */
using PRIRORA.IODevice;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    public sealed class DeviceDriverConstructionArgs
    {
        private readonly IHostsDevices devicesHost;
        private readonly ushort indexOnHost;

        public DeviceDriverConstructionArgs(IHostsDevices devicesHost, ushort indexOnHost)
        {
            this.devicesHost = devicesHost;
            this.indexOnHost = indexOnHost;
        }

        public IHostsDevices DevicesHost => devicesHost;
        public ushort IndexOnHost => indexOnHost;
    }
}
