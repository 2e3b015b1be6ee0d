/*
 * Wraps starting the service-discovery browse timer in a "STArt" command. Running the command
 * calls the shared ServiceDiscoveryManager instance.
 */
using PRIRORA.DraneNo;
using PRIRORA.CmdInterp;

namespace DraneNo.Diagnostics
{
    internal class NodeDesignerPaneEditor
    {
        public NodeDesignerPaneEditor()
        {
        }
        
        internal CmdBase ListDomain()
        {
            return new Cmd
            (
                "STArt",
                "Start a Service Discovery Browse loop",
                StartLoop
            );
        }
        
        private void StartLoop()
        {
            ServiceDiscoveryManager.Instance.BrowseStartTimer();
        }
    }
}
