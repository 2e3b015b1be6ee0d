
// ReSharper disable once CheckNamespace
namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// This work element is resposible for performing a nice shutdown on all clients and wait till all of them safely close down
    /// </summary>
    public class SafeShutdownAllClientsCommand : ServerCommand
    {
        /// <summary>
        /// Create a safe shut down command
        /// </summary>
        public SafeShutdownAllClientsCommand()
            : base("Safe shutdown all clients",
                    UtilsLib.Singleton<Project>.Instance.Server.Clients.ResetSyncAndGetActiveProxyClients())
        {
            // The shutdown shows a modal dialog and a status bar indicator while it runs.
            // ConsoleConfigMonitor closes the modal dialog when configuration starts.
            NeedsModalDialog = true;
            NeedsStatusBarIndicator = true;
        }

        #region Protected methods

        /// <summary>
        /// Create a new command that will safely shut down all clients.
        /// </summary>
        protected override void CreateMainWorkElement()
        {
            // Targets the proxies captured for this command, not the clients present when the
            // element runs.
            MainWorkElement = new SafeShutdownClientsWorkElement(JobId, Description, TargetProxies);
        }


        #endregion
    }
}
