namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Items that can have their grouping replaced (when loading...)
  /// </summary>
  public interface IHasReplaceableGenericGrouping
  {
    /// <summary>
    ///   builds the generic grouping.
    /// </summary>
    /// <param name="groupingPurpose">The grouping purpose.</param>
    /// <returns></returns>
    GenericGrouping BuildGenericGrouping(GenericGroupingPurpose groupingPurpose);
  }
}
