using System;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.SystemHealthMonitor;
using Snmp;

namespace PRIRORA.Snmp
{
    /// <summary>
    /// The objects an agent answers for.
    /// </summary>
    public static class BuildObjectStore
    {
        /// <summary>
        /// The MIB file that numbers the health objects is not in the tree: they are numbered here under the reserved
        /// enterprise number 0, one branch per <see cref="SysHealthInfoType"/> in its order, starting at 1.
        /// </summary>
        public const string HealthObjectsOid = "1.3.6.1.4.1.0.1";

        /// <summary>The system's up time alone.</summary>
        public static ObjectStore GetDefaultObjectStore()
        {
            var store = new ObjectStore();
            store.Add(new Uptime());
            return store;
        }

        /// <summary>
        /// The up time and the system health the SNMP service caches: the network IO devices and the storage
        /// percentages as tables, temperatures as integers, and every other type as a health status.
        /// </summary>
        public static ObjectStore GetBroadcastObjectStore()
        {
            ObjectStore store = GetDefaultObjectStore();
            foreach (SysHealthInfoType type in Enum.GetValues(typeof(SysHealthInfoType)))
            {
                string oid = HealthObjectsOid + "." + ((int)type + 1);
                string name = type.ToString();
                if (type == SysHealthInfoType.NetworkIOStatus)
                    store.Add(new NetworkIOTable(oid, type));
                else if (name.EndsWith("StorageUsage"))
                    store.Add(new StoragePercentageTable(oid, type));
                else if (name.EndsWith("CpuTemperature"))
                    store.Add(new SnmpIntResponse(oid + ".0", type));
                else
                    store.Add(new SnmpSysHealthStatusResponse(oid + ".0", type));
            }
            return store;
        }
    }
}
