using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Data for an item representing a network function.
    /// </summary>
    internal class MethodOptions : FileStream
    {
        #region Public Properties
        /// <summary>
        /// Gets the function id.
        /// </summary>
        public NetworkFunctionId NetworkFunctionId { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the data.
        /// </summary>
        public MethodOptions(int guid, NetworkFunctionId functionId) : base(guid)
        {
            // The function id is set once here and only read by the node data factories below.
            NetworkFunctionId = functionId;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the simple node data.
        /// </summary>
        public override PRIRORA.AssignerGroups.GroupTreeNodeData InsertPage()
        {
            // A function is a leaf, so only simple and detailed data are built and no children are
            // ever parsed.
            return new GtFuncSimpleNodeData(Guid, NetworkFunctionId);
        }

        /// <summary>
        /// Creates the detailed node data.
        /// </summary>
        public override GroupTreeNodeData CopyEditor()
        {
            // Detailed data is built on each call; nothing is cached here.
            return new GtFuncDetailedNodeData(Guid, NetworkFunctionId);
        }
        #endregion
    }
}
