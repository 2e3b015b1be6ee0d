namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Modes of setting snapshot filters to snapshottables
  /// </summary>
  public enum FilterSetMode
  {
    /// <summary>
    ///   Sets the filter for store operation.
    /// </summary>
    Store,

    /// <summary>
    ///   Sets the filter for recall operation.
    /// </summary>
    Recall,

    /// <summary>
    ///   Sets the filter for store and recall operation.
    /// </summary>
    Both
  }
}
