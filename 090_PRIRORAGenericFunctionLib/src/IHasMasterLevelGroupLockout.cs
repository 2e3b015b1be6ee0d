namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Implemented by items having a MasterLevelGroupLockout property
  /// </summary>
  public interface IHasMasterLevelGroupLockout
  {
    /// <summary>
    ///   Gets the master level group lockout object.
    /// </summary>
    /// <value>The master level group lockout.</value>
    MasterLevelGroupLockout MasterLevelGroupLockout { get; }
  }
}
