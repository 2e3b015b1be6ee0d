using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// One big Control and two functions
    /// </summary>
    public class OnOffSwitches
    {
        private static readonly SeverityTraceSource DefaultLogger = new SeverityTraceSource("OnOffSwitches");

        /// <summary>
        /// The Function that corresponds to the On switch
        /// </summary>
        public AssignerFunction OnSwitchFunction => _onSwitchFunction;

        /// <summary>
        /// The Function that corresponds to the Off switch
        /// </summary>
        public AssignerFunction OffSwitchFunction => _offSwitchFunction;

        // If the caller doesn't pass either one - we will pass the base colour of the original control to both
        private bool PassBaseColourThroughToOnSwitch => _passBaseColourThroughToOnSwitch;

        private bool PassBaseColourThroughToOffSwitch => _passBaseColourThroughToOffSwitch;

        // If the callers don't pass in Legends, we will build ones for the new functions
        private bool CreateOnSwitchLegends => _createOnSwitchLegends;

        private bool CreateOffSwitchLegends => _createOffSwitchLegends;
        

        /// <summary>
        /// Before the first Display call nothing is known, and the switch counts as not On.
        /// </summary>
        private bool ControlIsOn => _controlLastDisplayValue != null && // We haven't initialised yet
                                    !(_controlLastDisplayValue.LedStatus == LedStatus.Off); // the control isn't showing Off - ie it is showing either SLOW or FAST or SOLID

        // Original function becomes a "Control" function
        private class OnOffSwitchesControl : AssignerControl
        {
            private readonly OnOffSwitches _handlerSet;

            /// <inheritdoc />
            public OnOffSwitchesControl(string name, AssignerRegularity regularity, int regular, int index, OnOffSwitches adaptor)
                : base(name, regularity, regular, index)
            {
                _handlerSet = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                if (!(e is LedValueEventArgs valueChanged))
                {
                    DefaultLogger.TraceEvent(TraceEventType.Error, 0, "OnOffSwitches.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }

                _handlerSet.ControlDisplayValueChanged(valueChanged);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Legends are rebuilt from the original's legends on every Prepare, before the
                // prepare data is copied. That is why passOnLegends is false below: passing them
                // would overwrite the rebuilt "On"/"Off" legends.
                _handlerSet.CreateLegends(e, false);

                HelperFunctions.PassOnPrepareData(e,
                                                  _handlerSet.OnSwitchFunction,
                                                  passOnLegends: false,
                                                  passOnBaseColour: _handlerSet.PassBaseColourThroughToOnSwitch,
                                                  passOnLegendColour: true,
                                                  passOnDisplayUnits: true);

                HelperFunctions.PassOnPrepareData(e,
                                                  _handlerSet.OffSwitchFunction,
                                                  passOnLegends: false,
                                                  passOnBaseColour: _handlerSet.PassBaseColourThroughToOffSwitch,
                                                  passOnLegendColour: true,
                                                  passOnDisplayUnits: true);
            }

           
        }

        private class OnOffSwitchesFunction : AssignerFunction
        {
            private readonly OnOffSwitches _handlerSet;
            private readonly bool _isOnSwitch;


            public OnOffSwitchesFunction(string functionToCreateName, 
                                         AssignerRegularity functionToCreateRegularity, 
                                         int functionToCreateRegular, 
                                         int functionToCreateIndex, 
                                         OnOffSwitches adaptor, 
                                         string[] legends,
                                         LedColourType baseColour,
                                         bool onOrOff)
                : base(functionToCreateName, 
                       functionToCreateRegularity, 
                       functionToCreateRegular, 
                       functionToCreateIndex, 
                       DisplayAs.SwitchMute, 
                       null, 
                       InputValidity.On,
                       OutputValidity.On,
                       DisplayUnits.EventNonNumeric,
                       baseColour,
                       true)
            {
                _handlerSet = adaptor;
                _isOnSwitch = onOrOff;
                // Until the first Prepare, a switch given no legends shows the "----" placeholder.
                AddLegends(legends ?? _emptyLegends);
            }

            private static readonly string[] _emptyLegends = {"----"};


            // Input - pass on all input to the original function (through the control)
            protected internal override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs switchValue))
                {
                    DefaultLogger.TraceEvent(TraceEventType.Error, 0, "OnOffSwitchesFunction.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                DefaultLogger.TraceEvent(TraceEventType.Verbose, 0, "{0} Adaptor function received input {1}", _isOnSwitch ? "SwitchOn" : "SwitchOff", switchValue.SwitchValue);

                // Only act when we get relevant signals directly (from the Pages Designer) - or when we wish to Toggle
                bool? switchOn;
                switch (switchValue.SwitchValue)
                {
                    // On these switches a MouseUp is treated as a full press and becomes this
                    // switch's own request. The On switch sends SwitchOn and the Off switch sends
                    // SwitchOff, so repeated presses never toggle.
                    case SwitchEventType.MouseUp:
                    case SwitchEventType.SwitchOn:
                        switchOn = _isOnSwitch;
                        break;
                    // An explicit SwitchOff is inverted relative to the switch. On the On switch
                    // it becomes SwitchOff, and on the Off switch it becomes SwitchOn.
                    case SwitchEventType.SwitchOff:
                        switchOn = !_isOnSwitch;
                        break;
                    // Any other event, including MouseDown, reaches the original unchanged.
                    default:
                        switchOn = null;
                        break;
                }

                // Pass it on if necessary
                if (switchOn == null)
                {
                    SendToControl(switchValue);
                }
                else
                {
                    // Create a new On or Off event for the original function
                    SendToControl(new SwitchValueEventArgs(switchOn.Value ? SwitchEventType.SwitchOn : SwitchEventType.SwitchOff, switchValue.SurfaceId));
                }
            }

            // Pass the switch value on to the original function through the control
            private void SendToControl(SwitchValueEventArgs switchValue)
            {
                DefaultLogger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchValue.SwitchValue);

                _handlerSet._control.Send(switchValue);
            }

        }
        

        private readonly OnOffSwitchesControl _control;

        private readonly AssignerFunction _onSwitchFunction;
        private readonly AssignerFunction _offSwitchFunction;
        private LedValueEventArgs _controlLastDisplayValue;

        private readonly bool _passBaseColourThroughToOnSwitch;
        private readonly bool _passBaseColourThroughToOffSwitch;
        private readonly bool _createOnSwitchLegends;
        private readonly bool _createOffSwitchLegends;


        // Overall Constructor has colour base options to allow On and Off Functions to have differently coloured backgrounds when On or Off
        public OnOffSwitches(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity,
            int originalFunctionRegular,
            int originalFunctionIndex,
            AssignerFunctionLocation originalFunctionLocation,
            string onSwitchFunctionName,
            string offSwitchFunctionName,
            string[] onSwitchFunctionLegends = null,
            string[] offSwitchFunctionLegends = null,
            LedColourType onSwitchBaseColour = LedColourType.Off,
            LedColourType offSwitchBaseColour = LedColourType.Off)
                : this(
                    new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                    onSwitchFunctionName,
                    offSwitchFunctionName,
                    onSwitchFunctionLegends,
                    offSwitchFunctionLegends,
                    onSwitchBaseColour,
                    offSwitchBaseColour,
                    originalFunctionLocation)
        {}

        // Overall Constructor has colour base options to allow On and Off Functions to have differently coloured backgrounds when On or Off
        public OnOffSwitches(
            FunctionId originalFunctionId,
            string onSwitchFunctionName,
            string offSwitchFunctionName,
            string[] onSwitchFunctionLegends = null,
            string[] offSwitchFunctionLegends = null,
            LedColourType onSwitchBaseColour = LedColourType.Off,
            LedColourType offSwitchBaseColour = LedColourType.Off,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Default)
        {
            // The control is named after the On function only.
            string onOffSwitchControlName = onSwitchFunctionName + ".OnOffSwitchesControl";

            _control = new OnOffSwitchesControl(onOffSwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);

            // A null legends array means that switch's legends are built from the original's
            // legends on each Prepare.
            _createOnSwitchLegends  = onSwitchFunctionLegends  == null;
            _createOffSwitchLegends = offSwitchFunctionLegends == null;

            // Use common legend function to give ourselves "Function" Legends
            _onSwitchFunction = new OnOffSwitchesFunction(onSwitchFunctionName, 
                                                          originalFunctionId.Regularity, 
                                                          originalFunctionId.Regular, 
                                                          originalFunctionId.Index,
                                                          this,
                                                          onSwitchFunctionLegends,
                                                          onSwitchBaseColour,
                                                          true);

            _offSwitchFunction = new OnOffSwitchesFunction(offSwitchFunctionName, 
                                                           originalFunctionId.Regularity,
                                                           originalFunctionId.Regular, 
                                                           originalFunctionId.Index, 
                                                           this,
                                                           offSwitchFunctionLegends,
                                                           offSwitchBaseColour,
                                                           false);

            // Are we passing the base colour on to the menu onto the button - or passing the supplied legend
            // colour setting to the legends.
            _passBaseColourThroughToOnSwitch  = onSwitchBaseColour  == LedColourType.Off;
            _passBaseColourThroughToOffSwitch = offSwitchBaseColour == LedColourType.Off;

            // Use the Assigner to assign all the functions and control before passing back to the PagesDesigner
            Assigner.TheAssigner.AssignById(_control, originalFunctionId, originalFunctionLocation);
        }
        

        // Function to process LED values
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            _controlLastDisplayValue = ledValueEventArgs;

            bool controlIsOn = ControlIsOn;

            // Each switch gets only the fixed On or Off values, never the original's flash
            // pattern. The two switches are always opposite to each other.
            OnSwitchFunction .SendToDisplays(controlIsOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            OffSwitchFunction.SendToDisplays(controlIsOn ? LedValueEventArgs.Off : LedValueEventArgs.On);
        }


        // Function to process Legends
        private void CreateLegends(PrepareEventArgs e, bool emptyLegends = true)
        {
            if (CreateOnSwitchLegends)
            {
                OnSwitchFunction .ReplaceLegends(BuildLegends(e.Legends, "On"),  emptyLegends);
            }

            if (CreateOffSwitchLegends)
            {
                OffSwitchFunction.ReplaceLegends(BuildLegends(e.Legends, "Off"), emptyLegends);
            }
        }

        /// <summary>
        /// Element 0 is kept as given and each legend gets a suffix. For example, {"MIC","Mic 1"}
        /// with "On" gives {"MIC","MIC On","Mic 1 On"}. A null or empty input gives just {"On"}.
        /// </summary>
        private string[] BuildLegends(string[] legends, string suffix)
        {
            string[] ret;

            if (legends == null || legends.Length == 0)
            {
                ret = new[] {suffix};
            }
            else
            {
                ret = new string[legends.Length+1];
                ret[0] = legends[0];

                string concat = " " + suffix;

                for (int i = 0; i < legends.Length; i++)
                {
                     ret[i+1] = legends[i]+concat;
                }
            }

            return ret;
        }

    }

}
