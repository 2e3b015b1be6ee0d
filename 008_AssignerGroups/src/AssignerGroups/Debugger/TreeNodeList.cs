using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Data for an item representing a network control.
    /// </summary>
    internal class TreeNodeList : FileStream
    {
        #region Public Properties
        /// <summary>
        /// Gets the control id.
        /// </summary>
        public NetworkControlId NetworkControlId { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the data.
        /// </summary>
        public TreeNodeList(int guid, NetworkControlId controlId) : base(guid)
        {
            // Set once here and only readable after construction, so the node keeps pointing at
            // the same control for its whole life.
            NetworkControlId = controlId;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the simple node data.
        /// </summary>
        public override GroupTreeNodeData InsertPage()
        {
            // Builds new node data on each call from the guid and control id alone; a control has
            // no children, so nothing is parsed.
            return new GtContSimpleNodeData(Guid, NetworkControlId);
        }
        #endregion
    }

    /// <summary>
    /// Data for an item representing a network control group.
    /// </summary>
    internal class NetworkQueue : FileStream
    {
        #region Public Properties
        /// <summary>
        /// Gets the control group id.
        /// </summary>
        public ControlGroupId ControlGroupId { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the data.
        /// </summary>
        public NetworkQueue(int guid, ControlGroupId controlGroupId) : base(guid)
        {
            ControlGroupId = controlGroupId;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parses the children and returns the child data.
        /// </summary>
        public override GtNodeChildData OpenAction()
        {
            // Children must be parsed before the base builds the child data, or the first open
            // would return an empty list.
            ParseChildren();
            return base.OpenAction();
        }

        /// <summary>
        /// Creates the simple node data.
        /// </summary>
        public override GroupTreeNodeData InsertPage()
        {
            return new GtContGroupSimpleNodeData(Guid, ControlGroupId);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Parses the children.
        /// </summary>
        private void ParseChildren()
        {
            // Children are built at most once; later opens reuse the list parsed the first time.
            if (HaveParsedChildren) return;

            // parse the children 
            Children.Clear();

            // if we can't look up the group, we're done 
            ControlGroup group = Singleton<GroupManager>.Instance.FindControlGroup(ControlGroupId);
            // HaveParsedChildren stays false here, so a group that is not found yet is looked up
            // again on the next open.
            if (group == null) return;

            // list child queues
            foreach (ControlGroupId childControlGroupId in group.GetContainedControlGroupIds())
                Children.Add(new NetworkQueue(Singleton<GroupDebugger>.Instance.ProcessTemplate(), childControlGroupId));
            // list nodes
            foreach (NetworkControlId controlId in group.GetControlIds())
                Children.Add(new TreeNodeList(Singleton<GroupDebugger>.Instance.ProcessTemplate(), controlId));
            // Set only after both loops finish, so any throw while listing leaves the node to be
            // parsed again.
            HaveParsedChildren = true;
        }
        #endregion
    }
}
