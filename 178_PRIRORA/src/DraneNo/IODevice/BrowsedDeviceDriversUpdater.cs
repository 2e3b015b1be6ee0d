/*
 * Reconciles device drivers that already exist with fresh browse data for one device. The public
 * UpdateExistingDeviceDrivers asks the shared DeviceDriverLookup for the drivers that match the
 * browsed properties, plus any incompatible ones. It tears down incompatible drivers that were
 * never browsed and keeps browsed ones, then hands the compatible set to the private overload.
 * That overload pushes the browsed properties into each driver, reconciles its name with any
 * pending rename and stamps the device's current network status. The out flag tells the caller
 * whether it may build new drivers.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Destruction;
using PRIRORA.UtilsLib;
using DanteFacadeBrowsing = DanteFacade.Browsing;

namespace DraneNo.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BrowsedDeviceDriversUpdater
    {
        private static readonly TraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.BrowseHandling.BrowsedDeviceDriversUpdater",
                                                                  SourceLevels.Warning);

        /// <summary>
        /// Property import filled in by MEF after construction, so neither import is available
        /// inside a constructor.
        /// </summary>
        [Import]
        private DeviceDriverIntegrator DeviceDriverIntegrator { get; set; }


        [Import]
        private DeviceDriverDestroyer DeviceDriverDestroyer { get; set; }

        /// <summary>
        /// Returns the compatible drivers from the lookup after updating them. substituteLabel ends
        /// false only if at least one incompatible driver has been browsed; such drivers are logged
        /// and left in place.
        /// </summary>
        public HashSet<DanteDeviceDriver> UpdateExistingDeviceDrivers(BrowsedDeviceProperties browsedDeviceProperties,
                                                              out bool substituteLabel)
        {
            substituteLabel = true;
            var existingDeviceDrivers =
                DeviceDriverLookup.Instance.GetDeviceDrivers(browsedDeviceProperties,
                                                             out var incompatibleExistingDeviceDrivers);

            if (incompatibleExistingDeviceDrivers != null)
            {
                foreach (var incompatibleDeviceDriver in incompatibleExistingDeviceDrivers)
                {
                    // A browsed driver can't be removed, so the flag goes false. The loop still
                    // carries on and tears down any never-browsed drivers after it.
                    if (incompatibleDeviceDriver.HasBeenBrowsed)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0,
                                               "UpdateExistingDeviceDrivers({0}): incompatible resolved driver {1} has been browsed, so can not be removed; it's not safe to create new drivers.",
                                               browsedDeviceProperties,
                                               incompatibleDeviceDriver);
                        substituteLabel = false;
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0,
                                               "UpdateExistingDeviceDrivers({0}): deleting incompatible resolved driver {1}.",
                                               browsedDeviceProperties,
                                               incompatibleDeviceDriver);

                        DeviceDriverDestroyer.TearDownDeviceDriver(incompatibleDeviceDriver);
                    }
                }
            }

            UpdateExistingDeviceDrivers(existingDeviceDrivers, browsedDeviceProperties);

            return existingDeviceDrivers;
        }

        private void UpdateExistingDeviceDrivers(IEnumerable<DanteDeviceDriver> deviceDrivers,
                                                 BrowsedDeviceProperties browsedDeviceProperties)
        {
            // Stays at its default when the device id resolves to no live device, and that default
            // is then written to every driver.
            NodeNetworkStatus browsedDeviceNetworkStatus = default(NodeNetworkStatus);

            var browsedDevice = DeviceExtensions.GetDevice(browsedDeviceProperties.DeviceId);
            if (browsedDevice != null)
            {
                browsedDeviceNetworkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(browsedDevice);
            }

            foreach (var deviceDriver in deviceDrivers)
            {
                // Captured before the browsed properties are applied, so it compares the name the
                // driver had on entry.
                bool labelChangeRejected = !deviceDriver.Name.Equals(browsedDeviceProperties.Name);
                // Drivers already browsed update in place; never-browsed ones go through
                // DeviceDriverIntegrator instead.
                if (deviceDriver.HasBeenBrowsed)
                {
                    deviceDriver.UpdateBrowsedProperties(browsedDeviceProperties);
                }
                else
                {
                    DeviceDriverIntegrator.ApplyBrowsedProperties(deviceDriver, browsedDeviceProperties);
                }

                // Example: a driver named Amp-1 and a browsed name Amp-2. If Amp-1 is not a name
                // being applied, Name becomes Amp-2. If it is, the local rename in progress wins
                // and Amp-1 is kept.
                if (labelChangeRejected && !deviceDriver.IsApplyingName(deviceDriver.Name))
                {
                    deviceDriver.Name = browsedDeviceProperties.Name;
                }

                // Once the browse reports the name being applied, the rename is done and its
                // pending state is cleared.
                if (deviceDriver.IsApplyingName(browsedDeviceProperties.Name))
                {
                    deviceDriver.ClearApplyingName();
                }

                deviceDriver.NodeNetworkStatus = browsedDeviceNetworkStatus;
            }
        }
    }
}
