using System.Diagnostics;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;
using PRIRORA.SnmpService;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// Serves the front panel's data for the System Health Monitor through the SNMP service of the given component (as
    /// the control surface's health data source does, 023); the front panel registers no data sources of its own.
    /// </summary>
    public class HealthDataSource : SnmpServiceClientManager
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("HealthDataSource");

        public HealthDataSource(NetworkComponentType networkComponentType)
            : base(networkComponentType)
        {
            traceSource.TraceEvent(TraceEventType.Information, "Creating HealthDataSource");
        }
    }
}
