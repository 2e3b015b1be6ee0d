/*
 * Driver for the ANI22 device, declared with two inputs and two outputs. BuildDeviceParameters
 * creates the connection address and connection status parameters and keeps them in a list.
 * AttachDeviceParameters later attaches that list, so building must come first. The two protected
 * getters hand these parameters to the shared DeviceDriver base, which reads and writes the
 * address through them and mirrors the connection state into the status parameter. Instances come
 * only from the nested factory, because the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.VelneVio.Driver.Construction;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.VelneVio.Driver
{
    /// <summary>
    /// The device has two inputs and two outputs and does not use the Prirora connection monitor
    /// protocol.
    /// </summary>
    [DeviceSpecification(2, 2, ImplementsPriroraConMonProtocol = false)]
    [DeviceClassification("ANI22", false)]
    public class ANI22_DeviceDriver : DeviceDriver
    {
        /// <summary>
        /// This stays null until BuildDeviceParameters runs; until then the base ConnectionAddress
        /// getter yields null through its null-conditional access.
        /// </summary>
        private StringDeviceParameter connectionAddressParameter;
        private BoolDeviceParameter connectionStatusParameter;
        /// <summary>
        /// Holds every device-level parameter this driver builds, so that AttachDeviceParameters
        /// can attach them.
        /// </summary>
        private List<DeviceParameter> deviceParameters;

        private ANI22_DeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ANI22.Driver.DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("ANI22.Driver.DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        public override SeverityTraceSource InfoTrace
        {
            get { return infoTrace; }
        }

        protected override void BuildDeviceParameters()
        {
            var parameters = new List<DeviceParameter>();

            connectionAddressParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("ConnectionAddress"));
            parameters.Add(connectionAddressParameter);
            connectionStatusParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("ConnectionStatus"), false);
            parameters.Add(connectionStatusParameter);

            deviceParameters = parameters;
            deviceParameters.ConfigureStatePropagationPolicy();
            // DeviceDriver's own BuildDeviceParameters is empty, so this call adds no further
            // parameters.
            base.BuildDeviceParameters();
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);
            // This relies on BuildDeviceParameters having filled deviceParameters first; null
            // entries are skipped.
            foreach (var param in deviceParameters.WhereNotNull())
            {
                AttachParameter(param);
            }
        }

        #region Protected overrides

        /// <summary>
        /// DeviceDriver uses this for ConnectionAddress, HasConfigData, LoadConfigData and
        /// address-change notification.
        /// </summary>
        protected override StringDeviceParameter GetConnectionAddressParameter()
        {
            return connectionAddressParameter;
        }

        protected override BoolDeviceParameter GetConnectionStatusParameter()
        {
            return connectionStatusParameter;
        }

        #endregion

        #region Custom DeviceDriverFactory

        /// <summary>
        /// Binds the ANI22 classification to this driver type; DriverComposer registers one
        /// instance of it globally.
        /// </summary>
        internal sealed class ANI22_DeviceDriverFactory : DeviceDriverFactory
        {
            private readonly DanteDeviceClassification deviceClassification;

            internal ANI22_DeviceDriverFactory(ANI22_DeviceClassification deviceClassification)
            {
                this.deviceClassification = deviceClassification;
            }

            public override DanteDeviceClassification DeviceClassification
            {
                get { return deviceClassification; }
            }

            public override Type DeviceType
            {
                get { return typeof(ANI22_DeviceDriver); }
            }

            /// <summary>
            /// Each call returns a new driver for the given host and index.
            /// </summary>
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new ANI22_DeviceDriver(host, indexOnHost);
            }
        }

        #endregion
    }
}
