using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
	/// <summary>
	/// Command that passes its stored root type and node identifier to the shared group debugger's
	/// sort when executed; the values are fixed at construction.
	/// </summary>
	internal class TreeNodeTree : ResourceSerializer
	{
		/// <summary>Get or set the root node type tag value</summary>
		private PRIRORA.AssignerGroups.RootNodeType RootNodeType { get; set; }

		/// <summary>Get or set the node GUID value contained in the tag to identify this node</summary>
		private int NodeGuid { get; set; }

		/// <summary>
		/// Create a command for the given node.
		/// </summary>
		public TreeNodeTree( PRIRORA.AssignerGroups.RootNodeType values, int currentPath )
		{
			this.RootNodeType = values;
			this.NodeGuid = currentPath;
		}

		/// <summary>
		/// Asks the group debugger to sort the node
		/// </summary>
		public void ConnectDevice()
		{
			// Every instance goes through the same debugger singleton, so sorts from several
			// commands act on shared state.
			Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.SortDevice( this.RootNodeType, this.NodeGuid );
		}
	}
}
