using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Hands each registered adapter its current hardware and IP settings, whenever the operating
    /// system reports an address change and whenever a check is forced.
    /// </summary>
    public class SettingsChangeWatcher : Singleton<SettingsChangeWatcher>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SettingsChangeWatcher", SourceLevels.Information);
        private readonly object m_lock = new object();
        private readonly Dictionary<IAdapterChangeReceiver, Tuple<string, AdapterWmiConfig>> m_receivers =
            new Dictionary<IAdapterChangeReceiver, Tuple<string, AdapterWmiConfig>>();
        private readonly NetworkInterfaceUtils m_interfaceUtils = new NetworkInterfaceUtils();
        private bool m_watchingNetworkChanges;

        /// <summary>
        /// A receiver added twice is kept once.
        /// </summary>
        public void AddChangeReceiver(AdapterConfig config)
        {
            lock (m_lock)
            {
                if (m_receivers.ContainsKey(config))
                {
                    return;
                }
                m_receivers.Add(config, Tuple.Create(config.GuidStr, new AdapterWmiConfig(config.UniqueIdentifier, config.GuidStr, s_trace)));
                if (!m_watchingNetworkChanges)
                {
                    NetworkChange.NetworkAddressChanged += (sender, args) => ForceCheckForSettingsChanges();
                    m_watchingNetworkChanges = true;
                }
            }
        }

        public void ForceCheckForSettingsChanges()
        {
            List<KeyValuePair<IAdapterChangeReceiver, Tuple<string, AdapterWmiConfig>>> receivers;
            lock (m_lock)
            {
                receivers = m_receivers.ToList();
            }
            foreach (var receiver in receivers)
            {
                try
                {
                    receiver.Key.HardwareSettingsChanged(receiver.Value.Item2.GetHwSettings());
                    receiver.Key.IpSettingsChanged(m_interfaceUtils.GetIpSettings(receiver.Value.Item1));
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ForceCheckForSettingsChanges for adapter {0} threw {1}", receiver.Value.Item1, e);
                }
            }
        }
    }
}
