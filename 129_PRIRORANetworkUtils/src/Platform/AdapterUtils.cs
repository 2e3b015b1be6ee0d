using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using Options;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using IPAddress = System.Net.IPAddress;

namespace PRIRORA.NetworkUtils.Platform
{
    using LocalHost = UtilsLib.LocalHost;

    /// <summary>
    /// Tracks which adapter ids are assigned and, when adapters are saved to file, keeps one
    /// SavedAdapter per tracked id. Both dictionaries are filled once in the constructor, so ids
    /// added later are never tracked for saving.
    /// </summary>
    public abstract class AdapterUtils
    {
        private readonly SeverityTraceSource m_trace;
        private readonly string m_prefix;
        private readonly bool m_saveAdaptersOnDisk;

        // key: the network adapter identifier
        // value: the memento representing saved data and methods to store and restore the adapter config
        private readonly Dictionary<NetAdapterId, SavedAdapter> m_currentSavedAdapters;
        // key: the network adapter identifier
        // value: TRUE if the corresponding adapter is currently assigned/saved
        private readonly Dictionary<NetAdapterId, bool> m_adaptersAssigned;
        // contains the unique identifiers and the connection names of the available adapters
        private readonly List<string> m_availableAdaptersUniqueIdentifier;
        private readonly List<string> m_availableAdaptersConnectionName;

        protected AdapterUtils(string prefix, AdapterDetection detectionInfo, DetectionScope detectionScope, SeverityTraceSource trace = null, bool saveAdaptersOnDisk = false)
        {
            m_prefix = prefix;
            m_trace = trace ?? new SeverityTraceSource("AdapterUtils", SourceLevels.Information);

            m_availableAdaptersUniqueIdentifier = new List<string>();
            m_availableAdaptersConnectionName = new List<string>();

            m_currentSavedAdapters = new Dictionary<NetAdapterId, SavedAdapter>();
            m_adaptersAssigned = new Dictionary<NetAdapterId, bool>();
            m_saveAdaptersOnDisk = saveAdaptersOnDisk;
            // Saving to file depends only on the product family and not on saveAdaptersOnDisk.
            // That flag is only forwarded to SaveAdapterMemento.
            AdaptersSavedToFile = Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily;
            AdapterDetectionInfo = detectionInfo;
            // This must run last because it reads AdaptersSavedToFile and m_prefix, which are set
            // above.
            CreateAdapterAssignmentAndSaveStructure(detectionInfo, detectionScope);
        }

        public Dictionary<NetAdapterId, bool> AdaptersAssigned => m_adaptersAssigned;
        // verifies if we should save the model
        protected bool AdaptersSavedToFile { get; }
        public AdapterDetection AdapterDetectionInfo { get; }
        public List<string> AvailableAdaptersUniqueIdentifiers => m_availableAdaptersUniqueIdentifier;
        public List<string> AvailableAdaptersConnectionName => m_availableAdaptersConnectionName;

