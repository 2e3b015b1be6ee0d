namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Snapshot transition method
  /// </summary>
  public enum TransitionStyle
  {
    /// <summary>
    /// Snap change from one state to another
    /// </summary>
    SwitchAt,
    /// <summary>
    /// Changes to states firded into for a percentage
    /// </summary>
    PercentageFade
  }
}
