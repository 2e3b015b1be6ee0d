using PRIRORA.NetworkTypes;

namespace  UIFramework.Assignment
{
    /// <summary>
    /// Identifies a terminal node in the form tree that has an assigner.
    /// </summary>
    internal class FormTerminalNode : FormTreeNode
    {
        /// <summary>
        /// The control id associated with this node.
        /// </summary>
        private readonly ControlId controlId;

        /// <summary>
        /// The hosted function id associated with this node. Can be null.
        /// </summary>
        private readonly NetworkFunctionId functionId;

        /// <summary>
        /// Constructor
        /// </summary>
        public FormTerminalNode(ControlId controlId, NetworkFunctionId functionId = null)
        {
            // The control id is stored as given; only the function id is documented as optional.
            this.controlId = controlId;
            // A null function id is kept as null here; the assignment step substitutes the
            // no-function marker.
            this.functionId = functionId;
        }

        /// <summary>
        /// The <see cref="ControlId"/> for this node.
        /// </summary>
        public ControlId ControlId
        {
            get { return controlId; }
        }

        /// <summary>
        /// The <see cref="NetworkFunctionId"/> for this node. Can be null.
        /// </summary>
        public NetworkFunctionId FunctionId
        {
            get { return functionId; }
        }
    }
}
