using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Interface representing mixer strips containing linkable functions
  /// </summary>
  public interface IHasActionLinkableFunctions
  {
    /// <summary>
    /// The linkable functions themselves for direct inspection/configuration
    /// </summary>
    IEnumerable<GenericAssignerFunction> ActionLinkableFunctions { get; }
  }
}
