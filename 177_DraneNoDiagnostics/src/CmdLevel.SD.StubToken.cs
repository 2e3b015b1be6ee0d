/*
 * Wraps a single service-discovery browse request in an "INVoke" command. Running the command
 * calls the shared ServiceDiscoveryManager instance.
 */
using PRIRORA.DraneNo;
using PRIRORA.CmdInterp;


namespace DraneNo.Diagnostics
{
    internal class StubTokenPaneEditor
    {
        public StubTokenPaneEditor()
        {
        }
        
        internal CmdBase ListDomain()
        {
            return new Cmd
            (
                "INVoke",
                "Request a Service Discovery Browse",
                Invoke
            );
        }
        
        private void Invoke()
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
