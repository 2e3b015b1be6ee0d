/*
 * Declares the AD4D driver as a two-input, one-output device and gives it its own trace sources;
 * most behaviour comes from AxientDeviceDriver. The constructor is private, so instances come only
 * from the nested Factory. The Factory is given an AD4D_DeviceClassification, reports it together
 * with the driver type, and builds a driver for each host and index it is asked for.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
    [DeviceSpecification(audioInputCount: 2, audioOutputCount: 1, ImplementsPriroraConMonProtocol = false)]
    [DeviceClassification("AD4D", false)]
    public class AD4D_DeviceDriver : AxientDeviceDriver
    {
        /// <summary>
        /// Static, so every AD4D driver instance writes to the same trace source, apart from the
        /// separate information-level source below.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("AD4D.Driver.DeviceDriver");

        private static readonly SeverityTraceSource informationTraceSource =
            new SeverityTraceSource("AD4D.Driver.DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

        private AD4D_DeviceDriver([NotNull] IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        public override SeverityTraceSource Trace => traceSource;

        public override SeverityTraceSource InfoTrace => informationTraceSource;

        /// <summary>
        /// Generates instances of this type on demand.
        /// </summary>
        internal sealed class Factory : DeviceDriverFactory
        {
            [NotNull] private readonly DanteDeviceClassification _deviceClassification;

            /// <summary>
            /// The classification is stored as passed in; nothing here checks it against null
            /// despite the NotNull field annotation.
            /// </summary>
            internal Factory(AD4D_DeviceClassification deviceClassification)
            {
                _deviceClassification = deviceClassification;
            }

            public override DanteDeviceClassification DeviceClassification => _deviceClassification;

            public override Type DeviceType => typeof(AD4D_DeviceDriver);

            /// <summary>
            /// Builds a new driver on each call, bound to the given host and its index on that
            /// host.
            /// </summary>
            protected override DeviceDriverBase CreateDevice([NotNull] IHostsDevices host, ushort indexOnHost) => new AD4D_DeviceDriver(host, indexOnHost);
        }
    }
}