        /// <summary>
        /// Marks the given adapter id as assigned and calls the save if required
        /// </summary>
        /// <param name="netAdapterId">network adapter id the specified adapter is mapped onto</param>
        /// <param name="adapterUniqueIdentifier">the unique OS identifier of the adapter used to set the new memento</param>
        public void AssignCurrentAdapter(NetAdapterId netAdapterId, string adapterUniqueIdentifier)
        {
            // A blank identifier leaves the assignment state unchanged, so the adapter stays
            // unassigned and FindAdapters retries it on its next call.
            if (string.IsNullOrWhiteSpace(adapterUniqueIdentifier))
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "SaveCurrentAdapter: provided adapter identifier {0} is not valid.", adapterUniqueIdentifier);
                return;
            }
            // The id is marked assigned before saving. A save that is rejected for an untracked id
            // still leaves it marked assigned.
            m_adaptersAssigned[netAdapterId] = true;
            if (AdaptersSavedToFile) SaveCurrentAdapter(netAdapterId, adapterUniqueIdentifier);
        }

        private void SaveCurrentAdapter(NetAdapterId netAdapterId, string adapterUniqueIdentifier)
        {
            // Ids get a SavedAdapter only in the constructor, and only when saving to file. Any
            // other id is logged and skipped here.
            if (!m_currentSavedAdapters.ContainsKey(netAdapterId))
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "SaveCurrentAdapter: adapter {0} is not in the list of tracked adapters.", netAdapterId);
                return;
            }

            var memento = new ConnectionInfoMemento { UniqueIdentifier = adapterUniqueIdentifier };
            m_currentSavedAdapters[netAdapterId].SaveAdapterMemento(memento, m_saveAdaptersOnDisk);
            m_trace.TraceEvent(TraceEventType.Information, 0, "SaveCurrentAdapter: new adapter {0} saved.", adapterUniqueIdentifier);
        }

        /// <summary>
        /// Based on the provided data, it updates the structure containing the available adapters
        /// </summary>
        /// <param name="uniqueId">the MAC address on Windows or the service UUID on Mac OS</param>
        /// <param name="connectionName">the key on Windows and the interface name on the Mac OS</param>
        public void StoreAvailableAdapter(string uniqueId, string connectionName)
        {
            m_trace.TraceEvent(TraceEventType.Information, 0, "StoreAvailableAdapters: adding adapter {0} (Id: {1}).", connectionName, uniqueId);
            // The two lists are appended together, so index i in each refers to the same adapter.
            // Duplicate ids are not filtered out.
            m_availableAdaptersUniqueIdentifier.Add(uniqueId);
            m_availableAdaptersConnectionName.Add(connectionName);
        }

        /// <summary>
        /// Retrieves the memento for the corresponding adapter id
        /// </summary>
        /// <param name="adapterId">The name of network adapter that is going to be search for in the list of available adapters.
        /// Note: Use the following to convert strings to adapter identifiers:
        /// <code>NetAdapterId.FromString(string)</code></param>
        /// <returns>The memento for the corrsponding network adapter id</returns>
        public SavedAdapter GetCurrentSavedAdapter(NetAdapterId adapterId)
        {
            // Returns null for untracked ids, including every id when saving to file is off.
            return m_currentSavedAdapters.ContainsKey(adapterId) != false
                ? m_currentSavedAdapters[adapterId]
                : null;
        }

        /// <summary>
        /// Searches for the 'active' adapter in the list of available adapters
        /// </summary>
        /// <param name="netAdapterId">The name of network adapter that is going to be search for in the list of available adapters.
        /// Note: Use the following to convert strings to adapter identifiers:
        /// <code>NetAdapterId.FromString(string)</code></param>
        public string FindLatestSavedAdapter(NetAdapterId netAdapterId)
        {
            try
            {
                if (!AdaptersSavedToFile) return null;

                // The indexer throws for an untracked id. The catch below turns that into a null
                // result.
                if (!m_currentSavedAdapters[netAdapterId].IsSavedMementoValid())
                {
                    m_trace.TraceEvent(TraceEventType.Information, 0, "FindLatestSavedAdapter: no configuration found on disk for {0}.", netAdapterId.ToString());
                    return null;
                }

                string latestSavedAdapter = m_currentSavedAdapters[netAdapterId].GetAdapterUniqueIdentifier();
                m_trace.TraceEvent(TraceEventType.Information, 0, "FindLatestSavedAdapter: current saved adapter {0} id is {1}.", netAdapterId.ToString(), latestSavedAdapter);
                foreach (String uniqueId in m_availableAdaptersUniqueIdentifier)
                {
                    // Uses an ordinal, case-sensitive comparison, so a saved id only matches when
                    // its case is identical.
                    if (!string.Equals(uniqueId, latestSavedAdapter)) continue;

                    m_trace.TraceEvent(TraceEventType.Information, 0, "FindLatestSavedAdapter: found correct adapter between available ones");
                    //we track that the saved adapter corresponding to the id is present
                    m_adaptersAssigned[netAdapterId] = true;
                    return latestSavedAdapter;
                }
                m_trace.TraceEvent(TraceEventType.Warning, 0, "FindLatestSavedAdapter: unable to find valid between available ones");
                return null;
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "Problems retrieving latest saved adapter for {0}: {1}", netAdapterId, e);
                return null;
            }
        }

        /// <summary>
        /// Initialises the host network information using a lan adapter configuration.
        /// It first tries to initialise it with the supplied config. If none is provided it attempts obtaining it
        /// from the saved memento.
        /// </summary>
        /// <param name="lanAdapterConfig"> Adapter configuration for the Lan interface
        /// If none is provided, it will attempt to retrieve the saved memento</param>
        /// <param name="finalCall">Whether this is the final attempt to detect the adapter, so default to Loopback if not available</param>
        public bool InitialiseFromHostProvider(AdapterConfig lanAdapterConfig = null, bool finalCall = false)
        {
            AdapterConfig cfg;
            if (lanAdapterConfig != null)
            {
                cfg = lanAdapterConfig;
            }
            else
            {
                // With no supplied config and no saved mementos there is nothing to fall back on,
                // so the call fails.
                if (!AdaptersSavedToFile)
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapters.InitialiseFromHostProvider impossible to initialise. Adapter configuration not provided");
                    return false;
                }
                cfg = UtilsLib.Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Lan);
            }
            if (cfg == null)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapters.InitialiseFromHostProvider LAN adapter configuration is null!");
                return false;
            }
            // On the final call an unavailable adapter is still used, because the loopback default
            // below keeps host init possible.
            if (!finalCall && !cfg.AvailableForUse)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapters.InitialiseFromHostProvider LAN adapter not available!");
                return false;
            }

            // This has to run before host init so that HostNetworkInfo never receives a missing
            // address.
            cfg.DefaultToIpLoopbackAddress();
            // IpAddress is using the Loopback address by default
            UtilsLib.Singleton<HostNetworkInfo>.Instance.InitialiseFromHostProvider(cfg);

            m_trace.TraceEvent(TraceEventType.Information, 0, "DetectAdapters.InitialiseFromHostProvider invoked with valid adapter");
            return true;
        }

        /// <summary>
        /// Parses all the list of valid adapters looking for the adapter with the lowest 'routing metric'
        /// (used to set the network priority) that is not the faulty one.
        /// </summary>
        /// <param name="configObs">list of adapters</param>
        /// <returns> mac address of the adapter with the lowest metric, or NULL if none are found</returns>
        protected string GetLowestRoutingMetricAdapterMac(List<ManagementObject> configObs)
        {
            string lowestMetricMac = null;
            // Starting at uint.MaxValue means any real metric wins. Because the comparison is >=,
            // ties keep the first adapter seen. For example, metrics 20, 10, 10 select the first
            // adapter with 10.
            uint lowestMetricValue = uint.MaxValue;

            foreach (var mobConfig in configObs)
            {
                if (!AdapterWmiUtils.GetIPEnabled(mobConfig)) continue;
                uint currentIpMetric = AdapterWmiUtils.GetIPConnectionMetric(mobConfig);
                string currentMacAddress = AdapterWmiUtils.GetMacAddress(mobConfig);

                if (currentIpMetric >= lowestMetricValue || string.IsNullOrWhiteSpace(currentMacAddress)) continue;
                m_trace.TraceEvent(TraceEventType.Information, 0, "GetLowestRoutingMetricAdapterMac found metric {0} for {1}", currentIpMetric, currentMacAddress);

                lowestMetricValue = currentIpMetric;
                lowestMetricMac = currentMacAddress;
            }
            return lowestMetricMac;
        }

        protected void GetNonEmbeddedLanAddresses(out string macAddr, out string ipAddr)
        {
            // These defaults stay in place if anything below throws.
            ipAddr = IPAddress.Loopback.ToString();
            macAddr = "00bad0add000";

            try
            {
                // If DNS gives no IPv4 address, loopback is looked up. Loopback interfaces are
                // excluded from that lookup, so no MAC is found and the hardware-MAC fallback is
                // used.
                var ipAddress = GetIpV4AddressesForHost().FirstOrDefault() ?? IPAddress.Loopback;
                var physicalAddress = GetPhysicalAddressForIpV4Address(ipAddress);
                if (physicalAddress == null)
                {
                    m_trace.TraceEvent(TraceEventType.Information, 0, "GetNonEmbeddedLanAddresses did not find a MAC for IP address {0}", ipAddress);
                    // ipAddr stays loopback here, so the MAC and IP may describe different
                    // interfaces.
                    macAddr = LocalHost.GetFirstHardwareMacAddress();
                }
                else
                {
                    ipAddr = ipAddress.ToString();
                    macAddr = physicalAddress.ToString();
                }
            }
            catch (Exception ex)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "GetNonEmbeddedLanAddresses exception {0}",ex);
            }
        }

        protected ManagementObject GetAdapterObjectWithMacAddress(string macAddress, IEnumerable<ManagementObject> mobs)
        {
            ManagementObject adapterConfigMob = null;
            foreach (var mobConfig in mobs)
            {
                string currentMacAddress = AdapterWmiUtils.GetMacAddress(mobConfig);
                // Compares as plain strings, so the MAC format must match the one the management
                // objects return.
                if (string.IsNullOrWhiteSpace(currentMacAddress) || !Equals(currentMacAddress, macAddress)) continue;

                adapterConfigMob = mobConfig;
                break;
            }
            return adapterConfigMob;
        }

        protected IEnumerable<IPAddress> GetIpV4AddressesForHost()
        {
            // Materialised with ToList, so the DNS result is a snapshot taken at the time of the
            // call.
            return Dns.GetHostEntry(UtilsLib.ProcessUtil.MachineName).AddressList.Where(
                addr => addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                .ToList();
        }

        protected PhysicalAddress GetPhysicalAddressForIpV4Address(IPAddress ipAddress)
        {
            foreach (var netInterface in LocalHost.GetAllNonLoopbackInterfaces().ToList())
            {
                // The first non-loopback interface that owns the address wins.
                if (netInterface.GetIPProperties().UnicastAddresses.Any(
                    a => a.Address.Equals(ipAddress)))
                {
                    return netInterface.GetPhysicalAddress();
                }
            }
            return null;
        }

        internal AdapterConfig SetLanAdapterIpAddressToLoopbackIfInvalid(AdapterConfig adapterCfg)
        {
            if (adapterCfg == null)
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "SetLanAdapterIpAddressToLoopbackIfInvalid: Adapter configuration is null for Lan adapter");
                return null;
            }
            // A config with a legal IPv4 address is returned unchanged, as the same object.
            if (IpAddressUtils.IsLegalAdapterIpv4Address(adapterCfg.IpAddress)) return adapterCfg;

            m_trace.TraceEvent(
                TraceEventType.Warning, 0,
                "Lan adapter {0} has invalid IPv4 {1}: updating the current address to {2}. No WMI call has been invoked.",
                adapterCfg.ConnectionName, adapterCfg.IpAddress,IPAddress.Loopback);
            // This edits the passed config in place, which the caller shares.
            adapterCfg.SetIpAddressToLoopback();

            return adapterCfg;
        }

        private void CreateAdapterAssignmentAndSaveStructure(AdapterDetection detectionInfo, DetectionScope detectionScope)
        {
            // Without detection info only LAN is tracked. Its memento name has no underscore,
            // unlike the names used below.
            if (detectionInfo == null)
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "AdaptersUtils.CreateSaveAdapterStructure: No AdapterDetection info provided.");
                m_adaptersAssigned.Add(NetAdapterId.Lan, false);
                if (AdaptersSavedToFile)
                {
                    var adapterMemento = new SavedAdapter(m_trace, m_prefix + "Adapter");
                    adapterMemento.LoadConnectionMemento();
                    m_currentSavedAdapters.Add(NetAdapterId.Lan, adapterMemento);
                }
                return;
            }
            // Any scope other than All restricts tracking to the LAN entry.
            var adapterDetectionInfosToAssign = detectionScope == DetectionScope.All
                ? detectionInfo.DetectionActions
                : detectionInfo.DetectionActions.Where(x => x.Key == NetAdapterId.Lan);

            adapterDetectionInfosToAssign.ForEach(action =>
            {
                // For example, prefix "Embedded" and key Lan give "Embedded_LanAdapter". Duplicate
                // keys would throw on Add.
                string adapterName = m_prefix + '_' + action.Key + "Adapter";
                m_trace.TraceEvent(TraceEventType.Verbose, 0, "AdaptersUtils.CreateAdapterAssignmentAndSaveStructure: new adapter to assign {0}", adapterName);
                m_adaptersAssigned.Add(action.Key, false);
                if (AdaptersSavedToFile)
                {
                    m_trace.TraceEvent(TraceEventType.Information, 0, "AdaptersUtils.CreateAdapterAssignmentAndSaveStructure: adapter {0} saved to file", adapterName);
                    var adapterMemento = new SavedAdapter(m_trace, adapterName);
                    adapterMemento.LoadConnectionMemento();
                    m_currentSavedAdapters.Add(action.Key, adapterMemento);
                }
            });
        }
    }
}
