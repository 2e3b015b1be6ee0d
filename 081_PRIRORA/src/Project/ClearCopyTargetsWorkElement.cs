/*
 * Clears client and file-system data on copy targets after a failed copy, but only on targets
 * whose communications are ready and which are assigned to data.
 */
using System.Linq;

namespace Project
{
    using System.Collections.Generic;

    using PRIRORA.ProjectLib;

    class ClearCopyTargetsWorkElement : ClearClientsWorkElement
    {
        readonly List<ProxyClient> copyFrom;

        public ClearCopyTargetsWorkElement(int inJobId, string description, List<ProxyClient> copyFrom)
            : base(inJobId, description, ClearWaitBehaviour.WaitForAsyncTasks, ClearDataBehaviour.ClearClientAndFsData)
        {
            this.copyFrom = copyFrom;
        }

        protected override void DoTheWork()
        {
            // If no target passes this filter, no clients are added and the base clearing work is
            // skipped.
            var newClients = copyFrom.Where(targetClient => targetClient.CommsReady && targetClient.Details.AssignedToData()).ToList();

            if (newClients.Count > 0)
            {
                this.AddClients(newClients);
                base.DoTheWork();
            }
        }
    }
}
