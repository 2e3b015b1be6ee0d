/*
 * Entry point for browse notifications about devices. UpdateOrBuildDeviceDrivers turns the browsed
 * device into BrowsedDeviceProperties on the calling thread, then queues the rest on the shared
 * DriverOperationQueue. In that queued work the updater first reconciles existing drivers; only if
 * it allows, the builder then creates drivers for types not already present.
 * UpdateSdpDeviceDrivers works directly, without the queue, writing a network status onto drivers
 * found by device name. Both methods reach drivers through the shared DeviceDriverLookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using DanteFacadeBrowsing = DanteFacade.Browsing;

namespace DraneNo.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class BrowsedDeviceHandler
    {
        private static readonly TraceSource traceSource =
            new SeverityTraceSource("DraneNo.IODevice.BrowseHandling.BrowsedDeviceHandler",
                                    SourceLevels.Information);

        /// <summary>
        /// Injected once through the importing constructor and never replaced.
        /// </summary>
        readonly BrowsedDeviceDriversUpdater browsedDeviceDriversUpdater;
        readonly BrowsedDeviceDriverBuilder deviceDriverFactory;

        [ImportingConstructor]
        internal BrowsedDeviceHandler(BrowsedDeviceDriversUpdater browsedDeviceDriversUpdater,
                                     BrowsedDeviceDriverBuilder deviceDriverFactory)
        {
	        this.browsedDeviceDriversUpdater = browsedDeviceDriversUpdater;
	        this.deviceDriverFactory = deviceDriverFactory;
        }

        /// <summary>
        /// If the browse has not yet supplied complete properties, the call ends before anything is
        /// queued, so no driver changes.
        /// </summary>
        public void UpdateOrBuildDeviceDrivers(DanteFacadeBrowsing.Device browsedDevice)
        {
            // If the device comes from the Browsing interface then we expect we
            // should have a device to work with.
            PriroraAssert.Assert(browsedDevice != null, "browsedDevice != null");


            // Build the browsed device properties
            var browsedDeviceProperties = BrowsedDeviceProperties.FromBrowsedDevice(browsedDevice);
            if (browsedDeviceProperties == null)
            {
                // No point in proceeding at this stage - the properties are not yet set up
                traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       "UpdateOrBuildDeviceDrivers({0}): Browsing has not provided all required properties; aborting update/build.",
                                       browsedDevice);


                return;
            }

            // The properties are built now and captured by the closure; the update and build run
            // later, whenever the queue executes this action.
            DriverOperationQueue.Instance.EnqueueAction(() =>
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "UpdateOrBuildDeviceDrivers({0})", browsedDevice);


                // Set by the updater: false when an incompatible driver that has been browsed
                // remains.
                bool createDeviceDrivers;


                // First, whack any existing driver orphans
                var existingDriverOrphans =
                    browsedDeviceDriversUpdater.UpdateExistingDeviceDrivers(browsedDeviceProperties,
                                                                  out createDeviceDrivers);


                // Now we know all the devices that now exist based on this browsed
                // device...
                if (!createDeviceDrivers)
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                           "UpdateOrBuildDeviceDrivers({0}): Prohibited from building new driver(s) for {1}.",
                                           browsedDevice, browsedDeviceProperties);

                    // Leaves only the lambda: existing drivers have still been updated, and only
                    // building is skipped.
                    return;
                }


                // Built after the update so that the types of the surviving drivers decide which
                // new ones are needed.
                var newDeviceDrivers =
                    FetchDeviceDriversToCreate(browsedDeviceProperties, existingDriverOrphans);

                traceSource.TraceEvent(TraceEventType.Verbose, 0, "UpdateOrBuildDeviceDrivers({0}): Built {1} driver(s) for {2}.",

                                       browsedDevice, newDeviceDrivers.Count, browsedDeviceProperties);
            });
        }


        /// <summary>
        /// Runs at once on the caller's thread. When the lookup finds no drivers for the name,
        /// nothing changes.
        /// </summary>
        public void UpdateSdpDeviceDrivers(DanteFacadeBrowsing.Device device, NodeNetworkStatus nodeNetworkStatus)
        {

            foreach (var deviceDriver in DeviceDriverLookup.Instance.GetDeviceDrivers(device.Name, false))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       "Updating device driver {0} with device network status {1}",
                                       deviceDriver,
                                       nodeNetworkStatus);

                deviceDriver.NodeNetworkStatus = nodeNetworkStatus;
            }
        }

        /// <summary>
        /// Example: existing drivers of types X and Y give the set {X, Y}. If the builder considers
        /// X, Y and Z, the predicate is true only for Z. Duplicate types among existing drivers
        /// collapse to one entry.
        /// </summary>
        private HashSet<DanteDeviceDriver> FetchDeviceDriversToCreate(BrowsedDeviceProperties browsedDeviceProperties,
                                                                     HashSet<DanteDeviceDriver> existingDeviceDrivers)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(existingDeviceDrivers != null, "existingDeviceDrivers != null");

            // Make a set of all the driver-based service types for which we already have device drivers...
            var driverBasedServiceTypeNamesForExistingDeviceDrivers =
                new HashSet<Type>(existingDeviceDrivers.Select(deviceDriver => deviceDriver.GetType()));


            // ...and pass that set to the device driver factory so that we only
            // create drivers for new driver-based service types.
            return deviceDriverFactory.PublishQueue(browsedDeviceProperties, driverType => !driverBasedServiceTypeNamesForExistingDeviceDrivers.Contains(driverType));
        }
    }
}
