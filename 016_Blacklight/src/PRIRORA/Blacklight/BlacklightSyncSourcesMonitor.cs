/*
 * Tracks which Blacklight ports are fitted and publishes each fitted port's ID, its GlobalIndex
 * plus one. Each port also gets a secondary MADI monitor stored under the same ID. The constructor
 * subscribes to every port's fitted and configured-device-type changes and to the fitted changes
 * of each of its primary MADI port drivers. Any of these raises a single
 * ResourceAvailabilityChanged with empty arguments, so listeners must re-read AvailableResources
 * to learn what changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.BulkIO;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Provides resource availability of entire Blacklight.
    /// </summary>
    public sealed class BlacklightSyncSourcesMonitor : IProvidesResourceAvailability<int>
    {
        /// <summary>
        /// Taken once in the constructor, so ports added to the source sequence later are neither
        /// reported nor subscribed to.
        /// </summary>
        private readonly PrimaryBlacklightPortDriver[] _blacklightPorts;
        private EventHandler _resourceAvailabilityChanged;
        /// <summary>
        /// Filled for every port, fitted or not, so it can hold keys that AvailableResources does
        /// not currently list.
        /// </summary>
        private readonly Dictionary<int, IProvidesResourceAvailability<int>> _madiOnBlacklightSyncSourcesMonitors =
            new Dictionary<int, IProvidesResourceAvailability<int>>();


        public BlacklightSyncSourcesMonitor(IEnumerable<PrimaryBlacklightPortDriver> blacklightPorts)
        {
            _blacklightPorts = blacklightPorts.ToArray();

            foreach (var varBlacklightPort in _blacklightPorts)
            {
                // IDs are one-based, so a port with GlobalIndex 0 is stored under key 1. If two
                // ports share a GlobalIndex, the later port's monitor replaces the earlier one.
                _madiOnBlacklightSyncSourcesMonitors[varBlacklightPort.GlobalIndex + 1] =
                    new MadiOnBlacklightSyncSourcesMonitor(varBlacklightPort);
                varBlacklightPort.IsFittedChanged += this.OnPortIsFittedChanged;
                foreach (var varMadiPortDriver in varBlacklightPort.MadiOnBlacklight.PrimaryMadiPortDrivers)
                {
                    varMadiPortDriver.IsFittedChanged += this.OnMadiPortIsFittedChanged;
                }
                varBlacklightPort.ConfiguredDeviceTypeChanged += this.OnConfiguredDeviceTypeChanged;
            }
        }

        private void OnPortIsFittedChanged(object sender, EventArgs e)
        {
            this.RaiseResourceAvailabilityChanged();
        }


        /// <summary>
        /// ID's of resources being available.
        /// </summary>
        public IEnumerable<int> AvailableResources
            => _blacklightPorts.Where(it => it.IsFitted).Select(it => it.GlobalIndex + 1);

        /// <summary>
        /// Secondary resource availability monitors <see cref="MadiOnBlacklightSyncSourcesMonitor"/> being correlated with corresponding <see cref="AvailableResources"/>.
        /// </summary>
        public Dictionary<int, IProvidesResourceAvailability<int>> AvailableSecondaryResources
            => _madiOnBlacklightSyncSourcesMonitors;

        /// <summary>
        /// Triggered when <see cref="AvailableResources"/> has been modified.
        /// </summary>
        public event EventHandler ResourceAvailabilityChanged
        {
            add { _resourceAvailabilityChanged += value; }
            remove { _resourceAvailabilityChanged -= value; }
        }

        private void RaiseResourceAvailabilityChanged()
        {
            // When there are no subscribers the delegate is null, and this call does nothing.
            _resourceAvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnMadiPortIsFittedChanged(object sender, EventArgs e)
        {
            this.RaiseResourceAvailabilityChanged();
        }

        private void OnConfiguredDeviceTypeChanged(object sender, EventArgs e)
        {
            this.RaiseResourceAvailabilityChanged();
        }
    }
}
