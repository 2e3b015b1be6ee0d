/*
 * A bus select switch. Pressing or releasing it asks the shared BusSelectFunction to select this
 * function's regularity and regular. ReplaceMethod lights its LED only when that function's
 * current selection matches them. Input that is not a switch event is traced as an error and
 * otherwise ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib;
using System.Diagnostics;

namespace GraphicsAssigner
{
    internal class ClientTreePaneEditor : AssignerFunction
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("BusSelectSwitchFunction");

        private static readonly string[] legends = new[] { "Sel" };

        private readonly BusSelectFunction busSelectFunction;

        public ClientTreePaneEditor(string name, AssignerRegularity regularity, int regular, int index, BusSelectFunction busSelectFunction)
            : base(name, regularity, regular, index, DisplayAs.Green, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Off, LedColourType.Off, true)
        {
            AddLegends(legends);
            this.busSelectFunction = busSelectFunction;
        }

        protected override void Input(ValueEventArgs e)
        {
            if (!(e is SwitchValueEventArgs switchValueEventArgs))
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Input() received unsupported value {0}.", e);
            }
            else if (switchValueEventArgs.SwitchValue == SwitchEventType.Release || switchValueEventArgs.SwitchValue == SwitchEventType.Press)
            {
                // Press and release both send the same selection, so one press-and-release sets it
                // twice to the same value.
                busSelectFunction.SetValue(new RegularityRegularValueEventArgs(this.Regularity, this.Regular), false, default(FunctionNewValueOrigin));
            }
        }

        public void ReplaceMethod()
        {
            RegularityRegularValueEventArgs currentSelection = busSelectFunction.CurrentSelection;
            // Both regularity and regular must match; a selection with the same regularity but
            // another regular turns this LED off.
            LedValueEventArgs ledValueEventArgs = ((currentSelection.Regularity == this.Regularity && currentSelection.Regular == this.Regular) ? LedValueEventArgs.On : LedValueEventArgs.Off);
            SendToDisplays(ledValueEventArgs);
        }
    }
}
