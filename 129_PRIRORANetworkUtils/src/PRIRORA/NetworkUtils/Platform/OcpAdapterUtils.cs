using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Keeps the primary OCP adapter, the console's link to its engine, on a fixed address and
    /// behind the LAN adapter in the binding order, so general traffic leaves through the LAN.
    /// </summary>
    public class OcpAdapterUtils
    {
        private readonly SeverityTraceSource m_trace;

        public OcpAdapterUtils(SeverityTraceSource trace)
        {
            m_trace = trace;
        }

        /// <summary>
        /// An OCP primary adapter in DHCP mode is given the console's own fixed address.
        /// </summary>
        public void CheckOcpPrimaryFixedMode(AdapterConfig lanConfig)
        {
            var ocpConfig = GetOcpPrimaryConfig(lanConfig);
            if (ocpConfig == null || !ocpConfig.DhcpMode)
            {
                return;
            }
            m_trace.TraceEvent(TraceEventType.Warning, 0, "CheckOcpPrimaryFixedMode: OCP primary adapter {0} is in DHCP mode, setting {1}/{2}",
                ocpConfig.ConnectionName, ConfigDspAdapter.OWN_IP_ADDR, ConfigDspAdapter.OWN_SUB_NET_MASK);
            ocpConfig.SetFixedMode(ConfigDspAdapter.OWN_IP_ADDR, ConfigDspAdapter.OWN_SUB_NET_MASK);
        }

        /// <summary>
        /// An OCP primary adapter whose interface metric is not above the LAN's gets the LAN's plus one.
        /// </summary>
        public void CheckPrimaryOcpAdapterBindingOrder(AdapterConfig lanConfig)
        {
            var ocpConfig = GetOcpPrimaryConfig(lanConfig);
            if (ocpConfig == null)
            {
                return;
            }
            var lanMetric = new AdapterWmiConfig(lanConfig.UniqueIdentifier, lanConfig.GuidStr, m_trace).GetIpConnectionMetric();
            var ocpWmiConfig = new AdapterWmiConfig(ocpConfig.UniqueIdentifier, ocpConfig.GuidStr, m_trace);
            var ocpMetric = ocpWmiConfig.GetIpConnectionMetric();
            if (lanMetric == uint.MaxValue || ocpMetric > lanMetric)
            {
                return;
            }
            m_trace.TraceEvent(TraceEventType.Warning, 0, "CheckPrimaryOcpAdapterBindingOrder: OCP primary metric {0} not above LAN metric {1}, setting {2}",
                ocpMetric, lanMetric, lanMetric + 1);
            ocpWmiConfig.SetIpConnectionMetric(lanMetric + 1);
        }

        private AdapterConfig GetOcpPrimaryConfig(AdapterConfig lanConfig)
        {
            var ocpConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.OcpPrimary);
            if (ocpConfig == null || !ocpConfig.AvailableForUse || ocpConfig == lanConfig)
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "OcpAdapterUtils: no usable OCP primary adapter apart from the LAN one");
                return null;
            }
            return ocpConfig;
        }
    }
}
