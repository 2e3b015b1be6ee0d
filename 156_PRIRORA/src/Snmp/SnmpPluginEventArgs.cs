using System.Diagnostics;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.Severity;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;


namespace Snmp
{
    /// <summary>
    /// Provides an SNMP scalar object returning a cached system health status.
    /// </summary>
    internal sealed class SnmpSysHealthStatusResponse : ScalarObject
    {
        /// <summary>
        /// The type of health status this is providing to SNMP.
        /// </summary>
        private readonly SysHealthInfoType requestType;

        /// <summary>
        /// Trace source for this object.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SnmpSysHealthStatusResponse", SourceLevels.Information);

        /// <summary>
        /// Used to limit volume of data volume in case of warnings.
        /// </summary>
        private static readonly HotThrottler throttler = new HotThrottler(0.05, 1000u, 0.5);

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpSysHealthStatusResponse"/> class.
        /// </summary>
        /// <param name="objectIdentifier">The OID identifier.</param>
        /// <param name="requestType">The type of health status this is providing to SNMP.</param>
        public SnmpSysHealthStatusResponse(string objectIdentifier, SysHealthInfoType requestType)
            : base(new ObjectIdentifier(objectIdentifier))
        {
            this.requestType = requestType;
        }

        /// <inheritdoc />
        /// <exception cref="AccessFailureException">Set is not supported.</exception>
        /// <remarks>We override this to return <see cref="Integer32"/> since that is not the default return type.</remarks>
        public override ISnmpData Data
        {
            get
            {
                // Reads the cache on every GET, so each SNMP poll reports whatever the data cache
                // last held for this request type.
                SysHealthDataType cachedData = Singleton<DataCache>.Instance.GetCachedData(requestType);

                {
                    // Only status data is reported; the enum is cast to its integer value, so
                    // reordering or renumbering that enum changes what managers see.
                    if (cachedData is SysHealthStatusData statusData)
                    {
                        return new Integer32((int)statusData.Status);
                    }
                }

                {
                    // Error and unexpected-type entries are logged, but both still fall through to
                    // NoSuchObject.
                    if (cachedData is SysHealthErrorData errorData)
                    {
                        // The throttler is static and shared by every instance of this class, so
                        // warnings from all OIDs count against one budget.
                        if (!throttler.ShouldThrottle())
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("Cached data for request '{0}' had error '{1}'", requestType, errorData.ErrorString));
                        }
                    }
                    else if (cachedData != null)//FT data received from SHM may not be available at startup
                    {
                        if (!throttler.ShouldThrottle())
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("Cached data for request '{0}' was unknown type '{1}'", requestType, cachedData.GetType()));
                        }
                    }
                }

                // Returning NoSuchObject instead of throwing lets the agent answer the request
                // with a per-variable exception value.
                return new NoSuchObject();
            }

            set
            {
                // These objects are read-only; any SET is refused with an access failure.
                throw new AccessFailureException();
            }
        }
    }

    /// <summary>
    /// Provides an SNMP scalar object returning a cached integer health value.
    /// </summary>
    internal sealed class SnmpIntResponse : ScalarObject
    {
        /// <summary>
        /// The type of health status this is providing to SNMP.
        /// </summary>
        private readonly SysHealthInfoType requestType;

        /// <summary>
        /// Trace source for this object.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SnmpIntResponse", SourceLevels.Information);

        /// <summary>
        /// Used to limit volume of data volume in case of warnings.
        /// </summary>
        private static readonly HotThrottler throttler = new HotThrottler(0.05, 1000u, 0.5);

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpIntResponse"/> class.
        /// </summary>
        /// <param name="objectIdentifier">The OID identifier.</param>
        /// <param name="requestType">The type of health status this is providing to SNMP.</param>
        public SnmpIntResponse(string objectIdentifier, SysHealthInfoType requestType)
            : base(new ObjectIdentifier(objectIdentifier))
        {
            this.requestType = requestType;
        }

        /// <inheritdoc />
        /// <exception cref="AccessFailureException">Set is not supported.</exception>
        /// <remarks>We override this to return <see cref="Integer32"/> since that is not the default return type.</remarks>
        public override ISnmpData Data
        {
            get
            {
                // Same read-on-every-GET pattern as the status object; only integer data is
                // returned.
                SysHealthDataType cachedData = Singleton<DataCache>.Instance.GetCachedData(requestType);

                {
                    // The integer is passed through unchanged, with no scaling or range check.
                    if (cachedData is SysHealthIntData intData)
                    {
                        return new Integer32(intData.IntValue);
                    }
                }

                {
                    if (cachedData is SysHealthErrorData errorData)
                    {
                        // Shares one static throttler across all integer OIDs, separate from the
                        // status object's throttler.
                        if (!throttler.ShouldThrottle())
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("Cached data for request '{0}' had error '{1}'", requestType, errorData.ErrorString));
                        }
                    }
                    else if (cachedData != null)//FT data received from SHM may not be available at startup
                    {
                        if (!throttler.ShouldThrottle())
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("Cached data for request '{0}' was unknown type '{1}'", requestType, cachedData.GetType()));
                        }
                    }
                }

                // Any non-integer entry, including errors, is reported as NoSuchObject.
                return new NoSuchObject();
            }

            set
            {
                throw new AccessFailureException();
            }
        }
    }
}
