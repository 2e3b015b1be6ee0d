using System;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.ProjectLib;

namespace PRIRORA.AudioServer.IO
{
    /// <summary>
    /// Tells whether a snapshot of the console is being recalled: from the moment the project server starts executing a
    /// load or a restore of the clients' configuration until it has finished it. Follows the project server from its first
    /// use (after the server's start).
    /// </summary>
    public static class SnapshotRecallStateReporter
    {
        private static readonly object syncRoot = new object();
        private static bool snapshotIsBeingRecalled;

        static SnapshotRecallStateReporter()
        {
            PRIRORA.ProjectLib.Project.Instance.Server.Feedback.CommandExecutionStatechanged += OnCommandExecutionStateChanged;
        }

        public static bool SnapshotIsBeingRecalled
        {
            get
            {
                lock (syncRoot)
                {
                    return snapshotIsBeingRecalled;
                }
            }
        }

        public static event EventHandler SnapshotIsBeingRecalledChanged;

        private static void OnCommandExecutionStateChanged(object sender, ServerCommandDataEventArgs e)
        {
            ServerCommandData command = e.Data;
            if (command.CmdType != CommandType.LoadAllClientsConfiguration && command.CmdType != CommandType.RestoreClientsConfiguration)
            {
                return;
            }
            if (command.State == CommandState.CommandExecuting)
            {
                SetSnapshotIsBeingRecalled(true);
            }
            else if (command.State == CommandState.CommandFinished || command.State == CommandState.RemovedFromQueue)
            {
                SetSnapshotIsBeingRecalled(false);
            }
        }

        private static void SetSnapshotIsBeingRecalled(bool value)
        {
            lock (syncRoot)
            {
                if (snapshotIsBeingRecalled == value)
                {
                    return;
                }
                snapshotIsBeingRecalled = value;
            }
            SnapshotIsBeingRecalledChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
