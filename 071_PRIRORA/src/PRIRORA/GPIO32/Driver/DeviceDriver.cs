/*
 * Defines the GPIO32 driver as a subclass of the stage-box driver that supplies its own trace
 * sources and turns off overheating announcements. A nested factory builds a driver for a given
 * host and index. DriverComposer wraps that factory around a new DeviceClassification and
 * registers it with the global driver factory singleton.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.GPIO32.Driver
{
    [DeviceClassificationAttribute("GPIO32", false),
     DeviceSpecification(0, 0, new ushort[] { }, false, 32, 32, true, 0, 0, 1, 2, 0, ImplementsPriroraConMonProtocol = true),
     DeviceContracts]
    public sealed class DeviceDriver : MixedFormatStageBox.Driver.DeviceDriver
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("GPIO32.Driver.DeviceDriver");
        // InfoTrace uses its own source created with SourceLevels.Information, unlike TraceSource,
        // which uses the constructor's default level.
        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("GPIO32.Driver.DeviceDriver(info)", SourceLevels.Information);

        public DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override SeverityTraceSource Trace => TraceSource;
        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        public override bool ShouldAnnounceOverheating => false;

        internal sealed class Factory : DriverFactory<DeviceDriver>
        {
            internal Factory(DeviceClassification classification) : base(classification) { }

            /// <summary>
            /// Each call returns a new driver, and host and index pass straight to the base
            /// constructor.
            /// </summary>
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new DeviceDriver(host, indexOnHost);
            }
        }
    }

    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            DraneNo.IODevice.Construction.GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(
                new DeviceDriver.Factory(new DeviceClassification()));
        }
    }
}
