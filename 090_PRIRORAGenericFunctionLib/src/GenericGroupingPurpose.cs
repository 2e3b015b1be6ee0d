namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Enumeration of reasons for creating a generic grouping (Normal or FormatLocked)
  /// </summary>
  public enum GenericGroupingPurpose
  {
    /// <summary>
    /// None of the more specialised purposes, continue as much as possible
    /// </summary>
    Normal,

    /// <summary>
    /// Format of the project must be ignored whilst loading the project, keep what currently exists
    /// </summary>
    FormatLocked
  }
}
