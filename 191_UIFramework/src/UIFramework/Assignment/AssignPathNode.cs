using System.Collections.Generic;

namespace UIFramework.Assignment
{
  /// <summary>
  /// The base class for group (<see cref="GroupNode"/>) and item (<see cref="ItemNode"/>) nodes.
  /// </summary>
  internal abstract class AssignPathNode
  {
    /// <summary>
    /// Represents the connected child nodes.
    /// </summary>
    public virtual IEnumerable<AssignPathNode> Children
    {
      get
      {
        // Item nodes have no children, so the base class yields an empty sequence that group nodes
        // override.
        yield break;
      }
    }
  }
}
