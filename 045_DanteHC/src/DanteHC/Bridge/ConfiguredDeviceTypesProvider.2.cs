/*
 * Keeps a map from port number to device type, built from the shared global Dante HC configuration
 * and rebuilt whenever that configuration raises ConfigurationChanged. Each rebuild clears and
 * refills the map under its own lock and then raises DeviceTypesByPortNumberChanged. Readers only
 * ever receive a copy of the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib.Collections;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Provides information on devices instantiated by this bundle.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ISpecifiesConfiguredDeviceTypes))]
    sealed class ConfiguredDeviceTypesProvider : ISpecifiesConfiguredDeviceTypes
    {
        readonly GlobalConfiguration configuration;
        /// <summary>
        /// Guarded by locking on itself; the map is only read or written inside that lock.
        /// </summary>
        readonly Dictionary<uint, BlacklightDeviceType> deviceTypesByPortNumber = new Dictionary<uint, BlacklightDeviceType>();

        ConfiguredDeviceTypesProvider()
        {
            configuration = HcDevicesConfigurationProvider.GlobalConfiguration;
            // Subscribing before the first build means a change made between the two steps still
            // triggers a rebuild.
            configuration.ConfigurationChanged += HandleConfigurationChanged;
            BuildConfiguredDevicesDictionary();
        }

        void BuildConfiguredDevicesDictionary()
        {
            lock (deviceTypesByPortNumber)
            {
                // Clearing and refilling in one lock means the getter never returns a half-built
                // map.
                deviceTypesByPortNumber.Clear();
                // Ports whose configuration is null are left out; each other port's type comes
                // from its Location and HasSrc flag.
                deviceTypesByPortNumber
                    .AddRange(configuration.DevicesByPortNumber
                                .Where(devConfigPair => devConfigPair.Value != null)
                                .ToDictionary(devConfigPair => (uint) devConfigPair.Key, devConfigPair => devConfigPair.Value.Location.ToBlacklightDeviceType(devConfigPair.Value.HasSrc)));
            }

            // Raised outside the lock and after every rebuild, even when the contents did not
            // change.
            RaiseDevicesByPortTypeChanged();
        }

        Dictionary<uint, BlacklightDeviceType> ISpecifiesConfiguredDeviceTypes.DeviceTypeByPortNumber
        {
            get
            {
                lock (deviceTypesByPortNumber)
                    return new Dictionary<uint, BlacklightDeviceType>(deviceTypesByPortNumber);
            }
        }

        void HandleConfigurationChanged(object sender, EventArgs e)
        {
            BuildConfiguredDevicesDictionary();
        }

        /// <summary>
        /// Raised when the configured port numbers change.
        /// </summary>
        public event EventHandler DeviceTypesByPortNumberChanged;

        void RaiseDevicesByPortTypeChanged()
        {
            // The first build runs inside the constructor, before anything can subscribe, so that
            // first raise reaches no handler.
            DeviceTypesByPortNumberChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
