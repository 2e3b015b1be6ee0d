using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.GenericFunctionLib
{
  /// <summary>
  /// Grouping that simply uses the master without influence from the slave.
  /// </summary>
  public class NoGroupingMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
  {
    /// <summary>
    /// Structure control function for no-influence grouping.
    /// </summary>
    public NoGroupingMasterSlaveGenericGrouping(GenericFunction genericFunction) : base(genericFunction, true, false)
    {
    }

    // grouping algorithm - trivial
    protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
    {
      // The desired value is returned unchanged. Master values, and the lockout flag, play no
      // part.
      return desiredDisplayVal;
    }

    // grouping algorithm - trivial
    protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
    {
      // The value shown is always the pre-grouping value, so the master never alters the display.
      return preGroupingVal;
    }
  }
}
