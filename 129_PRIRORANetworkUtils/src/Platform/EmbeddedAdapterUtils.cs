/*
 * Ties the base class's assignment flags and saved mementos to the per-adapter detection actions.
 * FindAdapters visits each adapter not yet marked assigned. It tries the saved memento first, then
 * falls back to the adapter's detection action. Detection actions get the unique identifiers
 * collected through StoreAvailableAdapter, so those must be stored before FindAdapters or
 * FindLicenceAdapter runs. A successful detection goes through AssignCurrentAdapter, which sets
 * the assigned flag and may save a memento.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Options;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.NetworkUtils.Platform
{
    public class EmbeddedAdapterUtils : AdapterUtils
    {
        /// <summary>
        /// Static because it is passed to the base constructor call, where instance fields cannot
        /// yet be used; the OCP helper shares the same trace.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EmbeddedAdapterUtils", SourceLevels.Information);
        private readonly AdapterDetection m_detectionInfo;
        private readonly OcpAdapterUtils m_ocpUtils = new OcpAdapterUtils(s_trace);

        /// <summary>
        /// Initialisation method for the EmbeddedAdapterUtils class.
        /// This will kickstart the process
        /// </summary>
        /// <param name="detectionInfo">Dictionary containing all info about the detection for each individual adapter</param>
        /// <param name="saveAdaptersOnDisk">Whether the saved adapter mementos are also stored on disk.</param>
        public EmbeddedAdapterUtils(AdapterDetection detectionInfo, DetectionScope detectionScope, bool saveAdaptersOnDisk) 
            : base("Embedded", detectionInfo, detectionScope, s_trace, saveAdaptersOnDisk)
        {
            m_detectionInfo = detectionInfo;
        }

        public Dictionary<NetAdapterId, bool> FindAdapters(bool finalCall = false)
        {
            // Copied into a separate list first because FindLatestSavedAdapter and
            // AssignCurrentAdapter write to AdaptersAssigned, and changing a dictionary while
            // enumerating it throws.
            var notAssignedAdapters = new List<NetAdapterId>();
            AdaptersAssigned.ForEach(x => 
            {
                if (!x.Value) notAssignedAdapters.Add(x.Key);
            });

            foreach (var ac in notAssignedAdapters)
            {
                // IdentifyLanAdapter reports no result, so the LAN adapter always reaches
                // GetPostDetectAction; other adapters skip it when both the saved lookup and
                // detection fail.
                if (ac == NetAdapterId.Lan)
                    IdentifyLanAdapter(finalCall);
                else if (FindLatestSavedAdapter(ac) == null && !FindBestAdapter(ac))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "FindAdapters: saved adapter or a best available not found for {0}.", ac.ToString());
                    continue;
                }
                else s_trace.TraceEvent(TraceEventType.Information, 0, "FindAdapters: saved adapter or a best available found for {0}.", ac.ToString());

                GetPostDetectAction(ac);
            }
            // This is the base class's own dictionary, not a copy, so callers see later assignment
            // changes.
            return AdaptersAssigned;
        }

        public string FindLicenceAdapter()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "EmbeddedAdapterUtils.FindLicenceAdapter has been invoked.");

            // Unlike FindBestAdapter, the identifier chosen by the LAN action is only returned:
            // nothing is marked assigned, saved or initialised.
            var adapterDetectionInfo = m_detectionInfo.DetectionActions[NetAdapterId.Lan];
            if (adapterDetectionInfo == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "EmbeddedAdapterUtils.FindLicenceAdapter. No detection action provided for the adapter identification.");
                return null;
            }

            // passing the available adapters identifiers
            string newLicenceAdapter = adapterDetectionInfo?.Invoke(AvailableAdaptersUniqueIdentifiers);
            if (string.IsNullOrWhiteSpace(newLicenceAdapter))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "EmbeddedAdapterUtils.FindLicenceAdapter: unable to identify a valid licence adapter");
                return null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "EmbeddedAdapterUtils.FindLicenceAdapter: a valid licence adapter has been identified");
            return newLicenceAdapter;
        }

        private void IdentifyLanAdapter(bool finalCall = false)
        {
            // A saved LAN adapter counts only if it is among the available identifiers and the
            // host info initialises from the stored LAN config. FindLatestSavedAdapter sets the
            // assigned flag even when that initialisation then fails.
            if (FindLatestSavedAdapter(NetAdapterId.Lan) != null && InitialiseFromHostProvider())
            {
                return;
            }

            // no saved adapter found, so we call the specific detection
            if (FindBestAdapter(NetAdapterId.Lan, finalCall)) return;

            s_trace.TraceEvent(TraceEventType.Warning, 0, "IdentifyLanAdapter: No configurable LAN adapter was found!");
        }

        private bool FindBestAdapter(NetAdapterId adapterToAssign, bool finalCall = false)
        {
            var adapterDetectionInfo = m_detectionInfo.DetectionActions[adapterToAssign];

            if (adapterDetectionInfo == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "EmbeddedAdapterUtils.FindBestAdapter: no saved adapter for {0}. No detection action provided. User should manually select", adapterToAssign);
                return false;
            }

            // using the available adapters identifiers for comparison, return the best available one
            string bestAdapter = adapterDetectionInfo?.Invoke(AvailableAdaptersUniqueIdentifiers);
            if (string.IsNullOrWhiteSpace(bestAdapter))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "EmbeddedAdapterUtils.FindBestAdapter: unable to identify a valid adapter for {0}.", adapterToAssign);
                return false;
            }
            // The LAN config is looked up by the chosen identifier, and an invalid IPv4 address is
            // replaced by loopback. On a non-final call, failed initialisation returns false
            // without assigning, so a later FindAdapters retries it. On the final call the adapter
            // is assigned anyway.
            if (adapterToAssign == NetAdapterId.Lan)
            {
                var adapterCfg = SetLanAdapterIpAddressToLoopbackIfInvalid(
                    Singleton<NetworkAdapters>.Instance.GetAdapterConfig(bestAdapter));
                if(!InitialiseFromHostProvider(adapterCfg, finalCall) && !finalCall)
                    return false;
            }
            AssignCurrentAdapter(adapterToAssign, bestAdapter);
            return true;
        }

        private void GetPostDetectAction(NetAdapterId ac)
        {
            // OCP checks apply only to the LAN adapter of a live-family build on Linux, and only
            // when its config exists and is available for use.
            if (TalbeVik.ProcessUtil.HardwarePlatform == TalbeVik.HardwarePlatform.Linux && Options.Options.IsLiveFamily && ac == NetAdapterId.Lan)
            {
                var cfg = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(ac);
                if (cfg == null || !cfg.AvailableForUse) return;

                m_ocpUtils.CheckOcpPrimaryFixedMode(cfg);
                m_ocpUtils.CheckPrimaryOcpAdapterBindingOrder(cfg);
            }
        }
    }
}
