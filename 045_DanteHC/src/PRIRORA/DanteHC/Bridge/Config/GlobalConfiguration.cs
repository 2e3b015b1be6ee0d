using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.DualDomainRouting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteHC.Bridge.Config
{
    /// <summary>
    /// Represents a collection of device configurations and corresponding blacklight port numbers.
    /// </summary>
    /// <remarks>
    /// Holding a collection is required so that multiple devices can be configured.
    /// </remarks>
    [DataContract]
    public sealed class GlobalConfiguration : IProvidesDualDomainDevices
    {
        #region Member variables

        /// <summary>
        /// Maps Blacklight port numbers to device configurations
        /// </summary>
        private Dictionary<int, DeviceConfiguration> _deviceConfigurationsMap;

        /// <summary>
        /// Holds the split modes Audio Ports if any.
        /// </summary>
        /// <remarks>
        /// This member is needed because in split mode there is no way to track where these are and the
        /// only way is to store some data. 
        /// </remarks>
        private SplitModePortPair[] _splitModePortPairs;

        /// <summary>
        /// Both stay 0 until set by a constructor, by the serializer or by OnDeserialized; a file
        /// without them counts as unversioned.
        /// </summary>
        private int _majorVersion;
        private int _minorVersion;
        /// <summary>
        /// Tracks whether or not local IO is fitted in the system. Used to calculate offsets when referencing local ports.
        /// </summary>
        private bool _isLocalIoFitted = true;

        /// <summary>
        /// Version set by the constructors and written to configurations converted from the unversioned format.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 1);

        /// <summary>
        /// Guards access to the configuration data.
        /// </summary>
        private static readonly object SyncRoot = new object();

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <remarks>
        /// Note: The constructors set the current version. The DataContract
        /// serializer does not run constructors when it deserializes the 'real'
        /// values from the configuration file.
        /// 
        /// See the OnDeserialized method.
        /// </remarks>
        public GlobalConfiguration()
        {
            // Starts with no devices and no split pairs; a new file holds an empty configuration.
            _deviceConfigurationsMap = new Dictionary<int, DeviceConfiguration>();
            _splitModePortPairs = new SplitModePortPair[0];
            _majorVersion = CurrentVersion.Major;
            _minorVersion = CurrentVersion.Minor;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public GlobalConfiguration(IEnumerable<DeviceConfiguration> deviceConfigurations)
        {
            // ToDictionary throws on two devices with the same port number, so a port holds at
            // most one device.
            _deviceConfigurationsMap = deviceConfigurations.ToDictionary(deviceConfig => deviceConfig.BlacklightPortNumber,
                                                        deviceConfig => deviceConfig);
            _splitModePortPairs = new SplitModePortPair[0];
            _majorVersion = CurrentVersion.Major;
            _minorVersion = CurrentVersion.Minor;
        }

        /// <summary>
        /// Called when configuration is deserialized from file and allows to prevent null pointers where configuration files
        /// from previous versions are loaded.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Members missing from older files stay null after loading; they are replaced with
            // empty ones here, so the getters do not throw.
            if (_deviceConfigurationsMap == null)
            {
                _deviceConfigurationsMap = new Dictionary<int, DeviceConfiguration>();
            }

            if (_splitModePortPairs == null)
            {
                _splitModePortPairs = new SplitModePortPair[0];
            }

            // Check for version conversion.
            // Previous version was unversioned (i.e. 0.0), check for that.
            if (MajorVersion == 0 && MinorVersion == 0)
            {
                // An unversioned file is upgraded to 1.1 with local IO marked as fitted.
                _isLocalIoFitted = true;
                MajorVersion = CurrentVersion.Major;
                MinorVersion = CurrentVersion.Minor;
            }
        }
        #region Properties
        /// <summary>
        /// Order sets the element order in the file: version first, then local IO, split pairs and
        /// devices.
        /// </summary>
        [DataMember(Order =1)]
        public int MajorVersion
        {
            get { return _majorVersion; }
            set { _majorVersion = value; }
        }
        [DataMember(Order = 2)]
        public int MinorVersion
        {
            get { return _minorVersion; }
            set { _minorVersion = value; }
        }
        /// <summary>
        /// Property to allow easy serialization of local IO enabled.
        /// </summary>
        [DataMember(Order = 3)]
        public bool IsLocalIOFitted
        {
            get { lock (SyncRoot) { return _isLocalIoFitted; } }
            set { lock (SyncRoot) { _isLocalIoFitted = value; } }
        }
        /// <summary>
        /// Property to allow easy serialization of audio port list.
        /// </summary>
        [DataMember(Order = 4)]
        public SplitModePortPair[] SplitModePortPairs
		{
			// Returns a copy, so callers cannot change the stored array.
			get { lock (SyncRoot) { return _splitModePortPairs.ToArray(); } }
            set { lock (SyncRoot) { _splitModePortPairs = value; } }
        }

        /// <summary>
        /// Property to allow easy serialization of device configurations.
        /// </summary>
        [DataMember(Order=5)]
        private DeviceConfiguration[] Devices
        {
            // Writes the devices in the map's own order; ToString sorts them by port.
            get { lock (SyncRoot) { return _deviceConfigurationsMap.Values.ToArray(); } }
            set
            {
                // Used by the serializer. Duplicate ports in the file throw here, inside
                // deserialization.
                _deviceConfigurationsMap = value.ToDictionary(deviceConfig => deviceConfig.BlacklightPortNumber,
                                                        deviceConfig => deviceConfig);
            }
        }

		/// <summary>
		/// Retrieves the hardware configuration.
		/// </summary>
		public Dictionary<int, DeviceConfiguration> DevicesByPortNumber
	    {
            get
            {
                lock (SyncRoot)
                {
                    // A shallow copy: the dictionary is new, but it holds the same
                    // DeviceConfiguration objects.
                    return new Dictionary<int, DeviceConfiguration>(_deviceConfigurationsMap);
                }
            }
	    }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a DanteHC device configuration using the TDM port number as an identifier.
        /// </summary>
		public DeviceConfiguration GetConfigurationAtBlacklightPortNumber(int blacklightPortNumber)
        {
            lock (SyncRoot)
            {
                // Returns null when the port has no device.
                return _deviceConfigurationsMap.TryGetValueOrDefault(blacklightPortNumber, (DeviceConfiguration)null);
            }
        }

		/// <summary>
		/// Updates device configuration as a group. New configurations are added and
		/// configurations not existing in the given dictionary are removed.
		/// </summary>
		public void OverwriteWith(Dictionary<int, DeviceConfiguration> configurations)
		{
            PriroraAssert.Assert(configurations != null, "configurations != null");

            lock (SyncRoot)
            {
                // Copies the dictionary, so later changes by the caller do not reach the stored
                // map.
                _deviceConfigurationsMap = new Dictionary<int, DeviceConfiguration>(configurations);
            }

			// Every mutator raises the event outside the lock; its handlers save the file and
			// rebuild the device type maps.
			OnConfigurationChanged();
		}
		/// <summary>
		/// Updates a device configuration, adding a new device configuration if one does not exist or overwriting an existing entry.
		/// </summary>
		/// <returns>True on success</returns>
        public bool UpdateDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            PriroraAssert.Assert(deviceConfiguration != null, "deviceConfiguration != null");

            lock (SyncRoot)
            {
                // Keyed by the device's own port, so a device already on that port is replaced.
                _deviceConfigurationsMap[deviceConfiguration.BlacklightPortNumber] = deviceConfiguration;
            }

            OnConfigurationChanged();
            return true;
        }
		public void SetIsLocalIoFitted(bool value)
		{
			IsLocalIOFitted = value;
			// The event is raised even when the value is unchanged, so the file is rewritten on
			// every call.
			OnConfigurationChanged();
		}
        /// <summary>
        /// Removes a device configuration using the port number as an identifier.
        /// </summary>
        /// <returns>
        /// True if a configuration could be found at the port and was successfully removed, false otherwise.
        /// </returns>
        public bool RemoveConfigurationAtBlacklightPort(int blacklightPortNumber)
        {
            lock (SyncRoot)
            {
                // A port with no device returns false without raising the event, so nothing is
                // saved.
                if (!_deviceConfigurationsMap.Remove(blacklightPortNumber))
                {
                    return false;
                }
            }

            // Update structure persistence.
            OnConfigurationChanged();
            return true;
        }

		/// <summary>
		/// Updates the input/output <see cref="DualDomainChannelsConfiguration" /> for a device configuration at a port.
		/// </summary>
		/// <returns>
		/// True on success (which is only if <paramref name="blacklightPortNumber" /> has a configuration), false otherwise.
		/// </returns>
		/// <remarks>
		/// This method will attempt to update both the input and output dual domain channel configurations. If an invalid
		/// port number is specified, no changes are made and false is returned.
		/// </remarks>
		public bool UpdateDualDomainChannelsConfigurationAtBlacklightPort(int blacklightPortNumber, DualDomainChannelsConfiguration dualDomainInputsConfiguration, DualDomainChannelsConfiguration dualDomainOutputsConfiguration)
		{
			// Port numbers must be positive; port 0 is rejected.
			PriroraAssert.Assert(blacklightPortNumber > 0, "blacklightPortNumber is not greater than 0");
            PriroraAssert.Assert(dualDomainInputsConfiguration != null, "dualDomainInputsConfiguration is null");
            PriroraAssert.Assert(dualDomainOutputsConfiguration != null, "dualDomainOutputsConfiguration is null");

            lock (SyncRoot)
            {
                DeviceConfiguration deviceConfiguration;
                if (!_deviceConfigurationsMap.TryGetValue(blacklightPortNumber, out deviceConfiguration))
                {
                    return false;
                }

                // Use existing deviceConfiguration with new modified dual domain configuration
                DeviceConfiguration newDeviceConfiguration = new DeviceConfiguration(blacklightPortNumber, deviceConfiguration.DeviceName, deviceConfiguration.Location, dualDomainInputsConfiguration, dualDomainOutputsConfiguration, deviceConfiguration.HasSrc);
                _deviceConfigurationsMap[blacklightPortNumber] = newDeviceConfiguration;
			}

			OnConfigurationChanged();
			return true;
		}

		/// <summary>
		/// Updates the <see cref="SplitModePortPair" />s.
		/// </summary>
		/// <remarks>
		/// This method does not require an existing <see cref="SplitModePortPairs"/> list instance, and is persisted.
		/// </remarks>
		public void UpdateSplitModePortPairs(SplitModePortPair[] portPairs)
		{
			lock (SyncRoot)
			{
				// The lock is already held here and is taken again inside the setter, which is
				// allowed because Monitor locks are reentrant. A null array is stored as it is
				// given.
				SplitModePortPairs = portPairs;
			}


			OnConfigurationChanged();
		}

        /// <summary>
        /// Names are compared exactly, and the first match wins when names repeat; null is returned
        /// when there is no match.
        /// </summary>
        public ISpecifiesDualDomainDevice GetConfigurationOfDevice(string deviceName)
        {
            lock (SyncRoot)
            {
                return _deviceConfigurationsMap.Values.FirstOrDefault(config => config.DeviceName == deviceName);
            }
        }
        #endregion

        #region Explicitly implemented interface members

        /// <summary>
        /// A TDM port number is treated as a Blacklight port here; there is one port per device.
        /// </summary>
        ISpecifiesDualDomainDevice IProvidesDualDomainDevices.GetConfigurationAtTdmPortNumber(int blacklightPortNumber)
        {
            return GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);
        }

        /// <summary>
        /// Fires event when configuration changes.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        #endregion

        #region Event 'senders'

        private void OnConfigurationChanged()
        {
            // Handlers run synchronously on the caller's thread, so the caller waits until the
            // file has been written.
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        /// <summary>
        /// Returns a formatted string.
        /// </summary>
        public override string ToString()
        {
            // Use the same logic as that which is stored on shutdown. This is convenient because:
            // - It returns a nice view of device configurations sorted in port ascending order
            DeviceConfiguration[] sortedDeviceConfigs = Devices.OrderBy(config => config.BlacklightPortNumber).ToArray();
            
            // Iterate and create the message
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            // Starts with the device count, then writes one line per device in ascending port
            // order.
            message.Append("Global Dante HC configuration ")
                .Append("[num configured HC devices: ").Append(sortedDeviceConfigs.Length).Append("]")
                .AppendLine();
            
            foreach (DeviceConfiguration deviceConfig in sortedDeviceConfigs)
            {
                message.AppendLine(deviceConfig.ToString());
            }
            return message.ToString();
        }
    }
}
