using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Keeps the last good IP settings of one adapter in an XML file in the config directory,
    /// named after the adapter's unique identifier.
    /// </summary>
    public class SettingsRestoreUtils
    {
        public class Memento : FileSerializableObject<Memento>
        {
            public Memento() { }

            public string ConnectionName { get; set; }
            public bool DhcpMode { get; set; }
            public string IpAddress { get; set; }
            public string NetMask { get; set; }
            public string GatewayAddress { get; set; }
            /// <summary>Space separated, as IpSettings.DnsAddrs.</summary>
            public string DnsAddresses { get; set; }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SettingsRestoreUtils", SourceLevels.Information);
        private readonly string m_connectionName;
        private readonly string m_filePath;

        public SettingsRestoreUtils(string uniqueIdentifier, string connectionName)
        {
            m_connectionName = connectionName;
            m_filePath = Path.Combine(SystemFilePaths.ConfigFileDir, "AdapterSettings_" + uniqueIdentifier + ".xml");
        }

        /// <summary>
        /// Null when nothing was saved or the file cannot be read.
        /// </summary>
        public Memento LoadIpSettings()
        {
            try
            {
                return File.Exists(m_filePath) ? Memento.DeserializeViaXmlSerializer(m_filePath) : null;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "LoadIpSettings: failed to load {0}: {1}", m_filePath, e);
                return null;
            }
        }

        /// <summary>
        /// Returns what was saved; a failed write is only traced.
        /// </summary>
        public Memento SaveIpSettings(IpSettings settings)
        {
            var memento = new Memento
            {
                ConnectionName = m_connectionName,
                DhcpMode = settings.DhcpMode,
                IpAddress = settings.IpAddr,
                NetMask = settings.NetMask,
                GatewayAddress = settings.Gateway,
                DnsAddresses = settings.DnsAddrs
            };
            try
            {
                Memento.SerializeViaXmlSerializer(memento, m_filePath);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SaveIpSettings: failed to save {0}: {1}", m_filePath, e);
            }
            return memento;
        }
    }
}
