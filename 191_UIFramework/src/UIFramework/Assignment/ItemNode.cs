using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Represents a node of type item in the assign path.
  /// </summary>
  internal class ItemNode : AssignPathNode
  {
    #region fields

    private readonly ControlId controlId;
    private readonly NetworkFunctionId functionId;

    #endregion
    #region constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemNode"/> class.
    /// </summary>
    /// <param name="controlId">The control identifier.</param>
    /// <param name="functionId">The function identifier.</param>
    public ItemNode(ControlId controlId, NetworkFunctionId functionId = null)
    {
      this.controlId = controlId;
      // The function identifier is optional; when it is null, processing falls back to the
      // placeholder function identifier.
      this.functionId = functionId;
    }

    #endregion
    #region properties

    /// <summary>
    /// The control identifier.
    /// </summary>
    public ControlId ControlId { get { return controlId; } }

    /// <summary>
    /// The function identifier.
    /// </summary>
    public NetworkFunctionId FunctionId { get { return functionId; } }

    #endregion
  }
}
