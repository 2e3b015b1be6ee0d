using System;
using PRIRORA.DraneNo;
using PRIRORA.ModalDialogLib;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// Shows a blocking dialog while an assigner client reconnects to its server at a changed address (the client's
    /// reassignment), and hides it when the reassignment ends.
    /// </summary>
    public class ClientReassignmentStatusHandler
    {
        private readonly ModalDialogManager dialogManager;
        private readonly object dialogLock = new object();
        private Guid? dialog;

        public ClientReassignmentStatusHandler(PRIRORA.DraneNo.AssignerClient client, ModalDialogManager dialogManager)
        {
            this.dialogManager = dialogManager;
            client.ServiceReassignmentStatusChanged += OnReassignmentStatusChanged;
        }

        private void OnReassignmentStatusChanged(object sender, PRIRORA.DraneNo.AssignerClient.ClientReassignmentInfoEventArgs e)
        {
            lock (dialogLock)
            {
                if (e.ReassignmentInProgress && dialog == null)
                {
                    dialog = dialogManager.ShowDialog(new RequestData(DialogType.BlockingOperation, "Reconnecting",
                        "Reconnecting to the audio server"));
                }
                else if (!e.ReassignmentInProgress && dialog != null)
                {
                    dialogManager.HideDialog(dialog.Value);
                    dialog = null;
                }
            }
        }
    }
}
