/*
 * Master grouping in which setting this function first sets each slave through the slave's own
 * SetValue, and then sets the function itself. Values pass through unchanged in both directions,
 * so each slave receives the same desired display value as the master.
 */
namespace PRIRORA.GenericFunctionLib {
    using NetworkTypes;
    using System.Linq;


    // Grouping where setting this function also sets its slave functions.
    public class MasterSetsSlavesMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public MasterSetsSlavesMasterSlaveGenericGrouping( GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false )
            : base( genericFunction, allowMultipleMasters, linkUngroupedToMaster )
        {
        }

        protected override ValueEventArgs GetUngroupedValue( ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout )
        {
            // Leave unchanged
            return desiredDisplayVal;
        }

        // Leave unchanged
        protected override ValueEventArgs GetDisplayValue( ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal )
        {
            return preGroupingVal;
        }

        public override GenericFunction[] AdditionalFunctionsForSetValue( out bool setSelf )
        {
            setSelf = true;
            var  slaveFunctions = this.GetSlaveFunctions();
            // With no slaves this returns null, which SetValue treats as nothing extra to set.
            // setSelf stays true in both cases.
            return slaveFunctions.Count <= 0 ? null : slaveFunctions.ToArray();
        }
    }
}
