using System;
using System.Threading;

using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    /// <summary> A copy client command. </summary>
	public class CopyClientCommand : ServerCommand
	{
		private readonly ProxyClient sourceClient;
		private readonly ProxyClient destClient;

        /// <summary> Creates a copy command (to copy data from a source client to a destiny client).. </summary>
        /// <param name="sourceClient"> The source client. </param>
        /// <param name="destClient">   The dest client. </param>
		public CopyClientCommand(ProxyClient sourceClient, ProxyClient destClient) 
			: base("Copy data from " + sourceClient.Details.MachineName + " to " + destClient.Details.MachineName, new System.Collections.Generic.List<ProxyClient>() { destClient }, new Nullable<ThreadPriority>())
		{
			this.sourceClient = sourceClient;
			this.destClient = destClient;

            // Copying blocks the user behind a modal dialog and shows progress in the status bar.
            NeedsModalDialog = true;
            NeedsStatusBarIndicator = true;
		}

        // Initialize the main work element.
        protected override void CreateMainWorkElement()
		{
			this.MainWorkElement = new global::Project.CopyClientWorkElement(this.JobId, this.Description, sourceClient, destClient);
		}

        // Initialize the error recovery work element.
        protected override void CreateErrorRecoveryWorkElement()
		{
            // If the copy fails, the destination is cleared rather than left with partial data.
            ErrorRecoveryWorkElement = new global::Project.ClearCopyTargetsWorkElement(JobId,
                "Clear after copy error", TargetProxies);
		}
	}
}
