using System;
using System.Collections.Generic;
using PRIRORA.BulkIO;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Resources for console sync availability from the end station ports installed.
    /// </summary>
    internal class ConsoleSyncResourceAvailability : IProvidesResourceAvailability<int>
    {
        /// <summary>
        /// This field is static, so every new instance overwrites the list that all instances
        /// return.
        /// </summary>
        private static IEnumerable<int> provisionSyncResources;
        private const int maximumInstalledEndStations = 6;
        private Dictionary<int, IProvidesResourceAvailability<int>> secondaryResources;

        public ConsoleSyncResourceAvailability()
        {
            List<int> availableResourcesList = new List<int>(maximumInstalledEndStations);
            // The resources are numbered 1 to 6, one for each end station.
            for (int i = 1; i <= maximumInstalledEndStations; i++)
            {
                availableResourcesList.Add(i);
            }
            // GetRange copies the elements into a new list, so later changes to
            // availableResourcesList are not seen.
            provisionSyncResources = availableResourcesList.GetRange(0, maximumInstalledEndStations);

            // This runs inside the constructor, before any caller could have subscribed.
            OnResourceAvailabilityChanged();
        }

        #region IProvidesResourceAvailability Members

        /// <summary>
        /// A sequence of available network audio in resources.
        /// </summary>
        public IEnumerable<int> AvailableResources
        {
            get { return provisionSyncResources; }
        }

        /// <summary>
        /// This interface indicates no secondary resources.
        /// </summary>
        public Dictionary<int, IProvidesResourceAvailability<int>> AvailableSecondaryResources
        {
            get { return secondaryResources; }
            // Nothing shown assigns this, so the getter returns null.
            private set { secondaryResources = value; }
        }

        /// <summary>
        /// The available resources have changed.
        /// </summary>
        public event EventHandler ResourceAvailabilityChanged;

        #endregion

        private void OnResourceAvailabilityChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invoke.
            EventHandler handler = ResourceAvailabilityChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
