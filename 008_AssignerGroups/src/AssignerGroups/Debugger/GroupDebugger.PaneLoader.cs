using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace AssignerGroups.Debugger
{
    #region QueueGetRootNodeDataWork class

    /// <summary>
    /// Encapsulation of work for Queue through worker thread
    /// to send the root node data
    /// </summary>
    internal class QueueGetRootNodeDataWork : XmlFileInfo
    {
        #region Private Data
        private PRIRORA.AssignerGroups.RootNodeType rootNodeType;
        #endregion

        #region Constructor
        /// <summary>
        /// Captures the request so it can run later on the worker thread.
        /// </summary>
        public QueueGetRootNodeDataWork( PRIRORA.AssignerGroups.RootNodeType rootNodeType )
        {
            // Set RootNodeType using property
            RootNodeType = rootNodeType;
        }
        #endregion

        #region Properties
        private PRIRORA.AssignerGroups.RootNodeType RootNodeType
        {
            get { return rootNodeType; }
            set { rootNodeType = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Processes the work on the worker thread.
        /// </summary>
        public void ResolveTreeNode( )
        {
            // Return the results
            PRIRORA.UtilsLib.Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.SendRootNode( RootNodeType );
        }

        #endregion
    }

    #endregion
}
