/*
 * Builds SNMP tables of per-device network I/O health and per-entry storage percentages from the
 * shared system health DataCache each time a table's Objects property is read, and also provides
 * the system uptime scalar. Both tables are filled column by column: every row of column 1 comes
 * first, then every row of column 2, and so on. Each cell gets the OID
 * "{tableOid}.{column}.{row}", where rows start at 1. If the cache holds no entry of the expected
 * data type, the table comes back empty. Uptime is read-only and reports time since the machine
 * started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;


namespace PRIRORA.Snmp
{
   /// <summary>
   /// Provides the NetworkIO SNMP table object.
   /// </summary>
    public sealed class NetworkIOTable : TableObject
    {
        /// <summary>
        /// The OID of the table
        /// </summary>
        private readonly string tableOid;

        /// <summary>
        /// The type of health status this is providing to SNMP.
        /// </summary>
        private readonly SysHealthInfoType requestType;

        /// <summary>
        /// This list is reused across reads, so every read of Objects returns the same list
        /// instance, refilled.
        /// </summary>
        private readonly IList<ScalarObject> objects = new List<ScalarObject>();

        public NetworkIOTable(string objectIdentifier, SysHealthInfoType requestType)
        {
            this.tableOid = objectIdentifier;
            this.requestType = requestType;
        }

        protected override IEnumerable<ScalarObject> Objects
        {
            get
            {
                // Cleared first so that rows from an earlier read, or from a larger device list,
                // do not pile up.
                this.objects.Clear();
                // The "as" cast yields null both when nothing is cached and when the entry is of
                // another type, and either case gives an empty table.
                SysHealthNetworkIoDevicesData devicesData = Singleton<DataCache>.Instance.GetCachedData(this.requestType) as SysHealthNetworkIoDevicesData;

                if (devicesData != null)
                {
                    var devices = devicesData.ReadonlyNetworkIoDevicesArray;
                    var deviceCount = devices.Count;

                    //index
                    for (int i = 0; i < deviceCount; i++)
                    {
                        var rowIndex = i + 1;
                        // The row OID is one-based, but the stored index value is zero-based. For
                        // tableOid "1.2.3" and the third device (i = 2), the OID is "1.2.3.1.3"
                        // and the value is 2.
                        this.objects.Add(new TableIntegerValue(string.Format("{0}.1.{1}", this.tableOid, rowIndex), i));
                    }

                    //Device name
                    for (int j = 0; j < deviceCount; j++)
                    {
                        var rowIndex = j + 1;
                        // Column 2 is the device name, and it uses the same row numbering as the
                        // index column so that the cells line up per device.
                        this.objects.Add(new TableStringValue(string.Format("{0}.2.{1}", this.tableOid, rowIndex), devices[j].DeviceName));
                    }

                    //PSU A Data
                    for (int j = 0; j < deviceCount; j++)
                    {
                        var rowIndex = j + 1;
                        // Columns 3 to 6 carry the status of PSU A, PSU B, network connection A
                        // and network connection B for each device.
                        this.objects.Add(new TableSysHealthStatusValue(string.Format("{0}.3.{1}", this.tableOid, rowIndex), devices[j].PsuStatusA));
                    }

                    //PSU B Data
                    for (int j = 0; j < deviceCount; j++)
                    {
                        var rowIndex = j + 1;
                        this.objects.Add(new TableSysHealthStatusValue(string.Format("{0}.4.{1}", this.tableOid, rowIndex), devices[j].PsuStatusB));
                    }

                    //Network Connection A Data
                    for (int j = 0; j < deviceCount; j++)
                    {
                        var rowIndex = j + 1;
                        this.objects.Add(new TableSysHealthStatusValue(string.Format("{0}.5.{1}", this.tableOid, rowIndex), devices[j].NetworkStatusA));
                    }

                    //Network Connection B Data
                    for (int j = 0; j < deviceCount; j++)
                    {
                        var rowIndex = j + 1;
                        this.objects.Add(new TableSysHealthStatusValue(string.Format("{0}.6.{1}", this.tableOid, rowIndex), devices[j].NetworkStatusB));
                    }
                }

                return this.objects;
            }
        }
    }

    /// <summary>
    /// Provides the StoragePercentage SNMP table object.
    /// </summary>
    public class StoragePercentageTable : TableObject
    {
        /// <summary>
        /// The OID of the table
        /// </summary>
        private readonly string tableOid;

        /// <summary>
        /// The type of health status this is providing to SNMP.
        /// </summary>
        private readonly SysHealthInfoType requestType;

        public StoragePercentageTable(string objectIdentifier, SysHealthInfoType requestType)
        {
            this.tableOid = objectIdentifier;
            this.requestType = requestType;
        }

        protected override IEnumerable<ScalarObject> Objects
        {
            get
            {
                // Unlike NetworkIOTable, this table builds a new list on every read.
                List<ScalarObject> objects = new List<ScalarObject>();	
                SysHealthFloatArrayData floatArrayData = Singleton<DataCache>.Instance.GetCachedData(this.requestType) as SysHealthFloatArrayData;

                if (floatArrayData != null)
                {
                    // The row count comes from the cached float array. The same array supplies the
                    // values in the second loop.
                    int valueCount = floatArrayData.ReadonlyFloatArray.Count();

                    //index
                    for (int i = 0; i < valueCount; i++)
                    {
                        var rowIndex = i + 1;
                        objects.Add(new TableIntegerValue(string.Format("{0}.1.{1}", this.tableOid, rowIndex), i));
                    }

                    //Percentage value
                    for (int i = 0; i < valueCount; i++)
                    {
                        var rowIndex = i + 1;
                        // Each float is scaled by 100, and the int cast cuts off the fraction, so
                        // 0.457 becomes 45.
                        objects.Add(new TableIntegerValue(string.Format("{0}.2.{1}", this.tableOid, rowIndex), (int)(floatArrayData.ReadonlyFloatArray[i] * 100)));
                    }
                }

                return objects;
            }
        }
    }

    /// <summary>
    /// Provides the uptime SNMP scalar object.
    /// </summary>
    /// <remarks>Counts from device start instead of service start.</remarks>
    public sealed class Uptime : ScalarObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Uptime"/> class.
        /// </summary>
        public Uptime()
             : base(new ObjectIdentifier("1.3.6.1.2.1.1.3.0"))
        { }

        /// <inheritdoc />
        /// <exception cref="AccessFailureException">Set is not supported.</exception>
        public override ISnmpData Data
        {
            get
            {
                // Environment.TickCount is in milliseconds, while TimeTicks counts hundredths of a
                // second, hence the division by 10. The uint cast keeps the value rising after
                // TickCount turns negative at about 24.9 days, up to the wrap at about 49.7 days.
                return new TimeTicks((uint)Environment.TickCount / 10);
            }

            set
            {
                // Uptime cannot be written over SNMP, so any set request fails.
                throw new AccessFailureException();
            }
        }
    }
}
