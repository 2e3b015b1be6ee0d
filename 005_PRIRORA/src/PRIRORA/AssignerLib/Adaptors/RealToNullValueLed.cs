/*
 * Watches a numeric function through an EventAssignerControl and drives a separate LED function
 * that shows only on or off. When prepare data changes, the control's handler copies it to the LED
 * function without legends and keeps it for later. When a display value arrives, the handler
 * passes that stored prepare data and the incoming value to the caller's delegate. A true result
 * sends the on value to the LED displays and false sends the off value. Prepare data must arrive
 * before any display value; if it has not, an error is traced and the LED is sent off.
 */
using System;
using PRIRORA.NetworkTypes;


namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    ///	Takes in a numeric signal and	controls a LED Function according to a supplied delegate
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class RealToNullValueLed
    {
        // ReSharper disable InconsistentNaming
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(
            "RealToNullValueLed", System.Diagnostics.SourceLevels.Warning);
        // ReSharper restore InconsistentNaming

        public FunctionId LedFunctionId => ledFunction.Id;
        public ControlId ControlId => adaptorControl.Id;

        /// <summary>
        /// Returns true when the LED should be lit. It gets the most recent prepare args together
        /// with the current display value.
        /// </summary>
        public delegate bool ValueIsAtNullPointDelegate( PrepareEventArgs prepareArgs, ValueEventArgs valueArgs );

        private readonly ReadonlyLedAssignerFunction ledFunction;
        private readonly EventAssignerControl adaptorControl;
        private readonly LedValueEventArgs onLedValueEventArgs;
        private readonly LedValueEventArgs offLedValueEventArgs;
        /// <summary>
        /// Stays null until the first PrepareChanged event. DeployFunction reads it to decide
        /// whether the delegate can be called.
        /// </summary>
        private PrepareEventArgs previousPrepareEventArgs;
        private readonly ValueIsAtNullPointDelegate valueIsAtNullPointDelegate;

        /// <summary>
        /// Both ids share the same regularity, regular and index and differ only in name. This
        /// chains to the FunctionId overload, which also assigns the control to the real function.
        /// </summary>
        public RealToNullValueLed(
            ValueIsAtNullPointDelegate valueIsAtNullPointDelegate,
            string realFunctionName,
            AssignerRegularity realFunctionRegularity,
            int realFunctionRegular,
            int realFunctionIndex,
            string ledFunctionName,
            string[] ledFunctionLegends,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.ThisSlot)
            : this(
                    valueIsAtNullPointDelegate,
                    new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
                    new FunctionId(ledFunctionName, realFunctionRegularity,realFunctionRegular,realFunctionIndex),
                    ledFunctionLegends, onLedValue, offLedValue, realFunctionLocation)
        {}

        /// <summary>
        /// The control id is the LED name plus "RealToLedCon", with the LED id's regularity,
        /// regular and index. For example, LED name "Gain" gives control name "GainRealToLedCon".
        /// realFunctionLocation is not passed down the chain and is used only in the assignment
        /// below.
        /// </summary>
        public RealToNullValueLed(
            ValueIsAtNullPointDelegate valueIsAtNullPointDelegate,
            FunctionId realFunctionId,
            FunctionId ledFunctionId,
            string[] ledFunctionLegends,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.ThisSlot)
            : this(
                valueIsAtNullPointDelegate,
                new ControlId(ledFunctionId.Name + "RealToLedCon",ledFunctionId.Regularity,ledFunctionId.Regular,ledFunctionId.Index),
                ledFunctionId,
                ledFunctionLegends,
                onLedValue,
                offLedValue)
        {
            // This runs after the chained constructor has created adaptorControl and attached its
            // handlers. So the control can already react to events when it is linked to the real
            // function.
            Assigner.TheAssigner.AssignById (adaptorControl, realFunctionId, realFunctionLocation);
        }

        /// <summary>
        /// This overload creates the LED function and the control but never assigns the control;
        /// the caller must do that.
        /// </summary>
        public RealToNullValueLed(
            ValueIsAtNullPointDelegate valueIsAtNullPointDelegate,
            ControlId realControlId,
            FunctionId ledFunctionId,
            string[] ledFunctionLegends,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null)
        {
            this.valueIsAtNullPointDelegate = valueIsAtNullPointDelegate;
            // A null on or off argument falls back to the shared LedValueEventArgs.On or Off
            // value.
            onLedValueEventArgs = onLedValue ?? LedValueEventArgs.On;
            offLedValueEventArgs = offLedValue ?? LedValueEventArgs.Off;

            ledFunction = new ReadonlyLedAssignerFunction(ledFunctionId, LedStatus.LedOn, ledFunctionLegends);
            adaptorControl = new EventAssignerControl(realControlId);

            // ReSharper disable AccessToModifiedClosure
            adaptorControl.PrepareChanged += SaveConfig;
            adaptorControl.DisplayChanged += DeployFunction;
        }

        /// <summary>
        /// Legends are not passed on, so the LED keeps the legends given at construction. Regular
        /// is copied, and validity is set to undetermined rather than invalid.
        /// </summary>
        void SaveConfig (object sender, PrepareEventArgs e)
        {
            HelperFunctions.PassOnPrepareData (
                from:                     e,
                to:                       this.ledFunction,
                passOnLegends:            false,
                passOnRegular:            true,
                setValidityToUndetermined: true,
                setValidityToInvalid:     false);

            previousPrepareEventArgs = e;

            // When the source's output is not Defined, the LED is forced off at once instead of
            // waiting for a display value.
            if (e.OutputValid != OutputValidity.Defined)
            {
                ledFunction.SendLedValueToDisplays (offLedValueEventArgs);
            }
        }

        void DeployFunction (object sender, ValueEventArgs e)
        {
            bool valueIsAtNullPoint;
            // A display value that arrives before any prepare data cannot be judged by the
            // delegate, so the LED is treated as not at the null point.
            if (previousPrepareEventArgs == null)
            {
                s_trace.TraceEvent (
                    System.Diagnostics.TraceEventType.Error,
                    "Display called, but no prepare data available");
                valueIsAtNullPoint = false;
            }
            else
            {
                valueIsAtNullPoint = valueIsAtNullPointDelegate (previousPrepareEventArgs, e);
            }

            ledFunction.SendLedValueToDisplays (valueIsAtNullPoint
                ? onLedValueEventArgs
                : offLedValueEventArgs);
        }
    }
}
