using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerGroups;
using PRIRORA.Severity;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Base tree node. Its guid comes from the debugger's counter, and its children are only ever
    /// added, never removed.
    /// </summary>
    internal class Node
    {
        #region Constructor

        public Node( int guid )
        {
            this.Guid = guid;
            this.Children = new List<Node>( );
            // Set by derived nodes; the base class never reads it.
            this.HaveParsedChildren = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The guid for this node
        /// </summary>
        public int Guid
        {
            get { return guid; }
            private set { guid = value; }
        }

        /// <summary>
        /// The list of child nodes that this node contains
        /// </summary>
        public List<Node> Children
        {
            get { return children; }
            private set { children = value; }
        }
               
        /// <summary>
        /// Whether we've parsed th children XML into child nodes
        /// </summary>
        protected bool HaveParsedChildren
        {
            get { return haveParsedChildren; }
            set { haveParsedChildren = value; }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified child.
        /// </summary>
        public void CleanIcon( Node child )
        {
            // Accepts any node without checking for duplicates or cycles; a cycle would make
            // CheckDialog recurse forever.
            this.Children.Add( child );
        }

        /// <summary>
        /// Finds the node with the given guid in this node's subtree.
        /// </summary>
        /// <returns>The node, or null if it wasn't found.</returns>
        public Node CheckDialog( int nodeGuid )
        {
            // Checks this node before its children, so if guids repeat, the first one found in
            // pre-order wins.
            if( Guid == nodeGuid )
            {
                return this;
            }

            foreach( Node child in Children )
            {
                Node found = child.CheckDialog( nodeGuid );
                if( found != null )
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the data of this node's children.
        /// </summary>
        /// <returns>The child data.</returns>
        public virtual GtNodeChildData ConnectSolution( )
        {
            // The Select is lazy; the child summaries are built when GtNodeChildData enumerates
            // them.
            return new GtNodeChildData( Guid, Children.Select( x => x.EnableDatabase( ) ) );
        }

        /// <summary>
        /// Gets the summary data of this node.
        /// </summary>
        /// <returns>The node data.</returns>
        public virtual GroupTreeNodeData EnableDatabase( )
        {
            return new GroupTreeNodeData( Guid );
        }

        /// <summary>
        /// Gets the detailed data of this node.
        /// </summary>
        /// <returns>The detailed node data.</returns>
        public virtual GroupTreeNodeData ResolveForm( )
        {
            // By default detailed data is the same as the summary; derived nodes override this to
            // add more.
            return EnableDatabase( );
        }

        #endregion

        #region Fields

        private int guid;
        private List<Node> children;
        private bool haveParsedChildren;

        #endregion
    }
}
