/*
 * Grouping for boolean slaves whose display value is the logical OR of the slave's own
 * pre-grouping value and the master's display value. The ungrouped value is the desired display
 * value unchanged, so user moves reach the slave as they are.
 */
namespace PRIRORA.GenericFunctionLib {
    using NetworkTypes;


    public class BoolRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public BoolRelativeMasterSlaveGenericGrouping( BoolGenericFunction boolGenericFunction )
            : base( boolGenericFunction, true, false )
        {
        }

        protected override ValueEventArgs GetUngroupedValue( ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout )
        {
            return desiredDisplayVal; // Leave unchanged
        }

        protected override ValueEventArgs GetDisplayValue( ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal )
        {
            bool masterBoolValue = (masterDisplayVal as BoolValueEventArgs).BoolValue;

            // Example: a slave that was false shows true while its master is true and shows false
            // again once the master is false. Both values must be BoolValueEventArgs, or the cast
            // gives null and the property read throws.
            return BoolValueEventArgs.GetBoolValueEventArgs( (preGroupingVal as BoolValueEventArgs).BoolValue | masterBoolValue );
        }
   }
}
