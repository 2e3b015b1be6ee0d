using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Finds the adapters of a ComExpress board: each role has a PnP id and a PCI bus number, and
    /// the bus numbers are one higher when a graphics card sits on the first PCIe bus. PnP ids
    /// here have no "PCI\" prefix.
    /// </summary>
    public abstract class BroadcastAdapterDetection : AdapterDetection
    {
        protected const string ComExpressIntelI210PnpId = "VEN_8086&DEV_1533&SUBSYS_00008086";
        protected const string ComExpressIntelI219LmPnpId = "VEN_8086&DEV_15B7&SUBSYS_00008086";

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastAdapterDetection", SourceLevels.Information);
        private static readonly Regex s_pciBusRegex = new Regex(@"PCI bus (\d+)", RegexOptions.IgnoreCase);
        private readonly Lazy<bool> m_hasGpu = new Lazy<bool>(DetectGpu);

        public abstract Dictionary<NetAdapterId, int> ComExpressIdToPciBusNumDictionaryWithGpu { get; }
        public abstract Dictionary<NetAdapterId, int> ComExpressIdToPciBusNumDictionaryNoGpu { get; }
        public abstract Dictionary<NetAdapterId, string> ComExpressIdToPnpDeviceIdDictionary { get; }

        protected Dictionary<NetAdapterId, int> GetComExpressIdToPciBusNumDictionary()
        {
            return m_hasGpu.Value ? ComExpressIdToPciBusNumDictionaryWithGpu : ComExpressIdToPciBusNumDictionaryNoGpu;
        }

        /// <summary>
        /// The adapter whose PnP id and bus number are those of the role; false and empty when none.
        /// </summary>
        protected bool DetectComExpressBoardAdapterWithId(List<string> availableAdaptersId, NetAdapterId id, out string adapter)
        {
            adapter = string.Empty;
            if (!ComExpressIdToPnpDeviceIdDictionary.TryGetValue(id, out var pnpId) ||
                !GetComExpressIdToPciBusNumDictionary().TryGetValue(id, out var busNumber))
            {
                return false;
            }
            foreach (var adapterId in availableAdaptersId)
            {
                var adapterPnpId = GetAdapterPnpId(adapterId);
                if (adapterPnpId.StartsWith(pnpId) && GetPciBusNumberForAdapterMob(adapterPnpId) == busNumber)
                {
                    adapter = adapterId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The adapters whose PnP id starts with pnpId, in PCI bus order.
        /// </summary>
        protected string[] GetIndexedAdaptersWithPnpId(List<string> availableAdaptersId, string pnpId)
        {
            return availableAdaptersId
                .Select(adapterId => new { adapterId, pnp = GetAdapterPnpId(adapterId) })
                .Where(a => a.pnp.StartsWith(pnpId))
                .OrderBy(a => GetPciBusNumberForAdapterMob(a.pnp))
                .Select(a => a.adapterId)
                .ToArray();
        }

        /// <summary>
        /// The PCI bus number from the device's location ("PCI bus 5, device 0, function 0"); -1
        /// when the device or its location is not found.
        /// </summary>
        protected int GetPciBusNumberForAdapterMob(string pnpIdString)
        {
            var deviceId = ("PCI\\" + pnpIdString).Replace("\\", "\\\\").Replace("\"", string.Empty);
            using (var query = new WmiQuery("SELECT * FROM Win32_PnPSignedDriver WHERE DeviceID=\"" + deviceId + "\"", s_trace))
            {
                query.Run();
                var mob = query.NumResults == 0 ? null : query.Objects.Cast<ManagementObject>().FirstOrDefault();
                return ParsePciBusNumber(mob?["Location"] as string);
            }
        }

        public static int ParsePciBusNumber(string location)
        {
            var match = s_pciBusRegex.Match(location ?? string.Empty);
            return match.Success ? int.Parse(match.Groups[1].Value) : -1;
        }

        private static string GetAdapterPnpId(string adapterId)
        {
            var pnpId = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterId)?.PnpDeviceId ?? string.Empty;
            return pnpId.Replace(@"PCI\", string.Empty);
        }

        /// <summary>
        /// A graphics card other than the Intel one built into the processor.
        /// </summary>
        private static bool DetectGpu()
        {
            using (var query = new WmiQuery("SELECT * FROM Win32_VideoController", s_trace))
            {
                query.Run();
                var hasGpu = query.NumResults != 0 && query.Objects.Cast<ManagementObject>()
                    .Select(mob => mob["PNPDeviceID"] as string ?? string.Empty)
                    .Any(pnp => pnp.StartsWith(@"PCI\") && !pnp.StartsWith(@"PCI\VEN_8086"));
                s_trace.TraceEvent(TraceEventType.Information, 0, "DetectGpu: graphics card {0}", hasGpu ? "found" : "not found");
                return hasGpu;
            }
        }
    }
}
