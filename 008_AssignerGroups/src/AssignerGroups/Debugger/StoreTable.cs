/*
 * Stores a root node type from construction and, when ConnectDevice is called, passes it to the
 * group debugger's UncheckGroup.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    internal class StoreTable : ResourceSerializer
    {
		private RootNodeType rootNodeType;
		public StoreTable(RootNodeType rootNodeType)
        {
	        RootNodeType = rootNodeType;
        }

        private RootNodeType RootNodeType
        {
	        get => rootNodeType;
	        set => rootNodeType = value;
        }

        public void ConnectDevice()
        {
	        GroupDebugger.Instance.UncheckGroup(RootNodeType);
        }
    }
}
