/*
 * Driver for D64 devices, built on the mixed-format stage box driver. It supplies its own trace
 * sources, turns off overheating announcements and rebuilds the routing channel mapping after the
 * base class handles online or sample-rate changes. A nested factory, registered by the composer,
 * creates one driver per host index.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.D64.Driver
{
    /// <summary>
    /// The key "D64" matches the one DeviceClassification passes to its base constructor, which
    /// ties this driver to that classification.
    /// </summary>
    [DeviceClassificationAttribute("D64", false)]
    [DeviceSpecification(
        0, 0, new ushort[] { },
        false, 0,
        0, true,
        64, 64,
        1, 2, 0,
        ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    public sealed class DeviceDriver : MixedFormatStageBox.Driver.DeviceDriver
    {
        public DeviceDriver([NotNull] IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("D64.Driver.DeviceDriver");
        // Unlike the main trace source, this one sets its level to Information explicitly.
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("D64.Driver.DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace { get { return trace; } }
        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        public override bool ShouldAnnounceOverheating
        {
            get { return false; }
        }

        // The base handler runs first and the mapping refresh second, so the refresh always
        // follows the base handling of the change.
        protected override void HandleIsOnlineChanged()
        {
            base.HandleIsOnlineChanged();
            RefreshRoutingDeviceChannelMapping();
        }

        // The same order as for online changes: base handling first, then the mapping refresh.
        protected override void HandleSampleRateChanged()
        {
            base.HandleSampleRateChanged();
            RefreshRoutingDeviceChannelMapping();
        }

        // Pairs a DeviceClassification with the construction of DeviceDriver instances, so the
        // registry can build drivers for that model.
        internal sealed class Factory : DriverFactory<DeviceDriver>
        {
            internal Factory([NotNull] DeviceClassification classification)
                : base(classification)
            {
            }

            [NotNull]
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // Each call creates a separate driver bound to the given host and its index on
                // that host.
                return new DeviceDriver(host, indexOnHost);
            }
        }
    }
}
