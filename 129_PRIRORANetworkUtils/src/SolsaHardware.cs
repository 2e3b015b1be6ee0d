/*
 * Detects adapters in one synchronous pass, with settings restore turned off. It runs one WMI
 * query for physical adapters and one for adapter configurations. Valid enabled adapters become
 * configs through CreateAdapters. The LAN adapter and the licence adapter are then chosen from the
 * raw query results. DetectAdapters holds m_lock for the whole pass, marks detection finished and
 * raises the event, then forces a settings check outside the lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{
    public class SolsaHardware : AdapterHardware
    {
        #region Constructors and Destructors
        /// <summary>
        /// Passing false means no SettingsRestore entries are made and TryRestore is never reached.
        /// </summary>
        public SolsaHardware(SolsaAdapterUtils solsaAdapters)
        : base(solsaAdapters, false)
        {

        }
        #endregion

        #region Properties

        private SolsaAdapterUtils SolsaAdapterUtils
        {
            get
            {
                // The constructor only accepts a SolsaAdapterUtils, so this cast does not yield
                // null.
                return this.AdapterUtils as SolsaAdapterUtils;
            }
        }

        public override bool AllAdaptersDetectionFinished
        {
            get
            {
                return m_detectionFinished;
            }
        }

        #endregion

        #region Methods

        public override void DetectAdapters(DetectionScope scope)
        {
            AdapterDetectionScope = scope;
            // Detection, the finished flag and the event all happen under one lock, so a handler
            // added meanwhile waits and is then called at once by the add accessor.
            lock (m_lock)
            {
                DetectAllAdapters();
                // Set before the event is raised, and set even when the queries found nothing.
                m_detectionFinished = true;
                OnAllAdaptersDetectionFinishedChanged();
            }
            // Runs after m_lock is released.
            Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
        }

        private void DetectAllAdapters()
        {
            // Both queries are disposed when detection ends, whatever path is taken.
            using (var queryForAllPhysicalAdapters = new UtilsLib.Platform.WmiQuery(AllPhysicalNetworkInterfacesQueryStr, Trace))
            using (var queryForConfig = new UtilsLib.Platform.WmiQuery(ConfigQueryStr, Trace))
            {
                queryForAllPhysicalAdapters.Run();
                queryForConfig.Run();

                // If either query returns nothing, no adapters, LAN adapter or licence adapter are
                // set up; only a warning is logged.
                if (queryForAllPhysicalAdapters.NumResults != 0 && queryForConfig.NumResults != 0)
                {
                    var mosAllAdapters = queryForAllPhysicalAdapters.Objects.Cast<ManagementObject>().ToList();
                    var mosConfig = queryForConfig.Objects.Cast<ManagementObject>().ToList();

                    var validAdapters = SolsaAdapterUtils.GetValidEnabledAdapters(mosAllAdapters);

                    // the validated enabled adapters are configured first including the License adapter if any
                    CreateAdapters(validAdapters);

                    //NOTE: DetectNonEmbeddedLanAdapter is now always called because we need the warning event here, for disabled licence adapter
                    DetectNonEmbeddedLanAdapter(mosAllAdapters, mosConfig);

                    // Uses the same unfiltered search as the last LAN fallback. Its licence result
                    // is not checked.
                    DetectLicenceAdapter(mosAllAdapters, mosConfig);
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DetectNonEmbeddedLanAdapter: wmi query returned no results.");
                }
            }
        }

        /// <summary>
        /// Tries three sources in order: a previously saved LAN adapter, a filtered search that
        /// also saves its result, and an unfiltered search. Each source counts only if
        /// InitialiseFromHostProvider then succeeds; if all three fail, only a warning is logged.
        /// </summary>
        private void DetectNonEmbeddedLanAdapter(List<ManagementObject> detectQueryResult, List<ManagementObject> configQueryResult)
        {
            // check if we previously detected the LAN adapter
            if (SolsaAdapterUtils.FindLatestSavedAdapter(NetAdapterId.Lan) != null && SolsaAdapterUtils.InitialiseFromHostProvider())
            {
                return;
            }
            // look for likliest candidate in management objects
            if (SolsaAdapterUtils.FindAndSaveBestNonEmbeddedAdapterInfo(detectQueryResult, configQueryResult) != null && SolsaAdapterUtils.InitialiseFromHostProvider())
            {
                return;
            }
            // look again without order filtering
            var adapterIdentifier = SolsaAdapterUtils.FindBestNonEmbeddedAdapterInfo(detectQueryResult, configQueryResult);
            string id;
            // The config for the unfiltered match comes from the NetworkAdapters singleton, not
            // from this instance's adapter map.
            if ((id = adapterIdentifier) != null && SolsaAdapterUtils.InitialiseFromHostProvider(Singleton<NetworkAdapters>.Instance.GetAdapterConfig(id)))
            {
                return;
            }
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DetectNonEmbeddedLanAdapter: No configurable LAN adapter was found!");
        }

        private void DetectLicenceAdapter(List<ManagementObject> detectQueryResult, List<ManagementObject> configQueryResult)
        {
            // When nothing is found, the licence adapter stays unset and only a warning is logged.
            var adapterIdentifier = SolsaAdapterUtils.FindBestNonEmbeddedAdapterInfo(detectQueryResult, configQueryResult);
            if (adapterIdentifier != null)
            {
                SetLicenceAdapter(adapterIdentifier);
                return;
            }
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DetectLicenceAdapter: No licence adapter was found!");
        }
        #endregion

        #region Fields

        /// <summary>
        /// Written under m_lock in DetectAdapters.
        /// </summary>
        private bool m_detectionFinished;

        /// <summary>
        /// Only adapters that WMI flags as physical are considered; configuration rows are queried
        /// without a filter.
        /// </summary>
        private const string AllPhysicalNetworkInterfacesQueryStr = @"SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=""True""";
        private const string ConfigQueryStr = @"SELECT * FROM Win32_NetworkAdapterConfiguration";

        #endregion

    }
}
