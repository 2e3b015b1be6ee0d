namespace PRIRORA.MeterSlotsLib
{
  using System;

  /// <summary>
  /// specifies which fields was updated
  /// </summary>
  [Flags]
  public enum ManuallyUpdatedFields
  {
    /// <summary>
    /// none has been updated
    /// </summary>
    None = 0,

    /// <summary>
    /// the slotVal field has been updated the report() method
    /// </summary>
    SlotVal = 1,

    /// <summary>
    /// the peakHoldVal field has been updated by the report() method
    /// </summary>
    PeakHoldVal = 1 << 1,

    /// <summary>
    /// the overload field has been updated by the report() method
    /// </summary>
    Overload = 1 << 2
  }
}
