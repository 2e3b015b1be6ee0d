/*
 * Shared base for the serial-configured device drivers. Subclasses supply the connection address
 * and status parameters through GetConnectionAddressParameter and GetConnectionStatusParameter.
 * This class turns the address into config data, restores it from a
 * SerialDanteDeviceConfigurationMemento, and listens for address changes once IO is built.
 * Connection state reported by the base is mirrored into the status parameter. Channel parameters
 * are built by each channel, while device-level parameters are left to subclasses.
 */
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.VelneVio.Driver.Construction;
using PRIRORA.Severity;
using PRIRORA.RenveliaDanteDevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.VelneVio.Driver
{
    public abstract class DeviceDriver : RenveliaDanteDevice.DeviceDriver, IHostsDeviceParameters
    {
        protected DeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        #region Property Overrides

        protected override string ConnectionAddress
        {
            get
            {
                // This returns null when the subclass gives no parameter, e.g. before its
                // parameters are built.
                return GetConnectionAddressParameter()?.FormattedValue;
            }

            set
            {
                // Setting does nothing when there is no address parameter.
                GetConnectionAddressParameter()?.RequestSet(value);
            }
        }

        public override bool HasConfigData
        {
            get
            {
                // This is false for null, empty or whitespace-only addresses, e.g. "  ".
                return !string.IsNullOrWhiteSpace(ConnectionAddress);
            }
        }

        #endregion

        #region Methods

        public override DanteDeviceConfigurationMemento BuildConfigData()
        {
            var returnValue = new SerialDanteDeviceConfigurationMemento();

            // The version is fixed at 1. The port comes from the base, and only the address comes
            // from this class's parameter.
            returnValue.DataVersion = 1;
            returnValue.ConnectionAddress = ConnectionAddress;
            returnValue.ConnectionPort = ConnectionPort;
            return returnValue;
        }

        public override void LoadConfigData(DanteDeviceConfigurationMemento data)
        {
            // Any other memento type is ignored, leaving the address unchanged.
            if (data is SerialDanteDeviceConfigurationMemento memento)
            {
                GetConnectionAddressParameter()?.RequestSetValue(memento.ConnectionAddress);
            }
        }

        #endregion

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new DeviceAudioIOBuilder(this);
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            StringDeviceParameter ipParameter = GetConnectionAddressParameter();
            // Subclasses must have built their address parameter before IO registration completes.
            PriroraAssert.Assert(ipParameter != null, "ConnectionAddress Parameter not found.");

            // Every later change of the address reaches HandleConnectionAddressChanged through
            // OnConnectionAddressChanged.
            ipParameter.ValueUpdated += OnConnectionAddressChanged;

            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Builds each channel's own parameters (nothing else builds a serial device's channel
        /// parameters); the empty BuildDeviceParameters stops the base from building its own
        /// parameters. Subclasses build theirs themselves.
        /// </summary>
        protected override void BuildIOParameters()
        {
            this.DanteDeviceIO.ForEach(io => io.BuildParameters(null));
        }

        protected override void BuildDeviceParameters()
        {

        }

        protected override void HandleConnectionStateChanged(bool isConnected)
        {
            // The status parameter is updated before the base handles the change, and this is
            // skipped if the subclass has no status parameter.
            GetConnectionStatusParameter()?.RequestSetValue(isConnected);
            base.HandleConnectionStateChanged(isConnected);
        }

        private void OnConnectionAddressChanged(object sender, ParameterValueUpdatedEventArgs<string> e)
        {
            HandleConnectionAddressChanged();
        }

        #region IHostsDeviceParameters Implementation

        /// <summary>
        /// These values are reported to parameters hosted by this driver: writable, in the Device
        /// family, with the "VelneVio.Device." prefix and no suffix.
        /// </summary>
        bool IHostsDeviceParameters.CanBeWrittenTo => true;
        IONet.Parameters.Families IHostsDeviceParameters.Family => Families.Device;
        string IHostsDeviceParameters.ParameterNamePrefix => "VelneVio.Device.";
		string IHostsDeviceParameters.ParameterNameSuffix => string.Empty;

		#endregion
	}
}
