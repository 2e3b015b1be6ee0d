/*
 * Keeps a root node type and an integer node identifier from construction, and hands both to the
 * debugger returned by Singleton<GroupDebugger>.Instance when ConnectDevice runs.
 */
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    internal class AssemblySite : ResourceSerializer
    {
        private PRIRORA.AssignerGroups.RootNodeType RootNodeType { get; set; }

        private int NodeGuid { get; set; }

        public AssemblySite(PRIRORA.AssignerGroups.RootNodeType values, int currentPath)
        {
            this.RootNodeType = values;
            this.NodeGuid = currentPath;
        }

        public void ConnectDevice()
        {
            // Both values were fixed at construction because the setters are private.
            Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.SearchBitmap( this.RootNodeType, this.NodeGuid );
        }
    }
}
