/*
 * Turns server command updates into UI state: commands that need a modal dialog are tracked by id
 * while executing, and while any are active, user input is blocked and one progress dialog is
 * shown and updated. When the last one finishes or leaves the queue, the dialog is hidden and the
 * block lifted. InputBlockStateChanged fires only when the block state flips. Finished-OK and
 * error results also go to the status bar, with a repeated error shown once.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace Project
{
    public class UserInterfaceUpdater
    {
        public UserInterfaceUpdater()
        {
        }

        #region Public

        public event EventHandler<BoolValueEventArgs> InputBlockStateChanged;

        public bool InputBlockStatus
        {
            get { return inputBlockStatus; }
            private set { inputBlockStatus = value; }
        }

        internal void UpdateClientList(ServerCommandData commandData)
        {
            // Commands that need no modal dialog are ignored entirely, including their status
            // messages.
            if (!commandData.NeedsModalDialog)
                return;

            SendStatusMessage(commandData);

            // Ids live in a HashSet, so repeated executing updates for one command count once;
            // states other than these three leave the set unchanged.
            if (commandData.State == CommandState.CommandExecuting)
                activeIds.Add(commandData.Id);
            else if (commandData.State == CommandState.CommandFinished ||
                     commandData.State == CommandState.RemovedFromQueue)
                activeIds.Remove(commandData.Id);

            UpdateInputBlockState(activeIds.Count > 0);

            // Completion is scaled to a fraction, so 45 percent becomes 0.45; the first update
            // after blocking begins opens the dialog and later ones update it.
            if (InputBlockStatus)
            {
                if (dialog != null)
                    Singleton<ModalDialog>.Instance.DialogManager.UpdateDialog(dialog.Value,
                                                                             commandData.CompletionPercent / 100f,
                                                                             commandData.LastMessage);
                else
                {
                    string operationTitle = "Showfile " + commandData.CmdType.ToDescription();
                    dialog = Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(
                        new RequestData(DialogType.Progress, operationTitle, commandData.LastMessage,
                                        commandData.TargetClientIpAddresses()));
                }
            }
            else if (dialog != null)
            {
                Singleton<ModalDialog>.Instance.DialogManager.HideDialog(dialog.Value);
                dialog = null;
            }
        }

        /// <summary>Takes down the progress dialog, if one is showing.</summary>
        internal void HideDialog()
        {
            // Leaves activeIds and the block state unchanged, so a later update while commands are
            // still active opens a new dialog.
            if (dialog != null)
            {
                Singleton<ModalDialog>.Instance.DialogManager.HideDialog(dialog.Value);
                dialog = null;
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Id of the shown progress dialog; null when none is showing.
        /// </summary>
        private Guid? dialog = null;

        private bool inputBlockStatus;

        private void SendStatusMessage(ServerCommandData commandData)
        {
            // Only a command whose main phase finished with Finished status gets the success
            // message.
            if (commandData.State == CommandState.CommandFinished &&
                commandData.ExecPhase == WorkPhase.MainWorkPhase &&
                commandData.ExecStatus == WorkStatus.Finished) // Is this the results of a 'finished' message?
            {
                StatusBar.SendMessage(new MsgEventArgs(commandData.CommandDescription + " Finished OK", 
                    MsgAssignerArgs.StatusMessageDuration.Long));
            }
            else if (errorMessageToSuppress != commandData.ErrorMessage && !String.IsNullOrWhiteSpace(commandData.ErrorMessage))
            {
                // An error is shown only when non-blank and different from the last one shown, so
                // the same error repeated across updates reaches the status bar once.
                errorMessageToSuppress = commandData.ErrorMessage;
                StatusBar.SendErrorMessage(new ErrorMsgEventArgs(errorMessageToSuppress, MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }

        private void UpdateInputBlockState(bool block)
        {
            // Setting the same value again raises no event.
            if (InputBlockStatus != block)
            {
                InputBlockStatus = block;
                var handler = InputBlockStateChanged;
                if (handler != null)
                    handler(this, new BoolValueEventArgs(block));
            }
        }

        private readonly HashSet<int> activeIds = new HashSet<int>();

        /// <summary>
        /// Starts empty, so the first non-blank error is always shown.
        /// </summary>
        private String errorMessageToSuppress = "";

        #endregion Private
    }
}
