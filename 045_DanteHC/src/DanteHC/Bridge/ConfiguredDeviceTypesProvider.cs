using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteHC.Bridge;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.Blacklight;

namespace DanteHC.Bridge
{
	/// <summary>
	/// Exposes configured device information to blacklight as a <see cref="ISpecifiesConfiguredDeviceTypes" />.
	/// Keeps up to date by listening to the <see cref="GlobalConfiguration" /> event.
	/// </summary>
	[Export(typeof(ISpecifiesConfiguredDeviceTypes))]
	[PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ConfiguredDeviceTypesProvider : ISpecifiesConfiguredDeviceTypes
	{
		#region Member Variables

	    /// <summary>
	    /// Configuration from Dante HC settings file
	    /// </summary>
		private readonly GlobalConfiguration globalConfiguration_g;
	    /// <summary>
	    /// Holds a snapshot rebuilt from the configuration on every change; it is also the lock
	    /// object guarding reads and rebuilds.
	    /// </summary>
	    private readonly Dictionary<uint, BlacklightDeviceType> _deviceTypeByPortNumber = new Dictionary<uint, BlacklightDeviceType>();
		#endregion

		#region Constructors

	    /// <summary>
	    /// MEF can still create this part through the private constructor, and the Shared policy
	    /// keeps to one instance, so the handler is subscribed only once.
	    /// </summary>
	    private ConfiguredDeviceTypesProvider()
	    {
            globalConfiguration_g = HcDevicesConfigurationProvider.GlobalConfiguration;
            globalConfiguration_g.ConfigurationChanged += GlobalConfigurationDevicesPortsChanged;
		    // Builds the map straight away, so a reader sees the current configuration before any
		    // change event is raised.
		    MakeDevicesChanged();
		}
		#endregion

        /// <summary>
        /// Reads the configuration and creates dictionary mapping port numbers to device types
        /// </summary>
	    private void MakeDevicesChanged()
	    {
	        // The clear and refill run under one lock, so a reader never sees a half-built map.
	        lock (_deviceTypeByPortNumber)
	        {
	            _deviceTypeByPortNumber.Clear();
	            // Ports with a null entry are skipped. Each device becomes a type from its
	            // location and SRC flag; for example Remote with SRC becomes DanteSrcInternal.
	            _deviceTypeByPortNumber.AddRange(
	                globalConfiguration_g.DevicesByPortNumber
                    .Where(kvp => kvp.Value != null)
                    .ToDictionary(kvp => (uint)kvp.Key, kvp => kvp.Value.Location.ToBlacklightDeviceType(kvp.Value.HasSrc)));
	        }

	        // The event is raised outside the lock, so handlers that read the map do not run while
	        // the lock is held.
	        OnDeviceTypesByPortNumberChanged();
	    }

		#region Properties

        public event EventHandler DeviceTypesByPortNumberChanged;

        /// <summary>
        /// Maps port number to device types
        /// </summary>
		Dictionary<uint, BlacklightDeviceType> ISpecifiesConfiguredDeviceTypes.DeviceTypeByPortNumber
	    {
            get
            {
                lock (_deviceTypeByPortNumber)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while the
                    // map is rebuilt.
                    return new Dictionary<uint, BlacklightDeviceType>(_deviceTypeByPortNumber);
                }
            }
		}
    	#endregion

        /// <summary>
        /// Makes a new device map whenever the global configuration changes.
        /// </summary>
        private void GlobalConfigurationDevicesPortsChanged(object sender, EventArgs e)
        {
            MakeDevicesChanged();
        }

		#region Event 'senders'

        /// <summary>
        /// Raises the <see cref="DeviceTypesByPortNumberChanged" /> event.
        /// </summary>
        /// <remarks>
        /// This should only be called when the underlying <see cref="DeviceTypesByPortNumberChanged" /> table
        /// actually changes.
        /// </remarks>
        private void OnDeviceTypesByPortNumberChanged()
        {
            DeviceTypesByPortNumberChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
