using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// When linked to a master, changes the way that the master asserts its values on the slave function.
    /// Uses relative offset or not when turning on.  Turning off always returns to normal.
    /// </summary>
    public class RealVcaMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
    {
        private readonly MasterLevelGroupLockout masterLevelGroupLockout;
        private bool slaveShowsMasterOffsetMode;
        private bool autoNullMasterAssignments;
        private bool disabledAsVcaMaster;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="realGenericFunction">The <see cref="RealGenericFunction"/> to serve this object as a grouping component.</param>
        /// <param name="slaveShowsMasterOffsetMode">Selects whether the slave shows the master's offset from its own ungrouped value, or whether the slave shows the 
        /// actual master's value.</param>
        /// <param name="masterLevelGroupLockout"></param>
        public RealVcaMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction,
                                                 bool slaveShowsMasterOffsetMode,
                                                 MasterLevelGroupLockout masterLevelGroupLockout = null) 
            : base(realGenericFunction, linkUngroupedToMaster: false)
        {
            disabledAsVcaMaster = false;
            this.masterLevelGroupLockout = masterLevelGroupLockout;
            this.slaveShowsMasterOffsetMode = slaveShowsMasterOffsetMode;
        }

        /// <summary>
        /// When the master is removed, the slave instantly sets its value to match that of the master, 
        /// unless this property is set, in which case it maintains its previous offset.
        /// </summary>
        public bool AutoNullMasterAssignments
        {
            get => autoNullMasterAssignments;
            set => autoNullMasterAssignments = value;
        }

        /// <summary>
        /// Gets the <see cref="GenericFunctionLib.MasterLevelGroupLockout"/> for this function, or null if there are no master-lockouts.
        /// </summary>
        public MasterLevelGroupLockout MasterLevelGroupLockout => masterLevelGroupLockout;

        /// <summary>
        /// Gets a <see cref="bool"/> indicating if this function is disabled as a VCA master.
        /// </summary>
        public bool DisabledAsVcaMaster => disabledAsVcaMaster;

        /// <summary>
        /// When refreshDisplayValue is false, outputs keep their old values until something else
        /// causes a refresh.
        /// </summary>
        public void SetSlaveShowsMasterOffsetMode(bool slaveShowsMasterOffset, bool refreshDisplayValue = true)
        {
            slaveShowsMasterOffsetMode = slaveShowsMasterOffset;
            if (refreshDisplayValue)
            {
                GenericFunction.RefreshOutputs();
            }
        }

        public void SetDisabledAsVcaMaster(bool disabledAsVcaMaster)
        {
            this.disabledAsVcaMaster = disabledAsVcaMaster;
            GenericFunction.RefreshOutputs();
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            // The 'as' casts give null for values that are not real, and that fails later when
            // RealValue is read.
            var massDisplayReal = masterDisplayVal as RealValueEventArgs;
            var desiredReal = desiredDisplayVal as RealValueEventArgs;
            ValueEventArgs groupedVal;
            if (slaveShowsMasterOffsetMode)
            {
                if (respectLockout && masterLevelGroupLockout != null && masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(massDisplayReal.RealValue))
                {
                    // We can't find the ungrouped val, due to the master locking out the slave, 
                    //  so we return null
                    groupedVal = null;
                }
                else
                {
                    // Offset mode: the ungrouped value is the distance from the master, for
                    // example a desired value of -6 with the master at -10 gives 4.
                    groupedVal = new RealValueEventArgs(desiredReal.RealValue - massDisplayReal.RealValue);
                }
            }
            else
            {
                // Outside offset mode the master has no effect on the ungrouped value.
                groupedVal = desiredReal;
            }

            return groupedVal;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            var massDisplayReal = masterDisplayVal as RealValueEventArgs;
            var preGroupingReal = preGroupingVal as RealValueEventArgs;
            ValueEventArgs displayVal;
            // If we're in offset, we just add value of this function onto master's show value.
            if (slaveShowsMasterOffsetMode)
            {
                // The inverse of the subtraction in GetUngroupedValue: 4 added to the master's -10
                // displays -6.
                displayVal = AddValues(massDisplayReal, preGroupingReal);
            }
            else
            {
                // Otherwise, we use this function's own value.
                displayVal = preGroupingVal;
            }

            return displayVal;
        }
        
        private RealValueEventArgs AddValues(RealValueEventArgs offset, RealValueEventArgs value)
        {
            return new RealValueEventArgs(value.RealValue + offset.RealValue);
        }

        /// <summary>
        /// Adds the contribution of a master that is not shown in the display value.  For a master disabled as a VCA master in 'offset' mode,
        /// the master's ungrouped value is subtracted; otherwise, outside 'offset' mode the master's display value is added.
        /// </summary>
        protected override ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, ValueEventArgs displayVal)
        {
            RealValueEventArgs realDisplayValue = displayVal as RealValueEventArgs;
            ValueEventArgs result;
            // A master that is enabled as a VCA adds its display value when it is not already
            // shown; a disabled master in offset mode takes back its ungrouped value.
            if (!(masterGenericFunction.GenericGrouping is RealVcaMasterSlaveGenericGrouping masterGenerator && 
                masterGenerator.DisabledAsVcaMaster))
            {
                // In offset mode, the master's value is already displayed.
                if (slaveShowsMasterOffsetMode)
                {
                    result = displayVal;
                }
                else // Otherwise, add the master's display value.
                {
                    RealValueEventArgs masterGroupedVal = masterGenericFunction.CurrentDisplayValue as RealValueEventArgs;
                    result = AddValues(masterGroupedVal, realDisplayValue);
                }
            }
            else
            {
                // If we're in offset mode, we remove the master's ungrouped value.
                if (slaveShowsMasterOffsetMode)
                {
                    var masterUngroupedVal = masterGenericFunction.CurrentUngroupedValue as RealValueEventArgs;
                    result = AddValues(new RealValueEventArgs(masterUngroupedVal.RealValue * -1), realDisplayValue);
                }
                else // Otherwise, the master's ungrouped val is irrelevant, so we just return this function's val.
                {
                    result = realDisplayValue;
                }
            }
            return result;
        }

        protected override ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, 
            ValueEventArgs slaveUngroupedVal)
        {
            ValueEventArgs splitUngroupedVal;
            if (!AutoNullMasterAssignments)
            {
                splitUngroupedVal = null;
            }
            else
            {
                RealValueEventArgs castVal = masterVal as RealValueEventArgs;
                RealValueEventArgs castUngroupedVal = slaveUngroupedVal as RealValueEventArgs;

                // Adding subtracts the master's value from the slave's ungrouped value and
                // removing adds it back, for example ungrouped 0 with master -10 gives 10 on
                // adding.
                double masterLevelMultiplier = action == GroupingAction.Add ? castVal.RealValue : -castVal.RealValue;
                splitUngroupedVal = new RealValueEventArgs(castUngroupedVal.RealValue - masterLevelMultiplier);
            }
            return splitUngroupedVal;
        }
    }
}
