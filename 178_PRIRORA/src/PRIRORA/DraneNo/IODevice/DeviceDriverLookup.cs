/*
 * Answers queries for hosted Dante device drivers through one lazily created shared instance. Each
 * query reads DanteDevicesHost.Instance.HostedDevices afresh, so results reflect what is hosted at
 * call time. Drivers can be found by predicate, by Dante device id (exact or substring), by name
 * (exact, optionally followed by substring matches), by browsed device properties, by stored
 * device settings or by driver id. The browsed-device query also reports drivers that share the id
 * but not the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.DraneNo.IODevice
{
    public class DeviceDriverLookup
    {
        private DeviceDriverLookup()
        {}

        /// <summary>
        /// Lazy creates the instance once, on first access to Instance, even when several threads
        /// reach it together.
        /// </summary>
        private static readonly Lazy<DeviceDriverLookup> _instance = new Lazy<DeviceDriverLookup>(() => new DeviceDriverLookup());

        public static DeviceDriverLookup Instance
        {
            get { return _instance.Value; }
        }

        public DanteDeviceDriver[] AllDevices
        {
            // Cast throws if any hosted device is not a DanteDeviceDriver. A new array is built on
            // every read.
            get { return DanteDevicesHost.Instance.HostedDevices.Cast<DanteDeviceDriver>().ToArray(); }
        }

        internal HashSet<DanteDeviceDriver> GetDeviceDrivers(Func<DanteDeviceDriver, bool> criterion)
        {
            PriroraAssert.Assert(criterion != null);

            return DanteDevicesHost.Instance.HostedDevices.GetDeviceDrivers<DanteDeviceDriver>(criterion);
        }

        internal HashSet<DanteDeviceDriver> GetDeviceDrivers(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);

            // The id is formatted once here, outside the predicate, so it is not re-formatted for
            // each driver.
            string text = deviceId.ToString();

            bool Criterion(DanteDeviceDriver deviceDriver)
            {
                if (deviceId.Equals(deviceDriver.DanteDeviceId))
                {
                    return true;
                }

                // In Dante, the model part of a device identifier is not significant at the control level.
                // Only the rather ill-defined device type part and hostname (as an alias for a channel identifier) are relevant to us.
                // With that in mind, we can use a partial match.
                return deviceDriver.DeviceId != null && deviceDriver.DeviceId.Contains(text);
            }

            return GetDeviceDrivers(Criterion);
        }

        public DanteDeviceDriver[] GetDeviceDrivers(string deviceName, bool allowPartialNameMatch = false)
        {
            PriroraAssert.Assert(deviceName != null);

            // Exact matches come first in the result. With allowPartialNameMatch, names that
            // contain deviceName follow, excluding exact matches; for example, "Stage" returns
            // "Stage" and then "Stage Left".
            HashSet<DanteDeviceDriver> exactMatches = GetDeviceDrivers(d => d.Name == deviceName);

            if (allowPartialNameMatch == false)
            {
                return exactMatches.ToArray();
            }

            HashSet<DanteDeviceDriver> matchesContaining = GetDeviceDrivers(d => d.Name.Contains(deviceName) && exactMatches.Contains(d) == false);

            return exactMatches.Concat(matchesContaining).ToArray();
        }

        public HashSet<DanteDeviceDriver> GetDeviceDrivers(BrowsedDeviceProperties browsedDeviceProperties, out HashSet<DanteDeviceDriver> devicesClashingOnModel)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null);

            HashSet<DanteDeviceDriver> matchingDevices = new HashSet<DanteDeviceDriver>();

            // This stays null when no driver clashes, so callers must check it before use.
            devicesClashingOnModel = null;

            DeviceId deviceId = browsedDeviceProperties.DeviceId;

            if (deviceId != null)
            {
                foreach (DanteDeviceDriver deviceDriver in GetDeviceDrivers(deviceId))
                {
                    // A driver found by id but incompatible with the browsed device is not
                    // returned as a match; it is reported as a clash instead.
                    if (deviceDriver.IsCompatibleWithBrowsedDevice(browsedDeviceProperties))
                    {
                        matchingDevices.Add(deviceDriver);
                    }
                    else
                    {
                        if (devicesClashingOnModel == null)
                        {
                            devicesClashingOnModel = new HashSet<DanteDeviceDriver>();
                        }

                        devicesClashingOnModel.Add(deviceDriver);
                    }
                }
            }

            string deviceName = browsedDeviceProperties.Name;

            if (deviceName != null)
            {
                // Name matches must also be compatible and not already found by id. An
                // incompatible name match is neither returned nor reported as a clash.
                HashSet<DanteDeviceDriver> matchesByName = GetDeviceDrivers(dd => matchingDevices.Contains(dd) == false && dd.IsCompatibleWithBrowsedDevice(browsedDeviceProperties) && string.Equals(deviceName, dd.Name));
                matchingDevices.AddRange(matchesByName);
            }

            return matchingDevices;
        }

        public DanteDeviceDriver GetDeviceDriver(PRIRORA.NetworkTypes.IODevice.DeviceSettings deviceSettings)
        {
            PriroraAssert.Assert(deviceSettings != null);

            // Candidates must share the settings' classification name. Among them, an id match
            // wins over a name match, and null is returned if neither matches.
            string classificationName = deviceSettings.Classification.Name;
            HashSet<DanteDeviceDriver> matches = GetDeviceDrivers(d => d.Classification.Name == classificationName);

            // Id match?
            string deviceSettingsIdAsString = deviceSettings.Id;
            // FirstOrDefault over a HashSet means that, when several drivers match, which one is
            // returned is not defined.
            DanteDeviceDriver idMatch = matches.FirstOrDefault(d => string.Equals(d.DeviceId, deviceSettingsIdAsString));

            if (idMatch != null)
            {
                return idMatch;
            }

            // Alternatively, just a name match?
            string deviceSettingsName = deviceSettings.Name;
            return matches.FirstOrDefault(d => string.Equals(d.Name, deviceSettingsName));
        }

        public DanteDeviceDriver GetDeviceDriver(string deviceDriverId)
        {
            // This searches every hosted driver regardless of classification. A null id matches a
            // driver whose DeviceId is null.
            return AllDevices.FirstOrDefault(d => string.Equals(d.DeviceId, deviceDriverId));
        }
    }
}
