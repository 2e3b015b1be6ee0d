using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Restores a single client from its last saved data
    /// </summary>
    public class RestoreClientCommand : ServerCommand
    {
        /// <summary>
        /// selectedClient must not be null, since its Details build the description.
        /// </summary>
        public RestoreClientCommand(ProxyClient selectedClient)
            : base(string.Format("Restoring {0}:{1}", selectedClient.Details.MachineName, selectedClient.Details.Type),
                   new List<ProxyClient> { selectedClient }, null)
        {
            this.NeedsModalDialog = true;
            this.NeedsStatusBarIndicator = true;
        }

        protected override void CreateMainWorkElement()
        {
            // Exactly one client is restored; any other count, including zero, throws before a
            // work element is created.
            if (this.TargetProxies.Count != 1)
                throw new InvalidOperationException("Can only restore one client!");

            var client = this.TargetProxies.FirstOrDefault();
            this.MainWorkElement = new global::Project.LoadClientFromLatestWorkElement(this.JobId, this.Description, client);
        }

        protected override void CreateErrorRecoveryWorkElement()
        {
            // Recovery covers the same target proxies as the restore.
            this.ErrorRecoveryWorkElement = new global::Project.ClearReadyClientsWorkElement(this.JobId, "Clear after restore error", this.TargetProxies);
        }
    }
}
