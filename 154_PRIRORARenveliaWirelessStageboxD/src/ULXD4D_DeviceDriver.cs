/*
 * Driver for the ULXD4D model, built on ULXD_DeviceDriver, with its own trace sources and a nested
 * factory that creates it. The constructor is private, so instances come only from
 * DriverFactory.CreateDevice. DriverComposer registers that factory together with a
 * ULXD4D_DeviceClassification.
 */
using System;
using System.Diagnostics;

using DanteFacade;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    [DeviceSpecification(2, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = false)]
    [DeviceClassification("ULXD4D", false)]
    public class ULXD4D_DeviceDriver
        : ULXD_DeviceDriver
    {
        private ULXD4D_DeviceDriver( IHostsDevices host, ushort indexOnHost )
            : base( host, indexOnHost )
        { }


        /// <summary>
        /// Static, so every ULXD4D driver instance writes to the same two sources; the info source
        /// is set to the Information level.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ULXD4D.Driver.DeviceDriver");
        private static readonly SeverityTraceSource infoTraceSource =
            new SeverityTraceSource("ULXD4D.Driver.DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace
        {
            get { return ULXD4D_DeviceDriver.traceSource; }
        }

        public override SeverityTraceSource InfoTrace
        {
            get { return ULXD4D_DeviceDriver.infoTraceSource; }
        }

        /// <summary>
        /// Gives the global factory the classification it was built with, the driver type and a way
        /// to create instances. The classification is stored as passed, without a null check.
        /// </summary>
        internal sealed class DriverFactory : DeviceDriverFactory
        {
            private readonly DanteDeviceClassification classification;

            internal DriverFactory( ULXD4D_DeviceClassification classification )
            {
                this.classification = classification;
            }

            public override DanteDeviceClassification DeviceClassification
            {
                get { return this.classification; }
            }

            public override Type DeviceType
            {
                get { return typeof( ULXD4D_DeviceDriver ); }
            }

            /// <summary>
            /// Each call makes a new driver for the given host and index.
            /// </summary>
            protected override DeviceDriverBase CreateDevice( IHostsDevices host, ushort indexOnHost )
            {
                return new ULXD4D_DeviceDriver( host, indexOnHost );
            }
        }
    }
}
