using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Detects adapters in the background. Discovery results arrive in batches through
    /// EmbeddedDiscoveryManager events, and detection ends either when every required adapter is
    /// found or when discovery finishes.
    /// </summary>
    public class EmbeddedHardware : AdapterHardware
    {
        #region Constructors/Destructors
        public EmbeddedHardware(EmbeddedAdapterUtils embeddedAdapters, bool shouldRestorePhysicalAdapter, bool tryFixAdapterErrorStatus)
        : base(embeddedAdapters, shouldRestorePhysicalAdapter)
        {
            m_tryFixAdapterErrorStatus = tryFixAdapterErrorStatus;
        }
        #endregion

        #region Properties

        public override bool AllAdaptersDetectionFinished
        {
            get
            {
                return m_detectionFinished;
            }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Returns once the discovery thread starts. Handlers are added on every call and never
        /// removed, so calling this twice makes each event run twice.
        /// </summary>
        public override void DetectAdapters(DetectionScope scope)
        {
            AdapterDetectionScope = scope;
            var discoveryManager = Singleton<EmbeddedDiscoveryManager>.Instance;
            discoveryManager.DiscoveryHasFinished += DiscoveryHasFinished;
            discoveryManager.ReachedWarningPollCount += OnAdapterDetectionIsSlowWarning;
            discoveryManager.AdaptersHaveBeenDiscovered += AdaptersHaveBeenDiscovered;
            discoveryManager.StartDiscoveryThread();
        }

        /// <summary>
        /// Processes the list of discovered adapters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="newManagementObjects">Newly discovered objects to add</param>
        private void AdaptersHaveBeenDiscovered(object sender, List<ManagementObject> newManagementObjects)
        {
            // Batches can arrive repeatedly. CreateAdapters skips identifiers already known, so
            // only new adapters are added.
            lock (m_lock)
            {
                //check which adapters can be identified
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AdaptersHaveBeenDiscovered: CreateAdapters and FindLatestSavedAdapters");
                CreateAdapters(newManagementObjects, m_tryFixAdapterErrorStatus);
                AssignLicenceAdapter();
                m_adapterAssigned = ((EmbeddedAdapterUtils)AdapterUtils).FindAdapters();
                //check whether all required adapters have been detected
                if (!m_adapterAssigned.All(x => x.Value)) return;

                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "EmbeddedHardware: all adapters identified");

                // Stops discovery early once everything is found. DiscoveryHasFinished then
                // returns at once because of the flag.
                Singleton<EmbeddedDiscoveryManager>.Instance.SetDetectionHasStopped();
                // Set before listeners are notified, so they read detection as finished.
                m_detectionFinished = true;
                DoAllAdapterDetectionFinishedChecks();
            }
        }

        /// <summary>
        /// Assume detection has finished, need to tell the GUI and start monitoring settings changes.
        /// </summary>

        private void DiscoveryHasFinished(object sender, EventArgs eventArgs)
        {
            // Runs without m_lock, so the check and the later set are not atomic with
            // AdaptersHaveBeenDiscovered.
            if (m_detectionFinished)
            {
                return;
            }
            // verify all adapters found - the ones that have been reassigned should be available after running /wizard
            m_adapterAssigned = ((EmbeddedAdapterUtils)AdapterUtils).FindAdapters(true);
            AssignLicenceAdapter();
            m_detectionFinished = true;
            DoAllAdapterDetectionFinishedChecks();
        }

        private void DoAllAdapterDetectionFinishedChecks()
        {
            Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
            OnAllAdaptersDetectionFinishedChanged();
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Retries on each call until a licence adapter is set. After that, SetLicenceAdapter would
        /// return true anyway.
        /// </summary>
        private void AssignLicenceAdapter()
        {
            if (!m_isLicenceAdapterAssigned)
            {
                m_isLicenceAdapterAssigned = SetLicenceAdapter(((EmbeddedAdapterUtils)AdapterUtils).FindLicenceAdapter());
            }
        }

        #endregion

        #region Fields

        private bool m_detectionFinished;

        /// <summary>
        /// Whether to try to fix an adapter error status when checking adapter availability.
        /// </summary>
        private readonly bool m_tryFixAdapterErrorStatus;

        //instance dictionary with info about found adapters
        private Dictionary<NetAdapterId, bool> m_adapterAssigned;
        private bool m_isLicenceAdapterAssigned = false;

        #endregion
    }
}
