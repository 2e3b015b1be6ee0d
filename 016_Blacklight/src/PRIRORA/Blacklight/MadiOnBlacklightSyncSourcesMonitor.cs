/*
 * Reports the one-based numbers of the fitted MADI ports under a Blacklight driver as available
 * resources. It reports none while the configured device type is bridge. The constructor
 * subscribes to the driver's device-type event and to the fitted event of each port present at
 * that moment. Either event raises ResourceAvailabilityChanged, so consumers re-read
 * AvailableResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.BulkIO;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Monitors and provides the MADI ports for resource allocation.
    /// </summary>
    public class MadiOnBlacklightSyncSourcesMonitor : IProvidesResourceAvailability<int>
    {
        #region --- CTOR/INIT ---

        public MadiOnBlacklightSyncSourcesMonitor(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            _blacklightPortDriver = blacklightPortDriver;
            _blacklightPortDriver.ConfiguredDeviceTypeChanged += OnConfiguredDeviceTypeChanged;
            // Only ports enumerated at construction get a handler; ports added later raise no
            // notification.
            foreach (var port in _blacklightPortDriver.MadiOnBlacklight.PrimaryMadiPortDrivers)
            {
                port.IsFittedChanged += OnPortFittedChanged;
            }
        }

        #endregion // CTOR/INIT

        #region --- Fields ---

        private readonly PrimaryBlacklightPortDriver _blacklightPortDriver;

        #endregion // Fields

        #region --- Operations ---

        public IEnumerable<int> AvailableResources
        {
            // The query is deferred, so fitted state is read when enumerated; fitted ports with
            // IndexInRange 0 and 2 yield 1 and 3.
            get { return _blacklightPortDriver.IsConfiguredDeviceTypeBridge ? new int[0] : _blacklightPortDriver.MadiOnBlacklight.PrimaryMadiPortDrivers.Where(port => port.IsFitted).Select(port => port.IndexInRange + 1); }
        }

        // MadiOnBlacklight has no ports associated with it.
        public Dictionary<int, IProvidesResourceAvailability<int>> AvailableSecondaryResources
        {
            // Returns null rather than an empty dictionary.
            get { return null; }
        }

        public event EventHandler ResourceAvailabilityChanged;

        #endregion // Operations

        #region --- Helpers ---

        private void Notify()
        {
            // Copying to a local means a handler removed after the null check cannot make the call
            // fail.
            var notification = ResourceAvailabilityChanged;
            if (notification != null)
            {
                notification(this, EventArgs.Empty);
            }
        }

        private void OnConfiguredDeviceTypeChanged(object sender, EventArgs eventArgs)
        {
            Notify();
        }

        private void OnPortFittedChanged(object sender, EventArgs eventArgs)
        {
            Notify();
        }

        #endregion // Helpers
    }
}
