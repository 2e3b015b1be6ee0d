/*
 * Turns server command updates and save-status notifications into display updates.
 * OnCommandStatusChange first passes each command update to the feedback helper. It then re-raises
 * the update, refreshes the client list, and updates the command details and the status-bar state.
 * OnSavedStatusChange feeds the saved status into the same status-bar computation. Both take one
 * monitor, so commandInProgress, savedStatus and the helper change under one caller at a time, and
 * subscribers of the two public delegates run while that lock is held. Exceptions in both handlers
 * are traced and swallowed.
 */
using System;
using System.Diagnostics;
using Project;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib {
    public class CommandFeedback {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("CommandFeedback",
            SourceLevels.Error);

        /// <summary>
        /// Publishes the status-bar save state; UpdateSaveStatus sends to it only when the computed
        /// value differs from CurValue.
        /// </summary>
        private readonly ProjectStatusAssignerFunction<ProjectSaveStatusEventArgs> statusFunc =
            new ProjectStatusAssignerFunction<ProjectSaveStatusEventArgs>("ShowfileCommandStatus",
                AssignerRegularity.RareUserAction, 0, 0, new ProjectSaveStatusEventArgs());

        /// <summary>
        /// Publishes the current command's type, participants and executing flag; each new value is
        /// built starting from a copy of CurValue.
        /// </summary>
        private readonly ProjectStatusAssignerFunction<CommandDetailsValueEventArgs> updateFunc =
            new ProjectStatusAssignerFunction<CommandDetailsValueEventArgs>("ShowfileCommandDetails",
                AssignerRegularity.RareUserAction, 0, 0,
                new CommandDetailsValueEventArgs());

        private readonly global::Project.CommandFeedbackHelper funcHelper = new global::Project.CommandFeedbackHelper(Trace);

        private readonly object monitor = new object();
        private readonly UserInterfaceUpdater uiUpdater;
        /// <summary>
        /// Set from the latest update that is not pending or removed; while true it overrides
        /// savedStatus in the status bar.
        /// </summary>
        private bool commandInProgress;
        public EventHandler<ServerCommandDataEventArgs> CommandExecutionStatechanged;

        public EventHandler<CommandDetailsValueEventArgs> CurrentCommandDetailsChanged;

        private bool saveInProgress;
        private SaveStatus savedStatus;

        public CommandFeedback() {
            uiUpdater = new UserInterfaceUpdater();
        }

        public bool BackgroundSaveInProgress {
            get => saveInProgress;
            private set => saveInProgress = value;
        }

        public UserInterfaceUpdater UI => uiUpdater;

        /// <summary>
        /// Takes the same monitor as OnCommandStatusChange, so a registration cannot interleave
        /// with TakeNewProgressFeedback.
        /// </summary>
        public void RegisterCommandIdFeedbackHandler(int commandId, ProgressFeedbackData data) {
            lock (monitor) {
                funcHelper.AddFeedbackHandler(commandId, data);
            }
        }

        public void OnCommandStatusChange(object sender, ServerCommandDataEventArgs e) {
            try {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "OnCommandStatusChange: called with command {0}", e.Data);
                // The helper sees the feedback before subscribers and displays do, and all four
                // steps run inside one lock so another update cannot slip between them.
                lock (monitor) {
                    funcHelper.TakeNewProgressFeedback(e.Data.Id, e.Data);
                    RaiseCommandExecutionStatechanged(new ServerCommandDataEventArgs(e.Data));
                    UI.UpdateClientList(e.Data);
                    UpdateDisplays(e.Data);
                }
            }
            catch (Exception err) {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "OnCommandStatusChange: exception: {0}", err);
            }
        }

        private void UpdateDisplays(ServerCommandData commandData) {
            // Pending and removed commands change no display and leave commandInProgress at its
            // previous value.
            if (commandData.State == CommandState.CommandPending || commandData.State == CommandState.RemovedFromQueue)
                return;

            var commandType = commandData.CmdType;
            UpdateCommandDetails(commandData, commandType);
            UpdateCommandInProgress(commandData, commandType);
        }

        private void UpdateCommandDetails(ServerCommandData commandData, CommandType commandType) {
            var value = new CommandDetailsValueEventArgs(updateFunc.CurValue) {
                CmdType = commandType,
                Clients = ServerCommandDataEx.GetParticipantData(commandData),
                IsCmdExecuting = commandData.State == CommandState.CommandExecuting
            };

            // Equal values are neither re-raised nor re-sent, so repeated updates with the same
            // type, clients and executing state cause no downstream work.
            if (!value.Equals(updateFunc.CurValue)) {
                RaiseCurrentCommandDetailsChanged(value);
                updateFunc.SendToDisplays(value);
            }
        }

        private void UpdateCommandInProgress(ServerCommandData commandData, CommandType commandType) {
            // Both conditions are needed: a command of type None, or one without
            // NeedsStatusBarIndicator, clears the flag and lets savedStatus show again.
            commandInProgress = commandType != CommandType.None && commandData.NeedsStatusBarIndicator;
            UpdateSaveStatus();
        }

        public void OnSavedStatusChange(object sender, SaveStatusEventArgs e) {
            try {
                lock (monitor) {
                    savedStatus = e.CurrentSaveStatus;
                    UpdateSaveStatus();
                }
            }
            catch (Exception err) {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "OnSavedStatusChange: exception: {0}", err);
            }
        }

        public void OnBgndSaveProgressChanged(object sender, ProgressEventArgs e) {
            // Only values strictly between 0 and 100 count as saving: 50 gives true, while 0 and
            // 100 give false. This handler takes no lock.
            if (e.PercentProgress > 0 && e.PercentProgress < 100)
                BackgroundSaveInProgress = true;
            else {
                BackgroundSaveInProgress = false;
            }

            Trace.TraceEvent(TraceEventType.Information, 0,
                string.Format("Background save in progress {0} Percent {1}", BackgroundSaveInProgress,
                    e.PercentProgress));
        }

        private void UpdateSaveStatus() {
            // A running command wins over the save state: with commandInProgress true the status
            // bar shows CommandInProgress whatever savedStatus holds.
            var now = new ProjectSaveStatusEventArgs(
                commandInProgress ? SaveStatus.CommandInProgress : savedStatus);

            if (!statusFunc.CurValue.Equals(now))
                statusFunc.SendToDisplays(now);
        }

        private void RaiseCommandExecutionStatechanged(ServerCommandDataEventArgs e) {
            CommandExecutionStatechanged?.Invoke(this, e);
        }

        private void RaiseCurrentCommandDetailsChanged(CommandDetailsValueEventArgs e) {
            CurrentCommandDetailsChanged?.Invoke(this, e);
        }
    }
}
