using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.SystemHealthMonitor;

namespace PRIRORA.Snmp
{
    /// <summary>
    /// A read-only table cell holding the value it was made with; tables make their cells afresh on each read.
    /// </summary>
    public abstract class TableValue : ScalarObject
    {
        private readonly ISnmpData value;

        protected TableValue(string objectIdentifier, ISnmpData value)
            : base(new ObjectIdentifier(objectIdentifier))
        {
            this.value = value;
        }

        /// <exception cref="AccessFailureException">Set is not supported.</exception>
        public override ISnmpData Data
        {
            get { return this.value; }
            set { throw new AccessFailureException(); }
        }
    }

    public sealed class TableIntegerValue : TableValue
    {
        public TableIntegerValue(string objectIdentifier, int value)
            : base(objectIdentifier, new Integer32(value))
        { }
    }

    public sealed class TableStringValue : TableValue
    {
        public TableStringValue(string objectIdentifier, string value)
            : base(objectIdentifier, new OctetString(value))
        { }
    }

    /// <summary>A health status as its integer value, as <see cref="SnmpResponse"/> numbers them.</summary>
    public sealed class TableSysHealthStatusValue : TableValue
    {
        public TableSysHealthStatusValue(string objectIdentifier, SysHealthStatus status)
            : base(objectIdentifier, new Integer32((int)status))
        { }
    }
}
