namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Interface representing functions whose actions can be linked to other functions
  /// </summary>
  public interface IActionLinkable
  {
    /// <summary>
    ///   The function whose actions are connected to this one - set to null to disconnect.
    /// </summary>
    GenericAssignerFunction LinkedPartner { get; set; }
  }
}
