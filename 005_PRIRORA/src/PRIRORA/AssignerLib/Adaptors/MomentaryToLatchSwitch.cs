using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Diagnostics;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Allows a Momentary Switch to become a Latching Switch (e.g. Default GoTo)
    /// 
    /// The Assigner function LatchingAssignerFunction can be used to pass to the
    /// Assigner.Assign function to ensure the legends, LED display function etc
    /// are replicated ok and just the switch type converted.
    /// </summary>
    public class MomentaryToLatchSwitch
    {
        private static readonly SeverityTraceSource DefaultLogger = new SeverityTraceSource("MomentaryToLatchSwitch");

        private static readonly string[] EmptyLegends = {"----"};

        // Need to convert from SwitchEventType Presses to SwitchEventType OnOff System Requests

        //- The Adaptor manages the control class, which basically passes most through untouched to the handler set
        //  passing the LedValueEventArgs, and the PrepareEventArgs not changed except to pass to the
        //  function

        // Original function becomes a "Control" function
        protected class MomentaryToLatchSwitchControl : AssignerControl
        {
            private readonly MomentaryToLatchSwitch _handlerSet;

            /// <inheritdoc />
            public MomentaryToLatchSwitchControl(string name, AssignerRegularity regularity, int regular, int index, MomentaryToLatchSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                _handlerSet = adaptor;
            }

            /// <summary>
            /// Values that aren't LED values are logged and dropped. They do not update
            /// ControlLastDisplayValue.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                if (!(e is LedValueEventArgs valueChanged))
                {
                    DefaultLogger.TraceEvent(TraceEventType.Error, 0, "MomentaryToLatchSwitchControl.MomentaryToLatchSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }

                _handlerSet.ControlDispayValueChanged(valueChanged);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Pass on the OutputValid directly for the control so the UI can pass this to the Button
                HelperFunctions.PassOnPrepareData(e,
                                                  _handlerSet._function,
                                                  _handlerSet.PassLegendsThrough,
                                                  passOnBaseColour: true,
                                                  passOnLegendColour: true,
                                                  passOnDisplayUnits: true);

                // The validity is recorded after the prepare data has been passed on.
                // CanToggleControl reads it on the next release. Until the first Prepare it holds
                // the enum's default value.
                _handlerSet.ControlLastOutputValidity = e.OutputValid;
            }
        }


        // Converts the momentary presses into latching requests for the original function
        protected class MomentaryToLatchSwitchFunction : AssignerFunction
        {
            private const double DoubleClickTimeMsec = 300;
            private int? _mouseDown;
            private int? _mouseDownTwo;


            private readonly MomentaryToLatchSwitch _handlerSet;


            // Use our Legend verification function to give ourselves "Function" Legends
            public MomentaryToLatchSwitchFunction(string functionToCreateName, 
                                                  AssignerRegularity functionToCreateRegularity,
                                                  int functionToCreateRegular,
                                                  int functionToCreateIndex,
                                                  MomentaryToLatchSwitch adaptor, 
                                                  string[] legends)
                : base(functionToCreateName, 
                       functionToCreateRegularity, 
                       functionToCreateRegular, 
                       functionToCreateIndex,
                       DisplayAs.SwitchMute, 
                       null, 
                       InputValidity.On,
                       OutputValidity.On,
                       DisplayUnits.EventNonNumeric, 
                       LedColourType.Off,
                       true)
            {
                _handlerSet = adaptor;

                // Note - passing this through will check for short length legends and fill up
                AddLegends(legends);
            }

            // Input
            protected internal override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs switchValue))
                {
                    DefaultLogger.TraceEvent(TraceEventType.Error, 0, "MomentaryToLatchSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                switch (switchValue.SwitchValue)
                {
                    // When mouse is pressed - we make a note of when this happened, but pass this event on.
                    case SwitchEventType.MouseDown:
                        // Environment.TickCount is in milliseconds and wraps, but the subtraction
                        // above stays correct across a wrap for intervals this short.
                        _mouseDown = Environment.TickCount;
                        SendToControl(switchValue);
                        break;

                    // When mouse is released - remember when it was pressed, then toggle the control
                    // if it accepts presses and isn't showing Off, otherwise pass the release on
                    case SwitchEventType.MouseUp:
                        // The press time is copied at release so that a MouseToggle arriving
                        // afterwards can be timed against the press that came before it.
                        _mouseDownTwo = _mouseDown;

                        // When toggling isn't allowed, a plain MouseUp is sent instead, so the
                        // original still sees a completed press and nothing is left held down.
                        SendToControl(_handlerSet.CanToggleControl ? new SwitchValueEventArgs(SwitchEventType.MouseToggle, switchValue.SurfaceId) : 
                                                                     new SwitchValueEventArgs(SwitchEventType.MouseUp, switchValue.SurfaceId));
                        break;

                    // A toggle is only passed on when press and hold latches, and it comes soon enough after the press
                    case SwitchEventType.MouseToggle:
                        // A toggle is forwarded only when hold-latching is on, a release was seen,
                        // and at most 300 ms have passed since that press. For example, a press at
                        // tick 1000 followed by a toggle at tick 1250 is sent on. A toggle at tick
                        // 1400 is dropped.
                        if (_handlerSet._pressMomentaryHoldLatching && _mouseDownTwo != null && Environment.TickCount - _mouseDownTwo.Value <= DoubleClickTimeMsec)
                        {
                            SendToControl(switchValue);
                        }

                        // Both timestamps are cleared whether or not the toggle was sent, so one
                        // press can authorise at most one toggle.
                        _mouseDownTwo = null;
                        _mouseDown = null;
                        break;

                    // Just pass these on directly
                    default:
                        SendToControl(switchValue);
                        break;
                }
            }


            // Pass the switch value on to the original function through the control
            private void SendToControl(SwitchValueEventArgs switchValue)
            {
                _handlerSet._control.Send(switchValue);
            }
        }

        private readonly MomentaryToLatchSwitchControl _control;
        private readonly MomentaryToLatchSwitchFunction _function;

        private readonly bool _pressMomentaryHoldLatching;
        private readonly bool _passLegendsThrough;

        private OutputValidity _controlLastOutputValidity;

        private LedValueEventArgs _controlLastDisplayValue;


        public MomentaryToLatchSwitch(string originalFunctionName, 
                                      AssignerRegularity originalFunctionRegularity, 
                                      int originalFunctionRegular, 
                                      int originalFunctionIndex,
                                      string latchingSwitchFunctionName, 
                                      bool pressMomentaryHoldLatching = false,
                                      string[] latchingSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Default)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), 
                latchingSwitchFunctionName, pressMomentaryHoldLatching, latchingSwitchFunctionLegends, originalFunctionLocation)
        {
        }


        public MomentaryToLatchSwitch(FunctionId originalFunctionId, 
                                      string latchingSwitchFunctionName, 
                                      bool pressMomentaryHoldLatching = false,
                                      string[] latchingSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Default)
        {
            Assigner assigner = Assigner.TheAssigner;

            _pressMomentaryHoldLatching = pressMomentaryHoldLatching;
            _passLegendsThrough = latchingSwitchFunctionLegends == null;
            // A null legends argument turns on pass-through, and "----" is only a placeholder
            // until Prepare runs.
            string[] legends = latchingSwitchFunctionLegends ?? EmptyLegends;

            string latchingSwitchControlName = latchingSwitchFunctionName + "MomentaryToLatchSwitchControl";

            _control = new MomentaryToLatchSwitchControl(latchingSwitchControlName,
                                                         originalFunctionId.Regularity,
                                                         originalFunctionId.Regular,
                                                         originalFunctionId.Index,
                                                         this);


            _function = new MomentaryToLatchSwitchFunction(latchingSwitchFunctionName,
                                                           originalFunctionId.Regularity,
                                                           originalFunctionId.Regular,
                                                           originalFunctionId.Index,
                                                           this,
                                                           legends);

            // Assigned last, because the control's callbacks use _function.
            assigner.AssignById(_control, originalFunctionId, originalFunctionLocation);

        }


        public bool PassLegendsThrough => _passLegendsThrough;

        public AssignerFunction LatchingAssignerFunction => _function;


        private OutputValidity ControlLastOutputValidity
        {
            get => _controlLastOutputValidity;
            set => _controlLastOutputValidity = value;
        }

        private LedValueEventArgs ControlLastDisplayValue
        {
            get => _controlLastDisplayValue;
            set => _controlLastDisplayValue = value;
        }

        /// <summary>
        /// ControlLastDisplayValue is null until the control has received a Display call, and
        /// no toggle is allowed before then. Toggling needs the
        /// last reported output validity to be On and the last LED status to be anything but Off.
        /// </summary>
        private bool CanToggleControl => ControlLastOutputValidity == OutputValidity.On && // control can accept down presses, and
                                         ControlLastDisplayValue != null && // an LED state has been reported, and
                                         !(ControlLastDisplayValue.LedStatus == LedStatus.Off); // the control isn't showing Off - ie it is showing either SLOW or FAST or SOLID

        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Displays are updated before the value is stored. Both happen on every call, so
            // CanToggleControl always sees the latest LED state.
            _function.SendToDisplays(ledValueEventArgs);
            ControlLastDisplayValue = ledValueEventArgs;
        }
    }
}
