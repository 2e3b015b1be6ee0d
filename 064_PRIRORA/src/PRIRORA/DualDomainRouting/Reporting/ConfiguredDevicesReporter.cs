/*
 * Static registry that merges the configured devices from every registered
 * ConfiguredDeviceDetector into one new set on each read. Duplicates collapse by the set's
 * equality, and with no detectors registered the set is empty.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public static class ConfiguredDevicesReporter
    {
        private static readonly List<ConfiguredDeviceDetector> configuredDeviceDetectors = new List<ConfiguredDeviceDetector>();

        public static void RegisterConfiguredDeviceDetectors(ConfiguredDeviceDetector configuredDeviceDetector)
        {
            configuredDeviceDetectors.Add(configuredDeviceDetector);
        }

        public static HashSet<DanteDeviceDriver> ConfiguredDevices
        {
            get
            {
                return new HashSet<DanteDeviceDriver>(configuredDeviceDetectors.SelectMany(configuredDeviceDetector => configuredDeviceDetector.ConfiguredDevices));
            }
        }
    }
}
