/*
 * Wraps stopping the service-discovery browse timer in a "STOp" command. Running the command calls
 * the shared ServiceDiscoveryManager instance.
 */
using PRIRORA.DraneNo;
using PRIRORA.CmdInterp;


namespace DraneNo.Diagnostics
{
    internal class PackageResolverPaneEditor
    {
        public PackageResolverPaneEditor()
        {
        }
        
        public CmdBase ListDomain()
        {
            return new Cmd
            (
                "STOp",
                "Stop a Service Discovery Browse loop",
                Stop
            );
        }
        
        private void Stop()
        {
            ServiceDiscoveryManager.Instance.BrowseStopTimer();
        }
    }
}
