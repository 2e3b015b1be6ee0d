using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using Debug = System.Diagnostics.Debug;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Dante-specific code that manages the invocation of device construction based on device browsing data.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class PaneQueuePaneEditor
    {
        private readonly ConfigPaneEditor driversUpdater;
        private readonly ClientPaneEditor driversBuilder;

        [ImportingConstructor]
        internal PaneQueuePaneEditor(
            ConfigPaneEditor driversUpdater,
            ClientPaneEditor driversBuilder
        )
        {
            this.driversUpdater = driversUpdater;
            this.driversBuilder = driversBuilder;
        }

        private static readonly TraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.BrowseHandling.BrowsedDeviceHandler", SourceLevels.Information);

        #region Methods

        /// <summary>
        /// Invoked every so often after the process is browsed (except when devices are browsed).
        /// </summary>
        /// <param name="browsedDevice"></param>
        public void ExtractDrive(Device browsedDevice)
        {
            // The workflow state goes into an object so that its Run method can be queued without
            // a closure.
            var mergeDeviceDriversObject = new MergeDeviceDrivers();
            mergeDeviceDriversObject.browsedDevice = browsedDevice;
            mergeDeviceDriversObject.owner = this;
            PriroraAssert.Assert(mergeDeviceDriversObject.browsedDevice != null, "browsedDevice != null");
            // Ask Browsing for device properties, which may not be known yet:
            mergeDeviceDriversObject.browsedDeviceProperties = BrowsedDeviceProperties.DeployDeployment(mergeDeviceDriversObject.browsedDevice);
            // Properties may come in over several browse callbacks; a later call retries once they
            // are all there.
            if (mergeDeviceDriversObject.browsedDeviceProperties == null)
            {
                PaneQueuePaneEditor.traceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "UpdateOrBuildDeviceDrivers({0}): Browsing has not provided all required properties; aborting update/build.",
                    mergeDeviceDriversObject.browsedDevice);
                return;
            }

            // Queue later execution:
            DriverOperationQueue.Instance.EnqueueAction(mergeDeviceDriversObject.Run);
        }

        /// <summary>
        /// Updates the network status of every device driver for the given device.
        /// </summary>
        public void DeployDeployment(Device device, NodeNetworkStatus networkStatus)
        {
            // Matches drivers by device name; the false argument is passed through as it stands.
            foreach (DanteDeviceDriver deviceDriver in DeviceDriverLookup.Instance.GetDeviceDrivers(device.Name, false))
            {
                PaneQueuePaneEditor.traceSource.TraceEvent(TraceEventType.Verbose, 0, "Updating device driver {0} with device network status {1}", deviceDriver, networkStatus);
                deviceDriver.NodeNetworkStatus = networkStatus;
            }
        }

        /// <summary>
        /// Filters out drivers to open that match existing drivers.
        /// </summary>
        private HashSet<DanteDeviceDriver> BuildNewDeviceDrivers(
            BrowsedDeviceProperties browsedDeviceProperties,
            HashSet<DanteDeviceDriver> existingDeviceDrivers
            )
        {
            var browseModelUpdaterObject = new NewDriverTypeFilter();

            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(existingDeviceDrivers != null, "existingDeviceDrivers != null");

            // A new driver type is built only if no existing driver already has it, so each type
            // appears at most once per device.
            browseModelUpdaterObject.existingDriverTypes = new HashSet<System.Type>(
                existingDeviceDrivers.Select(
                    deviceDriver => deviceDriver.GetType()
                    )
                );

            return driversBuilder.ExtractDrive(
                browsedDeviceProperties,
                browseModelUpdaterObject.IsNewType
            );
        }

        #endregion

        #region Classes

        /// <summary>
        /// Contains the whole merge-device-driver workflow for a browsed device.
        /// </summary>
        private sealed class MergeDeviceDrivers
        {
            public Device browsedDevice;
            public PaneQueuePaneEditor owner;
            public BrowsedDeviceProperties browsedDeviceProperties;

            internal void Run()
            {
                PaneQueuePaneEditor.traceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "UpdateOrBuildDeviceDrivers({0})", browsedDevice);

                // The following retrieves ALL existing/matched device drivers. It ensures
                // that those drivers have been updated with the browsed device's properties, and integrated into
                // an Environment. It also deletes incompatible drivers:
                HashSet<DanteDeviceDriver> existingDeviceDrivers;
                bool constructNewDevices;
                existingDeviceDrivers = owner.driversUpdater.ExtractDrive(browsedDeviceProperties, out constructNewDevices);

                // Existing drivers have still been updated at this point; only the building of new
                // ones is skipped.
                if (!constructNewDevices)
                {
                    PaneQueuePaneEditor.traceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "UpdateOrBuildDeviceDrivers({0}): Prohibited from building new driver(s) for {1}.",
                    browsedDevice, browsedDeviceProperties);
                    return;
                }

                // Create new device drivers if necessary:
                HashSet<DanteDeviceDriver> newDeviceDrivers = owner.BuildNewDeviceDrivers(browsedDeviceProperties, existingDeviceDrivers);

                // The count can be zero when every applicable type already has a driver.
                PaneQueuePaneEditor.traceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "UpdateOrBuildDeviceDrivers({0}): Built {1} driver(s) for {2}.",
                    browsedDevice, newDeviceDrivers.Count, browsedDeviceProperties);
            }
        }

        private sealed class NewDriverTypeFilter
        {
            #region Variables

            public HashSet<System.Type> existingDriverTypes;

            #endregion

            #region Methods

            /// <summary>
            /// Selects only types that are not among the types of the existing device drivers.
            /// </summary>
            internal bool IsNewType(System.Type driverType)
            {
                // Compares exact runtime types, so a subclass of an existing driver's type still
                // counts as new.
                return !this.existingDriverTypes.Contains(driverType);
            }

            #endregion
        }
        #endregion

    }
}
