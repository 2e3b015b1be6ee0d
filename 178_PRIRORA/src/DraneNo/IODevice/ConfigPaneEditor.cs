using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using FilePath = System.String;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DraneNo.Metering;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using Debug = System.Diagnostics.Debug;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Handles device browse additions and deletions for the Dante IODevice project.
    /// </summary>
    /// <remarks>
    /// Threading: this is a singleton hosted by MEF, so there's no need for
    /// defensive locking in this class.
    /// </remarks>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class ConfigPaneEditor
    {

        /// <summary>
        /// Needed for MEF to create the part; the two dependencies arrive later through property
        /// imports.
        /// </summary>
        public ConfigPaneEditor()
        {
          
        }

        private static readonly TraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.BrowseHandling.BrowsedDeviceDriversUpdater", SourceLevels.Warning);

        [Import]
        private DockingPaneTokenPaneEditor DeviceDriverIntegrator
        {
            get;
            set;
        }

        [Import]
        private FunctionManagerPaneEditor DeviceDriverDestroyer
        {
            get;
            set;
        }


        #region Methods

        /// <summary>
        /// Find existing device drivers that match the given browsed device. This
        /// method also ensures that those drivers have been updated with the browsed
        /// device's properties, and integrated into the environment. Incompatible
        /// existing device drivers are deleted. If an incompatible device driver
        /// has been browsed, then there is a heavy penalty imposed: it can't simply
        /// be removed from use by the Component Framework, so new device drivers will
        /// not be created (they wouldn't inherit the browsed channel properties
        /// of the incompatible device driver, for one thing; and it would be confusing
        /// for Editors).
        /// </summary>
        /// <param name="browsedDevice">Currently browsed device details.</param>
        /// <param name="canBuildNewDrivers">Is set to false by this method iff existing drivers
        /// that do not match, and have already been browsed exist.</param>
        /// <returns>Existing items in the Device Driver Lookup table that match the browsed device;
        /// these could be device drivers that were never browsed, that are currently in use, or destined for deletion.</returns>
        public HashSet<DanteDeviceDriver> ExtractDrive(
            BrowsedDeviceProperties browsedDevice, out bool canBuildNewDrivers)
        {
            // Starts true; any single incompatible driver that has been browsed sets it to false
            // for the whole call.
            canBuildNewDrivers = true;


            HashSet<DanteDeviceDriver> updateExistingDevices;
            // Returns the drivers that match and, through the out parameter, the incompatible
            // ones, which can be null when there are none.
            HashSet<DanteDeviceDriver> currentMarkets = DeviceDriverLookup.Instance.GetDeviceDrivers(browsedDevice, out updateExistingDevices);

            if (updateExistingDevices != null)
            {
                /* Delete device drivers that are incompatible with the browsed
                 * device. If we find an incompatible driver that has been
                 * browsed, we'll just not allow new drivers to be created.*/
                foreach (DanteDeviceDriver deviceDriver in updateExistingDevices)
                {
                    // A browsed driver is already in use and cannot be removed, so its existence
                    // blocks building new drivers instead.
                    if (deviceDriver.HasBeenBrowsed)
                    {
                        // Cannot remove (delete) the device driver:
                        ConfigPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0,
                                "UpdateExistingDeviceDrivers({0}): incompatible resolved driver {1} has been browsed, so can not be removed; it's not safe to create new drivers.",
                                browsedDevice,
                                deviceDriver);
                        canBuildNewDrivers = false;

                    }
                    else
                    {
                        // Safe to remove the device driver:
                        ConfigPaneEditor.traceSource.TraceEvent(TraceEventType.Warning, 0,
                            "UpdateExistingDeviceDrivers({0}): deleting incompatible resolved driver {1}.",
                            browsedDevice,
                            deviceDriver);
                        // Only drivers never browsed are destroyed, since nothing can depend on
                        // them yet.
                        DeviceDriverDestroyer.ConnectDevice(deviceDriver);
                    }
                }
            }

            // Make sure existing device drivers are updated and integrated.
            UpdateAndIntegrate(currentMarkets, browsedDevice);
            // Matching drivers are returned even when canBuildNewDrivers is false, so the caller
            // can still use them.
            return currentMarkets;
        }

        /// <summary>
        /// Every device driver in the given set is updated with device properties.
        /// </summary>
        /// <param name="deviceDrivers">Device drivers to update.</param>
        /// <param name="browsedDevice">Device properties to provide to the driver.</param>
        private void UpdateAndIntegrate(
        IEnumerable<DanteDeviceDriver> deviceDrivers,
        BrowsedDeviceProperties browsedDevice
        )
        {

            // Stays at the default status when the device cannot be resolved, and this default is
            // still written to every driver.
            NodeNetworkStatus currentStatus = default(NodeNetworkStatus);
            Device browseDevice = browsedDevice.DeviceId.GetDevice();
            if (browseDevice != null)
            {
                currentStatus = PRIRORA.DanteDotNet.DanteAPI.Browser.GetNetworkNodeNetworkStatus(browseDevice);
            }

            foreach (var deviceDriver in deviceDrivers)
            {
                // Despite the name, this is true when the names differ. It is worked out before
                // the updates below, which may change the driver's state.
                bool isNameEqual = !deviceDriver.Name.Equals( browsedDevice.Name);
                // New names have just been browsed, safe to provide info to driver:
                if (deviceDriver.HasBeenBrowsed)
                {
                    // A browsed driver only needs its properties refreshed; a driver never browsed
                    // also goes through initial setup and metering.
                    deviceDriver.UpdatePageAndSplitFunction(browsedDevice);
                }
                else
                {
                    DeviceDriverIntegrator.ExtractDrive(deviceDriver, browsedDevice);
                }

                // The browsed name is taken only when the driver is not busy applying its current
                // name, so a pending rename is not overwritten.
                if (isNameEqual && !deviceDriver.IsApplyingName(deviceDriver.Name))
                {
                    deviceDriver.Name = browsedDevice.Name;
                }
                // Once the browsed name equals the name being applied, the rename has completed
                // and the pending flag is cleared.
                if (deviceDriver.IsApplyingName(browsedDevice.Name))
                {
                    deviceDriver.ClearApplyingName();
                }
                deviceDriver.NodeNetworkStatus = currentStatus;
            }
        }

        #endregion
    }
}
