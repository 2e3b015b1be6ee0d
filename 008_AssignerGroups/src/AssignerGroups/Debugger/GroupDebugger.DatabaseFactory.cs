using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace AssignerGroups.Debugger
{
    #region QueueGetDetailedDataWork class

    /// <summary>
    /// Encapsulation of work for Queue through worker thread
    /// to send the detailed node data
    /// </summary>
    internal class QueueGetDetailedDataWork : XmlFileInfo
    {
        #region Private Data
        private PRIRORA.AssignerGroups.RootNodeType rootNodeType;
        private int nodeGuid;
        #endregion

        #region Constructor
        public QueueGetDetailedDataWork
        (
            PRIRORA.AssignerGroups.RootNodeType rootNodeType,
            int nodeGuid
        )
        {
            // Set RootNodeType and NodeGuid using property
            RootNodeType = rootNodeType;
            // Captured the same way as the child request; it is resolved only when the work runs.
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
            PRIRORA.UtilsLib.Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.SendDetailedData( RootNodeType, NodeGuid );
        }

        #endregion
    }

    #endregion
}
