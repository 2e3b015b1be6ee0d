namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Parameter to UpgradeDowngrade to express if the direction will be up or down ;)
  /// </summary>
  public enum UpgradeDowngrade
  {
    /// <summary>
    ///   Method is called to Upgrade Things
    /// </summary>
    Upgrade,

    /// <summary>
    ///   Method is called to Downgrade Things
    /// </summary>
    Downgrade
  }
}
