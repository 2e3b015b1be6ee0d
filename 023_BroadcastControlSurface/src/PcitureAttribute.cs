/*
 * Publishes the power status of the main control surface's two PSUs to the System Health Monitor.
 * The constructor builds two PsuDataSource objects for "PsuPowerStatus" and registers one callback
 * per health info type. Each callback returns its source's current SysHealthStatusData. The
 * constructor also stores itself in a static field that UpdateReference hands out.
 */
#region Using Directives

using System.Diagnostics;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SnmpService;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.SystemHealthMonitor.DataCache;
using PRIRORA.UtilsLib;

#endregion

namespace BroadcastControlSurface
{
    /// <summary>
    /// Serves data for the System Health Monitor.
    /// </summary>
    public class PcitureAttribute : SnmpServiceClientManager
    {
        #region Private Fields

        private static PcitureAttribute instance;
        private PsuDataSource firstPsuDataSource;
        private PsuDataSource secondPsuDataSource;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PcitureAttribute(NetworkComponentType networkComponentType)
            : base(networkComponentType)
        {
            traceSource.TraceEvent(TraceEventType.Information, "Creating HealthDataSource");
            // Each construction overwrites this field, so UpdateReference returns the most
            // recently constructed object.
            instance = this;

            firstPsuDataSource
                = new PsuDataSource("PsuPowerStatus",
                    AssignerRegularity.SurfaceEndpoint, 0, 0, AssignerFunctionLocation.HealthMonitorControlSurfaceApp);

            // Differs from firstPsuDataSource only in the fourth argument, 1 instead of 0.
            secondPsuDataSource
                = new PsuDataSource("PsuPowerStatus",
                    AssignerRegularity.SurfaceEndpoint, 0, 1,
                    AssignerFunctionLocation.HealthMonitorControlSurfaceApp);

            // PSU A's status comes from the first source and PSU B's from the second.
            RegisterRemoteDataSource(SysHealthInfoType.MainFppPsuAStatus, GetFirstPsuData);
            RegisterRemoteDataSource(SysHealthInfoType.MainFppPsuBStatus, GetSecondPsuData);
        }

        #endregion

        /// <summary>
        /// Being a static initializer, it runs before any constructor, so the trace call in the
        /// constructor can use it even though it is declared later.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("HealthDataSource");

        /// <summary>
        /// The health data source.
        /// </summary>
        public static PcitureAttribute UpdateReference
        {
            get
            {
                // Callers must construct this class before reading UpdateReference.
                PriroraAssert.Assert(instance != null, "Trying to access HealthDataSource before it has been constructed");
                return instance;
            }
        }

        /// <summary>
        /// Reads the status on every call, so the monitor gets the value current at that call, not
        /// at registration.
        /// </summary>
        private SysHealthDataType GetFirstPsuData()
        {
            return firstPsuDataSource.SysHealthStatusData;
        }

        private SysHealthDataType GetSecondPsuData()
        {
            return secondPsuDataSource.SysHealthStatusData;
        }
    }
}
