using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using Snmp;

namespace PRIRORA.Snmp
{
    /// <summary>
    /// The SNMP agent: while the "Snmp.Enabled" function is on, it answers for the objects of its store on the
    /// endpoint of the settings "Snmp.Address" and "Snmp.Port" (every address, port 161, when not set). Its v3 user
    /// follows the credential functions, and it offers the MIB file for export.
    /// </summary>
    public class SnmpManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnmpManager", SourceLevels.Information);

        private readonly SnmpEngine m_engine;
        private readonly SnmpUser m_user;
        private readonly object m_lock = new object();

        public SnmpManager(ObjectStore objectStore = null)
        {
            string address = ConfigurationManager.AppSettings["Snmp.Address"];
            Endpoint = new IPEndPoint(string.IsNullOrWhiteSpace(address) ? IPAddress.Any : IPAddress.Parse(address),
                int.TryParse(ConfigurationManager.AppSettings["Snmp.Port"], out int port) ? port : 161);
            m_engine = new SnmpEngine(objectStore ?? BuildObjectStore.GetDefaultObjectStore(), new SnmpRequestLogger(s_trace));
            m_user = new SnmpUser(state => UpdateUser());
            new ExportMibFileFunction();

            var enabled = new EventAssignerControl("SnmpManager.Enabled");
            enabled.DisplayChanged += EnabledChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(enabled, "Snmp.Enabled");
        }

        /// <summary>Where the agent listens once enabled; from the settings unless set before.</summary>
        public IPEndPoint Endpoint { get; set; }

        /// <summary>Where the agent listens now, or null while it is off.</summary>
        public IPEndPoint ListeningEndpoint
        {
            get
            {
                lock (m_lock)
                    return m_engine.Active ? m_engine.Endpoint : null;
            }
        }

        private void EnabledChanged(object sender, ValueEventArgs e)
        {
            bool on;
            if (e is BoolValueEventArgs boolValue)
                on = boolValue.BoolValue;
            else if (e is LedValueEventArgs led)
                on = led.LedStatus == LedStatus.On;
            else
                return;

            lock (m_lock)
            {
                if (on && !m_engine.Active)
                {
                    try
                    {
                        m_engine.Start(Endpoint);
                        s_trace.TraceEvent(TraceEventType.Information, 0, "SNMP agent listening on {0}", m_engine.Endpoint);
                    }
                    catch (SocketException ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "SNMP agent cannot listen on {0}: {1}", Endpoint, ex.Message);
                    }
                }
                else if (!on && m_engine.Active)
                {
                    m_engine.Stop();
                    s_trace.TraceEvent(TraceEventType.Information, 0, "SNMP agent stopped");
                }
            }
        }

        private void UpdateUser()
        {
            try
            {
                m_engine.User = m_user.GetSnmpUserFromConfiguration();
            }
            catch (ArgumentOutOfRangeException)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SNMP user not updated: its authentication or privacy protocol is not set");
            }
        }
    }
}
