/*
 * Keeps one Sync Remote Front Panel assigner function per remote client index, and makes each one
 * valid only while a matching remote front panel client is connected and no client-configuration
 * restore is running. The constructor creates the per-index entries and subscribes to the server's
 * client-list and command-state events. A client change calls Refresh on every entry, which
 * updates its legends and connected flag. A RestoreClientsConfiguration state change sets the
 * in-progress flag on all entries together, and either flag change recomputes validity. When a
 * function is triggered, it asks the server to copy between the local front panel emulator client
 * and that index's remote client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Project;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// This class handles state workings for when the Remote Sync endpoints trigger a Sync;
    /// this is to disable access to changing stuff that may currently be synchronizing.
    /// </summary>
    public class RemoteSyncStatusHandler
    {
	    /// <summary>
	    /// One entry per remote index; its two flags are guarded by stateLock, and each setter
	    /// recomputes validity right after storing the value.
	    /// </summary>
	    private class RemoteFrontPanelSync
        {
            private const string LocalFrontPanelTag = "LocalFrontPanel1";
            private const string LegendPrefix = "Syn";
            private const string DefaultLegend = "Remote Sync";
            private bool syncInProgress;
            private bool clientConnected;
            private readonly string tagName;
            private readonly int index;
            private readonly EventTriggerSwitchAssignerFunction syncFunction;
            private readonly object stateLock = new object();

            public RemoteFrontPanelSync(int index)
            {
                // index must be set before the function is built, because the initial legend array
                // reads Legend, which is built from index; for index 2 that gives Syn2, with
                // Remote Sync as the second legend.
                this.index = index;
                syncFunction = new EventTriggerSwitchAssignerFunction(
                    "Sync Remote Front Panel",
                    AssignerRegularity.Slow,
                    0,
                    index,
                    new[] { Legend, DefaultLegend },
                    SyncRemoteFrontPanel);
                // Tag used to find this index's proxy client, e.g. RemoteFrontPanel2; Refresh and
                // IsRemoteFrontPanel both compare against it.
                tagName = "RemoteFrontPanel" + index;
            }

            public bool SyncInProgress
            {
                get { lock (stateLock) return syncInProgress; }
                // UpdateValidity runs while stateLock is still held and reads both properties
                // again; this works because a C# lock is re-entrant on the same thread.
                set { lock (stateLock) { syncInProgress = value; UpdateValidity(); } }
            }

            private bool ClientConnected { 
                get { lock (stateLock) return clientConnected; } 
                set { lock (stateLock) { clientConnected = value; UpdateValidity(); } }
            }

            private string Legend => LegendPrefix + index;

            public void Refresh()
            {
                // Refresh is called for every panel on each client change, so the legend and flag
                // follow the latest lookup; a null result means no client with this tag is known.
                var proxyClient = Singleton<Project>.Instance.Server.Clients.GetProxyClientByTag(tagName);
                if (proxyClient != null)
                {
                    // The second legend names the connected machine, and it falls back to the
                    // default legend once the client is gone.
                    syncFunction.ReplaceLegends(new[] { Legend, "Sync " + proxyClient.Details.MachineName }, false);
                    ClientConnected = true;
                }
                else
                {
                    syncFunction.ReplaceLegends(new[] { Legend, DefaultLegend }, false);
                    ClientConnected = false;
                }
            }

            private void UpdateValidity()
            {
                // Valid only when both conditions hold: the panel must be connected and not
                // syncing. A connected panel during a restore, or an idle panel with no client, is
                // made invalid.
                var state = ClientConnected && !SyncInProgress;
                Log.TraceEvent(TraceEventType.Information, 0, "UpdateFuncValidity call with {0} for {1}", state, tagName);
                syncFunction.SetInputValidity(state ? InputValidity.Valid : InputValidity.Invalid, true);
            }

            private void SyncRemoteFrontPanel()
            {
                // The flag is checked again on trigger, so a trigger that arrives during a restore
                // does nothing.
                if (!SyncInProgress)
                {
                    Log.TraceEvent(TraceEventType.Information, 0, "SyncRemoteFpData called for {0}", tagName);
                    // Only active emulator-type clients are considered; both the local front panel
                    // and this index's remote panel must be among them, or no copy is made.
                    var openClients = Singleton<Project>.Instance.Server.Clients.GetActiveProxyClients().Where(proxyClient => (proxyClient.Details.Type == ComponentType.Emulator)).ToList();
                    var remoteEmulator = openClients.FirstOrDefault(proxyClient => (proxyClient.Details.TagName == LocalFrontPanelTag));
                    var remoteFrontPanelClient = openClients.FirstOrDefault(IsRemoteFrontPanel);
                    if (remoteEmulator != null && remoteFrontPanelClient != null ) Singleton<Project>.Instance.Server.CopyClient(remoteEmulator, remoteFrontPanelClient);
                }
            }

            private bool IsRemoteFrontPanel(ProxyClient proxyClient)
            {
                return proxyClient.Details.TagName == tagName;
            }
        }

        private readonly List<RemoteFrontPanelSync> remoteFrontPanels = new List<RemoteFrontPanelSync>();

        public RemoteSyncStatusHandler()
        {
            // Indexes run from 1 through MaxRemoteClientIndex inclusive, giving tags
            // RemoteFrontPanel1 upward; a maximum below 1 creates no panels.
            for (var i = 1; i <= Server.MaxRemoteClientIndex; i++)
            {
                remoteFrontPanels.Add(new RemoteFrontPanelSync(i));
            }
            Singleton<Project>.Instance.Server.Clients.versionCache += OnClientsChanged;
            Singleton<Project>.Instance.Server.Feedback.CommandExecutionStatechanged += OnCommandExecutionStateChanged;
        }

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("RemoteSyncStatusHandler", SourceLevels.Warning);

        private void OnClientsChanged(object sender, EventArgs e)
        {
            remoteFrontPanels.ForEach(panel => panel.Refresh());
        }

        private void OnCommandExecutionStateChanged(object sender, ServerCommandDataEventArgs e)
        {
            // Only RestoreClientsConfiguration commands affect the sync flags; every other command
            // type is ignored.
            if (e.Data.CmdType == CommandType.RestoreClientsConfiguration)
            {
                var syncInProgress = e.Data.State == CommandState.CommandExecuting ||
                    e.Data.State == CommandState.CommandPending;
                // All panels are set together, so Any reflects the shared flag, and the update
                // runs only on a real change. For example, Pending then Executing sets true once,
                // and a later finished state sets false once.
                var panelsSyncing = remoteFrontPanels.Any(panel => panel.SyncInProgress);
                if (syncInProgress != panelsSyncing)
                {
                    Log.TraceEvent(TraceEventType.Information, 0, "CommandExecutionStatechanged: sync in prog={0}", syncInProgress);
                    remoteFrontPanels.ForEach(panel => panel.SyncInProgress = syncInProgress);
                }
            }
        }
    }
}
