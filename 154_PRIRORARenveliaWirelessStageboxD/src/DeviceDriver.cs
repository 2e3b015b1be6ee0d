/*
 * Common base for the wireless stagebox drivers, tying the Dante device's connection address and
 * status to device parameters that concrete drivers supply through two abstract getters. The
 * address is saved to and loaded from a serial configuration memento. A change of its value
 * triggers the base class's address handling, and connection changes are mirrored into the status
 * parameter. Connections are allowed only while the remote-control feature is licensed.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Timers;

using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.RenveliaDanteDevice;
using PRIRORA.RenveliaWirelessStagebox.Driver.Construction;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    /// <summary> Base class for all Renvelia Wireless Stagebox device devices </summary>
    public abstract class DeviceDriver
        : RenveliaDanteDevice.DeviceDriver,
          IHostsDeviceParameters
    {
        protected DeviceDriver( IHostsDevices host, ushort indexOnHost )
            : base( host, indexOnHost )
        { }

        public override Boolean IsConnectionAllowed
            => LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed( LicensedFeature.RemoteControl );

        /// <summary>
        /// Both accessors go through the address parameter; with no parameter, the getter gives
        /// null and the setter does nothing.
        /// </summary>
        protected override string ConnectionAddress
        {
            get { return this.GetConnectionAddressParameter()?.FormattedValue; }
            set { this.GetConnectionAddressParameter()?.RequestSet( value ); }
        }


        /// <summary>
        /// Config data counts as present only when the address is non-null and contains
        /// non-whitespace text.
        /// </summary>
        public override Boolean HasConfigData
            => !string.IsNullOrWhiteSpace( ConnectionAddress );

        public override DanteDeviceConfigurationMemento BuildConfigData()
        {
            var configData = new SerialDanteDeviceConfigurationMemento();
            configData.DataVersion = 1;

            configData.ConnectionAddress = ConnectionAddress;
            configData.ConnectionPort = ConnectionPort;
            return configData;
        }

        public override void LoadConfigData( DanteDeviceConfigurationMemento data )
        {
            // Mementos of any other type are ignored. From a serial memento only the address is
            // restored; the stored port is not read back.
            var hostConfig = data as SerialDanteDeviceConfigurationMemento;
            if (hostConfig != null)
            {
                this.GetConnectionAddressParameter()?.RequestSetValue( hostConfig.ConnectionAddress );
            }
        }


        protected override void HandleBuiltAndRegisteredIO()
        {
            var connectionAddressParameter = GetConnectionAddressParameter();
            // The subscription below needs this parameter, so it must exist by the time IO is
            // built and registered.
            PriroraAssert.Assert( connectionAddressParameter != null,
                              "ConnectionAddress Parameter not found." );

            // re-configure device when primary address changes
            connectionAddressParameter.ValueUpdated += OnConnectionAddressUpdated;

            // The subscription is made before the base handler runs, so from then on every address
            // update reaches HandleConnectionAddressChanged through OnConnectionAddressUpdated.
            base.HandleBuiltAndRegisteredIO();
        }

        #region DeviceBase Overrides

        /// <summary>
        /// Builds each channel's own parameters (nothing else builds a serial device's channel parameters); the
        /// base type adds no IO parameters of its own.
        /// </summary>
        protected override void BuildIOParameters()
        {
            this.DanteDeviceIO.ForEach(io => io.BuildParameters(null));
        }

        /// <summary>
        /// Empty and does not call the base, so a subclass calling base.BuildDeviceParameters stops
        /// here.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
        }


        /// <summary>
        /// Updates the connection status parameter to the new connection state.
        /// </summary>
        protected override void HandleConnectionStateChanged( bool isConnected )
        {
            // Status is set before the base handler runs; with no status parameter the update is
            // skipped.
            GetConnectionStatusParameter()?.RequestSetValue( isConnected );

            base.HandleConnectionStateChanged( isConnected );
        }
        #endregion
        
        /// <summary>
        /// Ignores the event arguments and only forwards to HandleConnectionAddressChanged.
        /// </summary>
        void OnConnectionAddressUpdated(object sender, ParameterValueUpdatedEventArgs<string> eventArgs)
        {
            this.HandleConnectionAddressChanged();
        }

        protected abstract override StringDeviceParameter GetConnectionAddressParameter();
        protected abstract override BoolDeviceParameter GetConnectionStatusParameter();

                #region IHostsDeviceParameters Members

        /// <summary>
        /// Fixed answers for the parameter host interface: always writable, family HAL, a constant
        /// name prefix and an empty suffix.
        /// </summary>
        Boolean IHostsDeviceParameters.CanBeWrittenTo
        {
            get { return true; }
        }

        Families IHostsDeviceParameters.Family
        {
            get { return Families.HAL; }
        }

        String IHostsDeviceParameters.ParameterNamePrefix
        {
            get { return "RenveliaWirelessStagebox.Device."; }
        }

        String IHostsDeviceParameters.ParameterNameSuffix
        {
            get { return String.Empty; }
        }

        #endregion
    }
}
