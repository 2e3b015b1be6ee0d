using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// When linked to a master, changes the way that the master asserts its values on the slave function.
    /// Uses relative offset when turning on.
    /// 
    /// For example, if the slave is an absolute, then the master's offset from its own ungrouped value sets the slave's offset from its own ungrouped value 
    /// (but the ungrouped values can be on opposite sides of 0 dB).
    /// </summary>
    public class OffsetRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public OffsetRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, 
                                                        MasterLevelGroupLockout masterLevelGroupLockout = null) 
            : base(realGenericFunction, masterLevelGroupLockout) { }

        /// <summary>
        /// Applies the <paramref name="currentMaster"/>-<paramref name="masterWhenGrouped"/> offset to the <paramref name="ungroupedSlave"/> val.
        /// </summary>
        protected override double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped)
        {
            // Example: grouped when the master was at -10 and the master is now at -4, so a slave
            // whose ungrouped value is -20 shows -14.
            var masterDelta = currentMaster - masterWhenGrouped;
            return ungroupedSlave + masterDelta;
        }

        /// <summary>
        /// Removes the <paramref name="currentMaster"/>-<paramref name="masterWhenGrouped"/> offset from the <paramref name="groupedSlave"/> val.
        /// </summary>
        protected override double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped)
        {
            var offsetMasterShift = currentMaster - masterWhenGrouped;
            // A master value of infinity would give an infinite shift and a result that is not a
            // number, so the slave value is returned without the shift instead.
            if (double.IsInfinity(offsetMasterShift))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, 
                    "OffsetRelativeMasterSlaveGenericGrouping.RemoveRelativeGrouping trapped infinity value for {0}.", GenericFunction.GenericAssignerFunction.Id);
                return groupedSlave;
            }
            
            // The exact inverse of ApplyRelativeGrouping when the master value is finite: -14
            // minus a shift of 6 gives back -20.
            return groupedSlave - offsetMasterShift;
        }
    }
}
