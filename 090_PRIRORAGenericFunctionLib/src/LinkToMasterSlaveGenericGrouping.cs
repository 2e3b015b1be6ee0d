/*
 * Slave grouping that mirrors its master. While not suspended, the slave displays the master's
 * display value, and a user move is sent to the master instead of to this function. While
 * suspended, it shows its own pre-grouping value and is set directly. The ungrouped value it
 * derives is the desired display value unchanged. The code expects at most one master.
 */
namespace PRIRORA.GenericFunctionLib {
    using System.Linq;
    using NetworkTypes;


    public class LinkToMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public LinkToMasterSlaveGenericGrouping( GenericFunction genericFunction )
            : base( genericFunction, false, true )
        {
        }

        protected override ValueEventArgs GetUngroupedValue( ValueEventArgs  masterDisplayVal, ValueEventArgs  masterDisplayValWhenGrouped, ValueEventArgs  desiredDisplayVal, bool respectLockout )
        {
            // Leave unchanged.
            return desiredDisplayVal;
        }

        protected override ValueEventArgs GetDisplayValue( ValueEventArgs  masterDisplayVal, ValueEventArgs  masterDisplayValWhenGrouped, ValueEventArgs  preGroupingVal )
        {
            return SuspendAsSlave ? preGroupingVal : masterDisplayVal;
        }

        //This GenericGrouping sets the master instead of itself if we aren't suspended...
        public override GenericFunction[] AdditionalFunctionsForSetValue( out bool setSelf )
        {
            GenericFunction[] additionalGenericFunctions;

            var  masterGenericFunctions = this.GetMasterFunctions();

            UtilsLib.PriroraAssert.Assert( masterGenericFunctions.Count <= 1, "LinkToMasterSlaveGenericGrouping.AdditionalFunctionsForSetValue: Link to groups don't support multiple masters..." );

            // Example: with one master and not suspended, this returns that master with setSelf
            // false. With no master, or while suspended, it returns null with setSelf true, and
            // SetValue sets this function itself.
            if ( masterGenericFunctions.Count > 0  &&  !SuspendAsSlave )
            {
                additionalGenericFunctions = masterGenericFunctions.ToArray();
                setSelf = false; // Don't explicitly set self as we've set everything necessary via the master.
            }
            else
            {
                additionalGenericFunctions = null;
                setSelf = true;
            }

            return additionalGenericFunctions;
        }
   }
}
