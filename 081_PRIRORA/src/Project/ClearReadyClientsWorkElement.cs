namespace Project
{
    /// <summary>
    /// Clear task that waits for async tasks and clears client and file-system data, only for the
    /// clients that qualify when it runs.
    /// </summary>
    internal class ClearReadyClientsWorkElement :
        PRIRORA.ProjectLib.ClearClientsWorkElement
    {
        readonly System.Collections.Generic.List<PRIRORA.ProjectLib.ProxyClient>
            clients;

        public ClearReadyClientsWorkElement
            (int id, string name,
                System.Collections.Generic.List<PRIRORA.ProjectLib.ProxyClient>
                    clients)

        
            : base(
                id, name,
                PRIRORA.ProjectLib.ClearWaitBehaviour.WaitForAsyncTasks,
                PRIRORA.ProjectLib.
                    ClearDataBehaviour.ClearClientAndFsData)
        {
            this.clients = clients;
        }

        protected override void DoTheWork()
        {
            // Filters at run time, because readiness and assignment can change after construction.
            System.Collections.Generic.List<PRIRORA.ProjectLib.ProxyClient> commsReady =
                System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(
                    this.clients,
                    client => client.CommsReady && client.Details.AssignedToData()));
            // With no qualifying client the base work is skipped entirely.
            if (commsReady.Count <= 0)
            {
                return;
            }

            AddClients(commsReady);
            base.DoTheWork();
        }
    }
}
