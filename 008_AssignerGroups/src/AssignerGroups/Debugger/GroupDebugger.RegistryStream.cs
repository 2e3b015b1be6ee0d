using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace AssignerGroups.Debugger
{
    #region QueueGetChildNodeDataWork class

    /// <summary>
    /// Encapsulation of work for Queue through worker thread
    /// to send the child node data
    /// </summary>
    internal class QueueGetChildNodeDataWork : XmlFileInfo
    {
        #region Private Data
        private PRIRORA.AssignerGroups.RootNodeType rootNodeType;
        private int nodeGuid;
        #endregion

        #region Constructor
        public QueueGetChildNodeDataWork
        (
            PRIRORA.AssignerGroups.RootNodeType rootNodeType,
            int nodeGuid
        )
        {
            // Set RootNodeType and NodeGuid using property
            RootNodeType = rootNodeType;
            // The guid is used only when the work runs, by which time that node may not be found.
            NodeGuid = nodeGuid;
        }
        #endregion

        #region Properties
        private PRIRORA.AssignerGroups.RootNodeType RootNodeType
        {
            get { return rootNodeType; }
            set { rootNodeType = value; }
        }

        private int NodeGuid
        {
            get { return nodeGuid; }
            set { nodeGuid = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Processes the work on the worker thread.
        /// </summary>
        public void ResolveTreeNode( )
        {
            // Return the results
            PRIRORA.UtilsLib.Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.SendChildrenData( RootNodeType, NodeGuid );
        }

        #endregion
    }

    #endregion
}
