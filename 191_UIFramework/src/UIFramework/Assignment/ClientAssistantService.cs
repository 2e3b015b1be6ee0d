using System.Collections.Generic;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Base of the tree nodes; a plain node has no children.
  /// </summary>
  internal abstract class ClientAssistantService
  {
    protected ClientAssistantService()
    {}

    public virtual IEnumerable<ClientAssistantService> CopyActivity
    {
      get
      {
        yield break;
      }
    }
  }
}
