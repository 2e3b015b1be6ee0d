using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Represents a group node in the assign path.
  /// </summary>
  internal class GroupNode : AssignPathNode
  {
    #region fields

    /// <summary>
    /// Left null until the first Connect call, so a group with no children holds no list.
    /// </summary>
    private List<AssignPathNode> children;
    private readonly ControlGroupId controlGroupId;
    private readonly FunctionGroupId functionGroupId;

    #endregion
    #region constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="GroupNode"/> class.
    /// </summary>
    /// <param name="controlGroupId">The control group identifier.</param>
    /// <param name="functionGroupId">The function group identifier.</param>
    public GroupNode(ControlGroupId controlGroupId, FunctionGroupId functionGroupId = null)
    {
      this.controlGroupId = controlGroupId;
      // May be null, as the constructor defaults it; the group node is still built with this value
      // when the tree is processed.
      this.functionGroupId = functionGroupId;
    }

    #endregion
    #region properties

    /// <summary>
    /// The control group identifier.
    /// </summary>
    public ControlGroupId ControlGroupId { get { return controlGroupId; } }

    /// <summary>
    /// The function group identifier.
    /// </summary>
    public FunctionGroupId FunctionGroupId { get { return functionGroupId; } }

    #endregion
    #region Public methods.

    /// <summary>
    /// Connects a <see cref="AssignPathNode" /> with this <see cref="GroupNode" />.
    /// </summary>
    /// <param name="node">The <see cref="AssignPathNode">node</see> to connect.</param>
    public void Connect(AssignPathNode node)
    {
      // Creates the list lazily on the first child; children keep the order they were connected
      // in, and the same node may be added more than once.
      if (children == null)
      {
        children = new List<AssignPathNode>();
      }

      children.Add(node);
    }

    #endregion
    #region inherited.

    /// <summary>
    /// The connected child nodes.
    /// </summary>
    public override IEnumerable<AssignPathNode> Children => children ?? System.Linq.Enumerable.Empty<AssignPathNode>();
    #endregion
  }
}
