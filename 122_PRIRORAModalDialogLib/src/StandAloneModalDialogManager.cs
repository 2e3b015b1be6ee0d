/*
 * Dialog manager for a standalone client that handles only local dialogs, identifying itself with
 * a fixed Hub identification. Update only refreshes the display. The dialog shown is the
 * highest-priority local dialog. Responses from the display go straight to local response
 * handling.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib
{
    public class StandAloneModalDialogManager : ModalDialogManager
    {
        public StandAloneModalDialogManager(IModalDialogDisplay[] displays)
            : base(displays)
        {
            IdentData = new ClientIdentification(ComponentType.Hub, "abc123");
        }

        protected override void Update()
        {
            UpdateDisplay();
        }

        protected override DialogData GetCurrentDialogToDisplay()
        {
            var dialogData = GetHighestPriorityDialog(GetAllLocalDialogData());

            // Logs the chosen dialog, or "NULL" when there is nothing to show.
            s_trace.TraceEvent(TraceEventType.Information, 0, "GetCurrentDialogToDisplay returns dialog {0}" , (dialogData == null) ? "NULL" : dialogData.ToString());
            
            return dialogData;
        }

        protected override DisplayData CreateDisplayData(DialogData dialogData)
        {
            return new DisplayData(dialogData);
        }

        protected override void DisplayOnResponseCallback(object sender, DialogResponseDataEventArgs data)
        {
            // Save this response in our data object
            s_trace.TraceEvent(TraceEventType.Information, 0, "DisplayOnResponseCallback with type {0} from {1}",
                data.ResponseData.Type, data.ResponseData.DialogId);
            HandleLocalDialogResponse(data.ResponseData);
        }

        public override void ShowConfig()
        {
            // Holds Lock while listing, so the count and the entries are read under the same lock.
            lock (Lock)
            {
                Console.WriteLine("{0} Local dialogs:", LocalDialogs.Count);
                foreach (var tup in LocalDialogs)
                    Console.WriteLine("LOCAL: {0} {1}", tup.Item1, tup.Item2);
            }
        }
    }
}
