/*
 * Attaches a private control to an existing switch function and republishes what that control is
 * shown as a new LED function. The control's Prepare copies the switch's prepare data to the LED
 * function. Legends go with it only when the caller supplied none. The control's Display forwards
 * LED values through the parent to the LED function's displays. The LED function is output only,
 * and any input it receives is traced as an error. The constructor builds both private objects
 * before assigning the control, because both of the control's overrides reach parent.ledFunction.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Adapter to produce LED function and Switch Control from an input switch.
    /// Switch input is presented as-is to Led output.
    /// By default, keeps all legends supplied by input switch function.
    /// </summary>
    public class SwitchToLed
    {
        // ReSharper disable InconsistentNaming
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(
            "SwitchToLed");
        // ReSharper restore InconsistentNaming

        static readonly string[] FourDots = {"----"};
        private readonly SwitchToLedControl switchControl;
        private readonly SwitchToLedFunction ledFunction;
        /// <summary>
        /// This is true when the constructor got no legends. Prepare then copies the switch's
        /// legends onto the LED function; otherwise the supplied legends are kept.
        /// </summary>
        private bool passLegendsThrough;
        public bool PassLegendsThrough
        {
            get { return passLegendsThrough; } 
            private set { passLegendsThrough = value; }
        }

        // Create LED function and Switch Controls linked back to switch input.
        // LED output strings are taken from input switch, unless
        // legends are explicitly supplied.
        public SwitchToLed (
            FunctionId originalFunctionId, 
            String ledFunctionName, 
            String [] ledFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.ThisSlot)

        {
            var assigner = Assigner.TheAssigner;
            // adopt legends from input switch by default.
            PassLegendsThrough = ledFunctionLegends == null;
            // With no legends supplied, the LED function starts with a single placeholder legend
            // until prepare data passes the switch's real legends through.
            var legends = ledFunctionLegends ?? FourDots;
            var legendsControlName = ledFunctionName + ".SwitchControl";

            // The control and the LED function both take regularity, regular and index from the
            // original function id. Only their names differ, such as "Mute.SwitchControl" and
            // "Mute".
            switchControl = new SwitchToLedControl (
                name:        legendsControlName, 
                regularity:  originalFunctionId.Regularity, 
                regular:     originalFunctionId.Regular, 
                index:       originalFunctionId.Index,
                parent:      this);

            ledFunction = new SwitchToLedFunction (
                name:        ledFunctionName,
                regularity:  originalFunctionId.Regularity,
                regular:     originalFunctionId.Regular,
                index:       originalFunctionId.Index,
                legends:     legends
            );

            // Assignment is done last, so parent.ledFunction already exists for Prepare and
            // Display.
            assigner.AssignById (switchControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// This overload builds the FunctionId from its parts and defers everything else.
        /// </summary>
        public SwitchToLed (
            String originalFunctionName,
            AssignerRegularity originalFunctionRegularity,
            int originalFunctionRegular,
            int originalFunctionIndex,
            String ledFunctionName,
            String[] ledFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.ThisSlot)
            : this (
                new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                ledFunctionName,
                ledFunctionLegends,
                originalFunctionLocation
            )
        {}


        public AssignerFunction LedFunction => ledFunction;
        public FunctionId LedFunctionId => ledFunction.Id;

        /// <summary>
        /// The control calls this from Display to republish the switch's LED value unchanged.
        /// </summary>
        protected void ControlDisplayValueChanged (LedValueEventArgs ledValueEventArgs)
        {
            ledFunction.SendToDisplays (ledValueEventArgs);
        }

        // AssignerControl at the other end of the switch, i.e. we sit between originalFunction and led.
        private class SwitchToLedControl : AssignerControl
        {
            SwitchToLed parent;

            public SwitchToLedControl(string name, AssignerRegularity regularity, int regular, int index, SwitchToLed parent) : base(name, regularity, regular, index)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Regular is passed on, and validity is reset to undetermined rather than invalid.
            /// Legends follow only when PassLegendsThrough is set.
            /// </summary>
            public override void Prepare (PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(
                    from:            e,
                    to:              parent.ledFunction,
                    passOnLegends:   parent.PassLegendsThrough,
                    passOnRegular:   true,
                    setValidityToUndetermined: true,
                    setValidityToInvalid: false);
            }

            public override void Display (ValueEventArgs e)
            {
                // Only LED values are forwarded. Other value types are traced as errors and
                // dropped, leaving the LED unchanged.
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    parent.ControlDisplayValueChanged (ledValueEventArgs);
                }
                else
                {
                    s_trace.TraceEvent (
                        System.Diagnostics.TraceEventType.Error, 0,
                        "SwitchToLedControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(LedValueEventArgs));
                }
            }
        }

        // AssignerFunction to display led.
        private class SwitchToLedFunction : AssignerFunction
        {
            /// <summary>
            /// The base call fixes display as Led, no initial value, undetermined input, defined
            /// output, units U0 and no colour. The final flag is true.
            /// </summary>
            public SwitchToLedFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends) : base(name, regularity, regular, index, DisplayAs.Led, null, InputValidity.Undetermined, OutputValidity.Defined, DisplayUnits.U0, LedColourType.ColourNone, true)
            {
                // These are either the caller's legends or the placeholder. Prepare may later
                // replace them when PassLegendsThrough is true.
                AddLegends(legends);
            }

            /// <summary>
            /// The LED is driven only through SendToDisplays, so input here is logged and ignored.
            /// </summary>
            protected override internal void Input (ValueEventArgs e)
            {
                s_trace.TraceEvent (
                    System.Diagnostics.TraceEventType.Error,
                    "LED Function received input");
            }
        }
    }
}
