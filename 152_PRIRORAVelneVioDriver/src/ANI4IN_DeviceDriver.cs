/*
 * Driver for the ANI4IN device that exposes two parameters, a connection address string and a
 * connection status switch, and passes them to the DeviceDriver base. BuildDeviceParameters
 * creates both, keeps each in its own field and also in a shared list, sets the state propagation
 * policy on that list, and only then calls the base. AttachDeviceParameters later reads the same
 * list, so it depends on the build step having run first. The constructor is private, so instances
 * are made by the nested FactoryCtr, which pairs the driver type with its classification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.VelneVio.Driver
{
    [DeviceSpecification(0x04, 0x00, 0x00, 0x0000, 0x0000, 0x00, ImplementsPriroraConMonProtocol = false)]
    [DeviceClassification("ANI4IN", false)]
    public class ANI4IN_DeviceDriver : DeviceDriver
    {
	    private static readonly SeverityTraceSource _Trace = 
			new SeverityTraceSource("ANI4IN.Driver.DeviceDriver");

        private static readonly SeverityTraceSource _InfoTrace = 
            new SeverityTraceSource("ANI4IN.Driver.DeviceDriver(info)", SourceLevels.Information);


        /// <summary>
        /// Set in BuildDeviceParameters and returned by the Get overrides below. It is null until
        /// that method has run.
        /// </summary>
        private StringDeviceParameter _connectionAddressParameter;
        private BoolDeviceParameter _connectionStatusParameter;

        /// <summary>
        /// Holds the same parameter objects as the two fields above, so that state propagation and
        /// attachment can treat them as one group.
        /// </summary>
        private List<DeviceParameter> _deviceParameters;


        private ANI4IN_DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

		public override SeverityTraceSource Trace => _Trace;
		public override SeverityTraceSource InfoTrace => _InfoTrace;

        protected override void BuildDeviceParameters()
        {
            var parameters = new List<DeviceParameter>();

            _connectionAddressParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("ConnectionAddress"));
            parameters.Add(_connectionAddressParameter);

            // A switch parameter is stored in the BoolDeviceParameter field, so the status is
            // exposed to the base as a boolean.
            _connectionStatusParameter = new DraneNo.IODevice.Control.SwitchDeviceParameter(this.BuildDeviceParameterContext("ConnectionStatus"), false);
            parameters.Add(_connectionStatusParameter);


            _deviceParameters = parameters;

            // Runs after both parameters are in the list, so the policy covers each of them.
            _deviceParameters.ConfigureStatePropagationPolicy();

            // after initializing parameters call base
            base.BuildDeviceParameters();
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            // The base attaches its own parameters first, and this driver's two parameters are
            // attached after them.
            base.AttachDeviceParameters(netHost);

            foreach (var parameter in _deviceParameters.WhereNotNull())
                AttachParameter(parameter);
        }

        /// <summary>
        /// Gives the base the address parameter created in BuildDeviceParameters.
        /// </summary>
        protected override StringDeviceParameter GetConnectionAddressParameter()
        {
            return _connectionAddressParameter;
        }

        protected override BoolDeviceParameter GetConnectionStatusParameter()
        {
            return _connectionStatusParameter;
        }


        /// <summary>
        /// Factory that ties ANI4IN_DeviceClassification to this driver type and makes new
        /// instances for a given host and index.
        /// </summary>
        internal sealed class FactoryCtr : DeviceDriverFactory
        {
            private readonly DanteDeviceClassification _classification;

            internal FactoryCtr(ANI4IN_DeviceClassification classification)
            {
                _classification = classification;
            }

            public override DanteDeviceClassification DeviceClassification => _classification;

            public override Type DeviceType => typeof(ANI4IN_DeviceDriver);

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
                => new ANI4IN_DeviceDriver(host, indexOnHost);
        }
    }
}
