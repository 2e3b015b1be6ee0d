/*
 * Bay-level button function that forwards its input to the bay's BankToScreen function and mirrors
 * that function's prepare and display state back to its own displays. When the console has a KVM
 * card it also drives the bay's Call To Screen function. Press-down reaches it from Input, and an
 * On light reaches it from the bank's display events. A separate control bound to
 * ScreenFollowSelectMode sets the button's base colour. Each press-down also reduces the layer
 * manager's dialog after the bank has been sent the value.
 */
#region Using Directives

using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

#endregion

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Assigner function to manage the BankToScreenFunction Status bits for an Actual Tile
    /// </summary>
    public class ActualTileBankToScreenFunction : AssignerFunction
    {
        /// <summary>
        /// Null unless Options.Options.HasKvmCard was true at construction; each use checks for
        /// null first.
        /// </summary>
        private readonly AutoEventAssignerControl moveScreenToTileCtrl = null;
        private readonly AutoEventAssignerControl bankFunction = null;
        private readonly LayerManager layerManager = null;

        private readonly int bayNumber = 0;


        private static readonly SeverityTraceSource ts = new SeverityTraceSource("ActualTileBankToScreenFunction");

        /// <summary>
        /// Creates the function for the given bay.
        /// </summary>
        /// <param name="bayNumber">Bay the function belongs to</param>
        /// <param name="layerManager">Layer manager whose dialog is reduced when the button is pressed</param>
        public ActualTileBankToScreenFunction(int bayNumber, LayerManager layerManager)
            : base("ActualTileBankToScreen", AssignerRegularity.Bay, bayNumber, 0, DisplayAs.Bay)
        {
            this.bayNumber = bayNumber;
            if (Options.Options.HasKvmCard)
            {
                moveScreenToTileCtrl = new AutoEventAssignerControl("MoveScreenToTileCtrl", AssignerRegularity.Group);
                AssignerLib.Assigner.TheAssigner.AssignByName(moveScreenToTileCtrl, "Call To Screen", AssignerRegularity.Bay, bayNumber, location: AssignerFunctionLocation.TileClient);
            }

            bankFunction = new AutoEventAssignerControl("BankToScreenctrl", AssignerRegularity.Group);
            // The bank control's events drive this function's own prepare and display, so its
            // displays follow the BankToScreen function.
            bankFunction.PrepareChanged += BankToScreenCtrl_PrepareChanged;
            bankFunction.DisplayChanged += BankToScreenCtrl_DisplayChanged;

            AssignerLib.Assigner.TheAssigner.AssignByName(bankFunction, "BankToScreen", AssignerRegularity.Bay, bayNumber);

            var bankFollowNetwork = new NetworkFunctionId("ScreenFollowSelectMode", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient);
            var buttonAttachmentCtrl = new AutoEventAssignerControl("ScreenButtonLightCtrl", AssignerRegularity.Group);
            buttonAttachmentCtrl.DisplayChanged += ScreenButtonLightCtrl_DisplayChanged;

            AssignerLib.Assigner.TheAssigner.AssignById(buttonAttachmentCtrl, bankFollowNetwork, bankFollowNetwork.Location);

            this.layerManager = layerManager;
        }

        private void BankToScreenCtrl_PrepareChanged(object sender, NetworkTypes.PrepareEventArgs e)
        {
            ts.TraceEvent(TraceEventType.Information, 0,
                $"{nameof(BankToScreenCtrl_PrepareChanged)}: Called for bay {bayNumber} with {e}");

            // Adopts the bank's prepare data as this function's own and re-runs prepare so the
            // displays match it.
            PrepareData = e;
            PrepareAgain();
        }

        private void BankToScreenCtrl_DisplayChanged(object sender, NetworkTypes.ValueEventArgs e)
        {
            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(BankToScreenCtrl_DisplayChanged)}: Called for bay {bayNumber} with {e}");
            if (ts.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                ts.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(BankToScreenCtrl_DisplayChanged)}: Function details:");
                Show("  Display Changed ");
            }

            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(BankToScreenCtrl_DisplayChanged)}: Before SendToDisplays");
            // Displays are updated before any value is passed to Call To Screen.
            SendToDisplays(e);
            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(BankToScreenCtrl_DisplayChanged)}: After SendToDisplays");

            if (moveScreenToTileCtrl != null)
            {
                //Passing on the "on" side of the follow light
                if (e is LedValueEventArgs ledValue && ledValue.LedStatus == LedStatus.On)
                {
                    ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(BankToScreenCtrl_DisplayChanged)}: Sending 'On' to Call To Screen for bay {bayNumber}");
                    moveScreenToTileCtrl.Send(SwitchValueEventArgs.On);
                }
            }
        }

        protected override void Input(ValueEventArgs e)
        {
            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(Input)}: Called for bay {bayNumber} with {e}");
            if (ts.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                ts.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(Input)}: Function details:");
                Show("  Input ");
            }
            // Null for non-switch input; such values still reach the bank but never trigger Call
            // To Screen or the dialog reduction.
            var switchValue = e as SwitchValueEventArgs;
            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(Input)}: Before moveScreen");
            if (moveScreenToTileCtrl != null)
            { //Passing on the "down" side of the Follow Button
                if (switchValue != null && switchValue.SwitchValue == SwitchEventType.Down)
                {
                    ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(Input)}: Inside moveScreen");
                    moveScreenToTileCtrl.Send(e);
                }
            }

            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(Input)}: After moveScreen");
            // Every input is forwarded to the bank, whatever its type or switch direction.
            bankFunction.Send(e);
            ts.TraceEvent(TraceEventType.Information, 0, $"{nameof(Input)}: Passed on to bank");
            // Only the Down edge reduces the dialog, so a press and release reduce it once.
            if (switchValue != null && switchValue.SwitchValue == SwitchEventType.Down)
            {
                layerManager.ReduceDialog();
            }
        }

        private void ScreenButtonLightCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Non-LED values are ignored. On maps to BarBright and every other status to
            // DarkClear.
            if (!(e is LedValueEventArgs l))
                return;

            SetBaseColour(l.LedStatus == LedStatus.On ? LedColourType.BarBright : LedColourType.DarkClear);
        }
    }
}
