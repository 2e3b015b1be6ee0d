/*
 * Provides a selection switch for one bus, identified by this function's own regularity and
 * regular, that works against a shared BusSelectFunction. Pressing the switch writes that bus into
 * the shared function as a local change. UpdateSelectedState reads back the shared
 * CurrentSelection and lights the LED only when it is this bus. Input never refreshes the LED
 * itself, so the LED changes only when UpdateSelectedState is called.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GraphicsAssigner
{
    class BusSelectSwitchFunction : AssignerFunction
    {
        private readonly BusSelectFunction _busSelectFunction;
        private static readonly SeverityTraceSource Debug = new SeverityTraceSource("BusSelectSwitchFunction");
        private static readonly string[] Legend = { "Sel" };

        public BusSelectSwitchFunction(string name, AssignerRegularity regularity, int regular, int index, BusSelectFunction busSelectFunction) : base(name, regularity, regular, index, DisplayAs.Onoff, LedValueEventArgs.Off)
        {
            AddLegends(Legend);
            _busSelectFunction = busSelectFunction;
        }

        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchInput = e as SwitchValueEventArgs;
            if (switchInput == null)
            {
                Debug.TraceEvent(TraceEventType.Error, 0, "Input() received unsupported value {0}.", e);
                return;
            }
            // Down and Latch both select the bus; Up and other switch types do nothing, so
            // releasing the switch leaves the selection as it is.
            if (switchInput.SwitchValue == SwitchEventType.Down || switchInput.SwitchValue == SwitchEventType.Latch)
            {
                _busSelectFunction.SetValue(new RegularityRegularValueEventArgs(Regularity, Regular), false, FunctionNewValueOrigin.Local);
            }
        }

        public void UpdateSelectedState()
        {
            RegularityRegularValueEventArgs selectedBus = _busSelectFunction.CurrentSelection;
            // The LED is On only when both the regularity and the regular match, so equal regular
            // numbers on different buses stay Off.
            LedValueEventArgs activeVal = (selectedBus.Regularity == Regularity && selectedBus.Regular == Regular) ? LedValueEventArgs.On : LedValueEventArgs.Off;
            SendToDisplays(activeVal);
        }
    }
}
