using System;
using System.Collections.Generic;
using PRIRORA.BulkIO;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides DSP cores.
    /// </summary>
    internal class DspCoreResourceProvider : IProvidesResourceAvailability<int>
    {
        /// <summary>
        /// The number of DSP resources supported by default.
        /// </summary>
        private const int numDspCore = 6;

        /// <summary>
        /// The resources currently unused and available.
        /// </summary>
        private static IEnumerable<int> availableResources;

        /// <summary>
        /// Some secondary resources that have inner resource providers.
        /// </summary>
        private Dictionary<int, IProvidesResourceAvailability<int>> secondaryResources;

        /// <summary>
        /// Base list of DSP cores to provide.
        /// </summary>
        private readonly List<int> dspCores = new List<int>(numDspCore);

        public DspCoreResourceProvider()
        {
            // Cores are numbered from 1, so the list holds 1 to 6 inclusive.
            for (int i = 1; i <= numDspCore; i++)
                dspCores.Add(i);

            // The field is static, so every new provider replaces the cores seen through all
            // instances with its own list.
            availableResources = dspCores.GetRange(0, numDspCore);
            
            OnResourceAvailabilityChanged();
        }

        /// <summary>
        /// Gets the available resources from this provider.
        /// </summary>
        public IEnumerable<int> AvailableResources
        {
            get { return availableResources; }
        }

        /// <summary>
        /// Gets the secondary resource providers.
        /// </summary>
        public Dictionary<int, IProvidesResourceAvailability<int>> AvailableSecondaryResources
        {
            get { return secondaryResources; }
            // Nothing in this class sets the value, so the getter returns null unless assigned
            // elsewhere.
            private set { secondaryResources = value; }
        }

        /// <summary>
        /// Gets notified when the resource availability changes.
        /// </summary>
        public event EventHandler ResourceAvailabilityChanged;

        /// <summary>
        /// Raises the resource availability changed event.
        /// </summary>
        private void OnResourceAvailabilityChanged()
        {
            EventHandler handler = ResourceAvailabilityChanged;
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null call.
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
