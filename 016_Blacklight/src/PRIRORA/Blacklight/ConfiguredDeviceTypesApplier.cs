/*
 * Applies the device types that configuration specifiers assign to one-based port numbers onto
 * primary Blacklight port drivers. The ports are handed over through
 * ApplyConfiguredDeviceTypesToPorts and kept. Each later change event from any specifier reapplies
 * the merged configuration to those same ports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class ConfiguredDeviceTypesApplier
    {
        /// <summary>
        /// The distinct specifiers subscribed in the constructor; all of their mappings are merged
        /// on every apply.
        /// </summary>
        private readonly HashSet<ISpecifiesConfiguredDeviceTypes> _configuredDeviceTypesSpecifiers;

        private PrimaryBlacklightPortDriver[] _blacklightPortsToUpdate;

        [ImportingConstructor]
        private ConfiguredDeviceTypesApplier([ImportMany] IEnumerable<ISpecifiesConfiguredDeviceTypes> configuredDeviceTypesSpecifiers)
        {
            try
            {
                _configuredDeviceTypesSpecifiers = new HashSet<ISpecifiesConfiguredDeviceTypes>(configuredDeviceTypesSpecifiers);

                foreach (var configuredDeviceTypesSpecifier in _configuredDeviceTypesSpecifiers)
                {
                    configuredDeviceTypesSpecifier.DeviceTypesByPortNumberChanged += ConfiguredDeviceTypesSpecifier_DeviceTypesByPortNumberChanged;
                }
            }
            catch (ArgumentException exception)
            {
                throw new ArgumentException("Multiple specifications provided for the same port.",
                                            "configuredDeviceTypesSpecifiers",
                                            exception);
            }
        }

        /// <summary>
        /// Merges every specifier's mapping into a new dictionary on each read; ToDictionary throws
        /// ArgumentException when two specifiers name the same port.
        /// </summary>
        private Dictionary<uint, BlacklightDeviceType> AllDeviceTypesByOneBasedPort
        {
            get
            {
                return _configuredDeviceTypesSpecifiers.SelectMany(ds => ds.DeviceTypeByPortNumber)
                                                       .ToDictionary(pi => pi.Key, pi => pi.Value);
            }
        }

        private PrimaryBlacklightPortDriver[] BlacklightPortsToUpdate
        {
            get { return _blacklightPortsToUpdate; }
            set { _blacklightPortsToUpdate = value; }
        }

        /// <summary>
        /// Replaces any earlier set of ports, so later change events touch only the drivers passed
        /// here.
        /// </summary>
        public void ApplyConfiguredDeviceTypesToPorts(IEnumerable<PrimaryBlacklightPortDriver> portDrivers)
        {
            BlacklightPortsToUpdate = portDrivers.ToArray();

            ApplyAllConfiguredDeviceTypesToPorts();
        }

        private void ApplyAllConfiguredDeviceTypesToPorts()
        {
            // Change events that arrive before the first ApplyConfiguredDeviceTypesToPorts call do
            // nothing.
            if (_blacklightPortsToUpdate == null)
            {
                return;
            }

            // Read once, so both passes below use the same merged snapshot.
            var allDeviceTypesByOneBasedPort = AllDeviceTypesByOneBasedPort;

            // Keys are one-based while IndexInRange is zero-based, so port number 3 matches the
            // driver with IndexInRange 2; entries with no matching driver are skipped.
            foreach (var port in allDeviceTypesByOneBasedPort.GroupJoin(_blacklightPortsToUpdate, pi => pi.Key, p => (uint)(p.IndexInRange + 1), (pi, ps) => new { deviceType = pi.Value, ports = ps }))
            {
                foreach (var portDriver in port.ports)
                {
                    portDriver.ConfiguredDeviceType = port.deviceType;
                }
            }

            // Ports with no entry fall back to NoDevice, so a removed specification clears the
            // earlier type.
            var unusedPortDrivers = _blacklightPortsToUpdate.Where(p => allDeviceTypesByOneBasedPort.ContainsKey((uint)p.IndexInRange + 1) == false);

            foreach (var unusedPort in unusedPortDrivers)
            {
                unusedPort.ConfiguredDeviceType = BlacklightDeviceType.NoDevice;
            }
        }

        /// <summary>
        /// A change from any specifier reapplies the whole merged configuration, not just that
        /// specifier's ports.
        /// </summary>
        private void ConfiguredDeviceTypesSpecifier_DeviceTypesByPortNumberChanged(object sender, EventArgs eventArgs)
        {
            ApplyAllConfiguredDeviceTypesToPorts();
        }
    }
}
