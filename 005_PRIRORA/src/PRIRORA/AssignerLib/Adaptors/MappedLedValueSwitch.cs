/*
 * Lets switches assigned to a new function show the original function's LED states translated
 * through a dictionary, with new legends if the caller gives them. The constructor builds a
 * control that stands in for the original function and a new function for switches to use, then
 * assigns the control by the original function's id. LED display updates and prepare data flow
 * from the original through the control into the new function. Switch input flows back from the
 * new function through the control unchanged. Both nested classes reach shared state through the
 * owning instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors

{
    /// <summary>
    /// Allows an Led Switch to have a different Led Status and Legends
    /// to the original function created.
    /// 
    /// MappedLedValueSwitch.MappedLedAssignerFunction
    /// 
    /// should be used as parameter for the Assigner.Assign function.
    /// 
    /// This object will then manage the events internally
    /// </summary>
    public class MappedLedValueSwitch
    {
        /// <summary>
        /// One static logger shared by both nested classes, so it only reports where in the adaptor
        /// an error happened.
        /// </summary>
        private static readonly SeverityTraceSource DefaultLogger = new SeverityTraceSource("MappedLedValueSwitch");

        /// <summary>
        /// Placeholder legend set used when the caller passes none, because the new function is
        /// always constructed with some legends.
        /// </summary>
        private static readonly string[] EmptyLegends = {"----"};

        // Need to convert from the On/Off values sent to/from switches to another assigner function's
        // values, and map the legends Passed through the PrepareEventArgs call.

        // Original function becomes a "Control" function
        protected class MappedLedValueSwitchControl : AssignerControl
        {
            private readonly MappedLedValueSwitch _handlerSet;

            /// <summary>
            /// The adaptor reference is kept so Display and Prepare can reach the new function and
            /// the mapping.
            /// </summary>
            public MappedLedValueSwitchControl(string name, AssignerRegularity regularity, int regular, int index, MappedLedValueSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                _handlerSet = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // Only LedValueEventArgs carry an LedStatus to map, so any other value is logged
                // as an error and dropped, and the new function's displays are not updated.
                if (!(e is LedValueEventArgs valueChanged))
                {
                    DefaultLogger.TraceEvent(TraceEventType.Error, 0, "MappedLedValueSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }

                _handlerSet.ControlDispayValueChanged(valueChanged);
            }

            /// <summary>
            /// Copies the original's prepare data to the new function; legends are copied only when
            /// the caller gave none, while base colour, legend colour and display units are always
            /// copied.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                // Pass on the OutputValid directly for the control so the UI can pass this to the Button
                HelperFunctions.PassOnPrepareData(e,
                                                  _handlerSet._function,
                                                  _handlerSet.PassLegendsThrough,
                                                  passOnBaseColour: true,
                                                  passOnLegendColour: true,
                                                  passOnDisplayUnits: true);
            }
        }

        // Function whose displays receive the LedValueEventArgs converted through the dictionary
        protected class MappedLedValueSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            private readonly MappedLedValueSwitch _handlerSet;

            // Use our Legend verification function to give ourselves "Function" Legends
            public MappedLedValueSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, MappedLedValueSwitch adaptor, string[] legends)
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

            // Input - not doing anything fancy - just pass it on
            protected internal override void Input(ValueEventArgs e)
            {
                // Unlike Display, input is not mapped: any ValueEventArgs is sent to the original
                // function through the control as received.
                DefaultLogger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);

                _handlerSet._control.Send(e);
            }
        }

        /// <summary>
        /// The control and function are created once in the constructor and hold each other only
        /// through this instance.
        /// </summary>
        private readonly MappedLedValueSwitchControl _control;
        private readonly MappedLedValueSwitchFunction _function;

        /// <summary>
        /// True exactly when the constructor received null legends.
        /// </summary>
        private readonly bool _passLegendsThrough;

        // LEDStatus-to-LedValueEventArgs mapping
        private readonly Dictionary<LedStatus, LedValueEventArgs> _mappingDictionary;

        /// <summary>
        /// Convenience overload that packs the four id parts into a FunctionId and delegates.
        /// </summary>
        public MappedLedValueSwitch(string originalFunctionName, 
                                    AssignerRegularity originalFunctionRegularity, 
                                    int originalFunctionRegular, 
                                    int originalFunctionIndex,
                                    string mappedLedSwitchFunctionName, 
                                    Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
                                    string[] mappedLedSwitchFunctionLegends = null,
                                    AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Default)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                                  mappedLedSwitchFunctionName,
                                  mappingDictionary,
                                  mappedLedSwitchFunctionLegends,
                                  originalFunctionLocation)
        {
        }

        public MappedLedValueSwitch(FunctionId originalFunctionId, 
                                    string mappedLedSwitchFunctionName, 
                                    Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
                                    string[] mappedLedSwitchFunctionLegends = null,
                                    AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Default)
        {
            Assigner assigner = Assigner.TheAssigner;

            _mappingDictionary = mappingDictionary;
            // Decided before legends are defaulted, because after defaulting the null case can no
            // longer be told apart.
            _passLegendsThrough = mappedLedSwitchFunctionLegends == null;

            string[] legends = mappedLedSwitchFunctionLegends ?? EmptyLegends;

            // The control name is derived from the new name, so "Mute" gives
            // "MuteMappedLedValueSwitchControl".
            string mappedLedSwitchControlName = mappedLedSwitchFunctionName + "MappedLedValueSwitchControl";

            // Both objects reuse the original's regularity, regular and index; only their names
            // differ.
            _control = new MappedLedValueSwitchControl(mappedLedSwitchControlName,
                                                       originalFunctionId.Regularity,
                                                       originalFunctionId.Regular,
                                                       originalFunctionId.Index,
                                                       this);

            _function = new MappedLedValueSwitchFunction(mappedLedSwitchFunctionName,
                                                         originalFunctionId.Regularity,
                                                         originalFunctionId.Regular,
                                                         originalFunctionId.Index,
                                                         this,
                                                         legends);

            // Done last, so both _control and _function already exist if the assignment leads to
            // Display or Prepare calls on the control, which dereference _function.
            assigner.AssignById(_control, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// If true, Legends won't have short legends stuck at the front.
        /// </summary>
        public bool PassLegendsThrough => _passLegendsThrough;

        /// <summary>
        /// The object callers pass on for assignment so switches use the mapped function.
        /// </summary>
        public AssignerFunction MappedLedAssignerFunction => _function;

        /// <summary>
        /// Example: with a dictionary mapping LedStatus.Off to an args object A, an Off report from
        /// the original sends A to displays, while a status with no entry sends the original args
        /// unchanged.
        /// </summary>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            if (_mappingDictionary.TryGetValue(ledValueEventArgs.LedStatus, out LedValueEventArgs mappedValue))
            {
                // The same dictionary instance is sent every time this status is reported.
                _function.SendToDisplays(mappedValue);
            }
            else
            {
                _function.SendToDisplays(ledValueEventArgs);
            }
        }
    }
}
