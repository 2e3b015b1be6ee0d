using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Adapter utilities of a computer that is not a console: only the LAN adapter is tracked,
    /// chosen among the machine's own physical adapters.
    /// </summary>
    public class SolsaAdapterUtils : AdapterUtils
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SolsaAdapterUtils", SourceLevels.Information);

        public SolsaAdapterUtils(DetectionScope detectionScope, bool saveAdaptersOnDisk)
            : base("Solsa", null, detectionScope, s_trace, saveAdaptersOnDisk)
        {
        }

        /// <summary>
        /// The enabled adapters that have a GUID and a MAC address.
        /// </summary>
        public List<ManagementObject> GetValidEnabledAdapters(List<ManagementObject> adapters)
        {
            return adapters.Where(mob => mob != null &&
                    mob["NetEnabled"] is bool enabled && enabled &&
                    !string.IsNullOrWhiteSpace(AdapterWmiUtils.GetGuidStr(mob)) &&
                    !string.IsNullOrWhiteSpace(AdapterWmiUtils.GetMacAddress(mob)))
                .ToList();
        }

        /// <summary>
        /// The physical adapter with the lowest routing metric, saved as the LAN adapter; null when none.
        /// </summary>
        public string FindAndSaveBestNonEmbeddedAdapterInfo(List<ManagementObject> detectQueryResult, List<ManagementObject> configQueryResult)
        {
            var mac = GetLowestRoutingMetricAdapterMac(configQueryResult);
            var adapter = mac == null ? null : GetAdapterObjectWithMacAddress(mac, detectQueryResult);
            if (adapter == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "FindAndSaveBestNonEmbeddedAdapterInfo: no physical adapter with a routing metric");
                return null;
            }
            var uniqueIdentifier = AdapterWmiUtils.GetAdapterUniqueIdentifier(adapter);
            AssignCurrentAdapter(NetAdapterId.Lan, uniqueIdentifier);
            return uniqueIdentifier;
        }

        /// <summary>
        /// The physical adapter that owns the host name's address, whatever the metrics; null when none.
        /// </summary>
        public string FindBestNonEmbeddedAdapterInfo(List<ManagementObject> detectQueryResult, List<ManagementObject> configQueryResult)
        {
            GetNonEmbeddedLanAddresses(out var mac, out var ip);
            var adapter = GetAdapterObjectWithMacAddress(mac, detectQueryResult);
            s_trace.TraceEvent(TraceEventType.Information, 0, "FindBestNonEmbeddedAdapterInfo: host address {0} MAC {1} {2}", ip, mac, adapter == null ? "not found" : "found");
            return adapter == null ? null : AdapterWmiUtils.GetAdapterUniqueIdentifier(adapter);
        }
    }
}
