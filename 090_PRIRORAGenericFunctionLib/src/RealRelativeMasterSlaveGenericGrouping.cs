using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Child of a <see cref="RealGenericFunction"/> that stores master-slave data.  A master is another <see cref="GenericFunction"/> 
    /// and the slave is this object.
    /// 
    /// Used in conjunction with a <see cref="MasterLevelGroupLockout"/> class (which stores master dependency information), it will detect 
    /// when it, as a slave, cannot be altered because its master prevents it by the rules provided by the <see cref="MasterLevelGroupLockout"/>.
    /// </summary>
    public abstract class RealRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
    {
        private readonly MasterLevelGroupLockout masterLevelGroupLockout;

        /// <summary>
        /// Performs the grouping of the slave value using the provided arguments to get the appropriate grouped value.
        /// </summary>
        protected abstract double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped);

        /// <summary>
        /// Performs the ungrouping of the slave value using the provided arguments to get the original ungrouped value.
        /// </summary>
        protected abstract double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped);

        /// <summary>
        /// Never linked by ungrouped value: the slave keeps its own ungrouped value and only the
        /// display is offset.
        /// </summary>
        protected RealRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, 
                                                         MasterLevelGroupLockout masterLevelGroupLockout) 
            : base(realGenericFunction, linkUngroupedToMaster: false)
        {
            this.masterLevelGroupLockout = masterLevelGroupLockout;
        }

        /// <summary>
        /// Gets the <see cref="GenericFunctionLib.MasterLevelGroupLockout"/> for this function, or null if there are no master-lockouts.
        /// </summary>
        public MasterLevelGroupLockout MasterLevelGroupLockout => masterLevelGroupLockout;

        /// <summary>
        /// Every value passed in is cast to RealValueEventArgs, so any other value type throws
        /// here.
        /// </summary>
        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            ValueEventArgs groupState;
            double currentMaster = ((RealValueEventArgs)masterDisplayVal).RealValue;
            // The lockout is checked against the master's current display level. When
            // respectLockout is false, ProcessGrouping can still solve a value that is held.
            if (respectLockout && masterLevelGroupLockout != null && masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(currentMaster))
            {
                // We can't find the ungrouped val, due to the master locking out the slave, 
                //  so we return null
                groupState = null;
            }
            else
            {
                // Remove the current master-slave offset (inverse of ProcessGrouping)
                var offsetGroupState = ((RealValueEventArgs)desiredDisplayVal).RealValue;
                var realMasterWhenGrouped = ((RealValueEventArgs)masterDisplayValWhenGrouped).RealValue;
                var newUngroupedState = RemoveRelativeGrouping(offsetGroupState, currentMaster, realMasterWhenGrouped);
                groupState = new RealValueEventArgs(newUngroupedState);
            }
            return groupState;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            // Apply the current master-slave offset
            var realSlaveLevel = ((RealValueEventArgs)preGroupingVal).RealValue;
            var realMasterLevel = ((RealValueEventArgs)masterDisplayVal).RealValue;
            var realMasterLevelWhenGrouped = ((RealValueEventArgs)masterDisplayValWhenGrouped).RealValue;
            var offsetGroupState = ApplyRelativeGrouping(realSlaveLevel, realMasterLevel, realMasterLevelWhenGrouped);
            var newDisplayState = new RealValueEventArgs(offsetGroupState);
            return newDisplayState;
        }
    }
}
