namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// This selects the baseline that PendingChanges compares the desired values against. FromDefault
  /// compares with the local default values; FromCurrentSnapshot compares with the loaded snapshot,
  /// so a control left at its default can still count as a change.
  /// </summary>
  public enum PendingChangesMode
  {
    /// <summary>
    ///   When determining if any changes exist, look between the local 'default' values and the desired values
    /// </summary>
    FromDefault,

    /// <summary>
    ///   When determining if any changes exist, look between the CURRENT snapshot and the the desired values .
    /// </summary>
    FromCurrentSnapshot
  }
}
