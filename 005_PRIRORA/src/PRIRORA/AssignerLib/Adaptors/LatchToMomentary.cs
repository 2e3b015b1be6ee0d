/*
 * Lets a latching switch function be driven by a momentary press. A new function shares the
 * original's regularity, regular and index and sends its input through a private control assigned
 * to the original, while the original's LED display comes back unchanged. On each release it
 * forwards the release and then, if the press counted as a hold, an extra Off that unlatches the
 * original. With pressLatchHoldMomentary off, every release counts as a hold; with it on, only a
 * press held longer than MaxHoldThreshold does, so a quick tap leaves the original latched.
 * LatchToCancellableMomentarySwitch turns that mode on and joins a MomentaryIntercancelSet, so a
 * quick tap clears the other members' pending press times.
 */
namespace PRIRORA.AssignerLib.Adaptors
{
    using System;
    using System.Diagnostics;
    using NetworkTypes;
    using Severity;

    public class LatchToMomentarySwitch
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("LatchToMomentarySwitch");
        private static readonly string[] defaultFunctionLegends = { "----" };

        /// <summary>
        /// In milliseconds, because it is compared with differences of Environment.TickCount; a
        /// press held 400 ms counts as a hold, while one held 300 ms or less does not.
        /// </summary>
        internal const double MaxHoldThreshold = 300;

        private readonly LatchToMomentarySwitch.LatchToMomentarySwitchControl m_switchControl;
        /// <summary>
        /// Protected so that LatchToCancellableMomentarySwitch can register it with an intercancel
        /// set after construction.
        /// </summary>
        protected readonly LatchToMomentarySwitch.LatchToMomentarySwitchFunction m_switchFunction;

        /// <summary>
        /// Selects hold timing: when false, every release is followed by Off.
        /// </summary>
        private readonly bool pressLatchHoldMomentary;
        private readonly bool passLegendsThrough;

        /// <summary>
        /// Builds the FunctionId from its four parts and chains to the FunctionId overload.
        /// </summary>
        public LatchToMomentarySwitch(
                string originalFunctionName, 
                AssignerRegularity originalFunctionRegularity,
                int originalFunctionRegular,
                int originalFunctionIndex,
                string momentarySwitchFunctionName,
                bool pressLatchHoldMomentary = false,
                string[] momentarySwitchFunctionLegends = null,
                AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), momentarySwitchFunctionName, pressLatchHoldMomentary, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
        }

        /// <summary>
        /// Both the control and the function are built before the control is assigned to the
        /// original function.
        /// </summary>
        public LatchToMomentarySwitch(
                FunctionId originalFunctionId,
                string momentarySwitchFunctionName,
                bool pressLatchHoldMomentary = false,
                string[] momentarySwitchFunctionLegends = null,
                AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
        {
            Assigner assigner = Assigner.TheAssigner;
            this.pressLatchHoldMomentary = pressLatchHoldMomentary;

            // True only when no legends were passed; the function then uses the default legend.
            this.passLegendsThrough = momentarySwitchFunctionLegends == null;
            
            string[] legends = momentarySwitchFunctionLegends ?? defaultFunctionLegends;

            string controlName = momentarySwitchFunctionName + "LatchToMomentarySwitchControl";

            this.m_switchControl = new LatchToMomentarySwitchControl(
                controlName,
                originalFunctionId.Regularity,
                originalFunctionId.Regular,
                originalFunctionId.Index,
                this);

            this.m_switchFunction = new LatchToMomentarySwitchFunction(
                momentarySwitchFunctionName,
                originalFunctionId.Regularity,
                originalFunctionId.Regular,
                originalFunctionId.Index,
                this,
                legends);

            assigner.AssignById(this.m_switchControl, originalFunctionId, originalFunctionLocation);
        }

        public bool PassLegendsThrough => this.passLegendsThrough;

        public AssignerFunction MomentaryAssignerFunction => this.m_switchFunction;

        /// <summary>
        /// Called from the control's Display; it repeats the original's LED value unchanged on the
        /// momentary function's displays.
        /// </summary>
        protected void ControlDispayValueChanged(NetworkTypes.LedValueEventArgs ledValueEventArgs)
        {
            this.m_switchFunction.SendToDisplays(ledValueEventArgs);
        }

        /// <summary>
        /// Implemented by momentary functions so that a MomentaryIntercancelSet can make each one
        /// forget its pending press, after which its next release sends no Off.
        /// </summary>
        public interface ICancelsPendingMomentary
        {
            void CancelPendingMomentaryAction();
        }

        protected class LatchToMomentarySwitchControl : AssignerControl
        {
            private readonly LatchToMomentarySwitch m_adaptor;

            public LatchToMomentarySwitchControl(string name, AssignerRegularity regularity, int regular, int index, LatchToMomentarySwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.m_adaptor = adaptor;
            }

            public override void Display(NetworkTypes.ValueEventArgs e)
            {
                // A display value that is not an LED value is logged and dropped.
                if (!(e is NetworkTypes.LedValueEventArgs valueEventArgs))
                {
                    logger.TraceEvent(TraceEventType.Error, 0,  "LatchToMomentarySwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(NetworkTypes.LedValueEventArgs));
                    return;
                }

                this.m_adaptor.ControlDispayValueChanged(valueEventArgs);
            }

            public override void Prepare(NetworkTypes.PrepareEventArgs e)
            {
                // Each prepare from the original function is forwarded to the momentary function
                // with the legend pass-through flag.
                HelperFunctions.PassOnPrepareData(e, this.m_adaptor.m_switchFunction, this.m_adaptor.PassLegendsThrough, true, true, true);
            }
        }

        protected class LatchToMomentarySwitchFunction : AssignerFunction, LatchToMomentarySwitch.ICancelsPendingMomentary
        {
            public const int ShortLegendLength = 4;

            /// <summary>
            /// Environment.TickCount at the last Press, recorded only in hold mode; null after a
            /// release, after any other switch value, or after a cancel from the set.
            /// </summary>
            private int? pressTickCount;
            private readonly LatchToMomentarySwitch m_adaptor;
            /// <summary>
            /// Null unless RegisterWithMomentaryIntercancelSet was called, in which case a quick
            /// tap cancels through it.
            /// </summary>
            private MomentaryIntercancelSet momentaryIntercancelSet;

            public LatchToMomentarySwitchFunction(
                              string functionToCreateName,
                              AssignerRegularity functionToCreateRegularity,
                              int functionToCreateRegular,
                              int functionToCreateIndex,
                              LatchToMomentarySwitch adaptor,
                              string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.LED, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Normalised, LedColourType.Default, true)
            {
                this.m_adaptor = adaptor;
                AddLegends(legends);
            }

            /// <summary>
            /// Press and Release are forwarded as they come; a Release may add an Off after it, and
            /// input that is not a switch value is logged and dropped.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs switchValueEventArgs))
                {
                    logger.TraceEvent(TraceEventType.Error, 0,  "LatchToMomentarySwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                logger.TraceEvent(TraceEventType.Verbose, 0,  "Adaptor function received input {0}", switchValueEventArgs.SwitchValue);

                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Press:
                        if (this.m_adaptor.pressLatchHoldMomentary)
                        {
                            // Recorded before the press is forwarded, so the hold time starts at
                            // this press.
                            this.pressTickCount = Environment.TickCount;
                        }
                        this.SendToControl(switchValueEventArgs);
                        break;
                    case SwitchEventType.Release:
                        // The release is forwarded before any Off, so the original function sees
                        // the release first.
                        this.SendToControl(switchValueEventArgs);
                        // Starts true, so outside hold mode every release is followed by Off.
                        bool held = true;
                        if (this.m_adaptor.pressLatchHoldMomentary)
                        {
                            if (this.pressTickCount != null)
                            {
                                // Example: press at tick 1000 and release at 1200 give 200, which
                                // is not above 300, so no Off is sent; a release at 1400 gives
                                // 400, which is a hold.
                                double? heldTime = Environment.TickCount - this.pressTickCount;
                                held = heldTime > MaxHoldThreshold;

                                if (!held)
                                {
                                    //Cancel pending momentary releases
                                    this.momentaryIntercancelSet?.CancelPendingMomentaryReleases();
                                }
                            }
                            else
                            {
                                // No press time means no press was recorded since the last reset,
                                // or another switch's quick tap cleared it, so no Off is sent.
                                held = false;
                            }
                        }

                        if (held)
                        {
                            var offMessage = new SwitchValueEventArgs(SwitchEventType.Off, switchValueEventArgs.SurfaceId);
                            this.SendToControl(offMessage);
                        }

                        // Cleared so the next release cannot reuse this press time.
                        this.pressTickCount = null;
                        break;
                    default:
                        // Any other switch value also clears the pending press, so a later release
                        // in hold mode sends no Off.
                        this.pressTickCount = null;
                        this.SendToControl(switchValueEventArgs);
                        break;
                }
            }

            private void SendToControl(NetworkTypes.SwitchValueEventArgs e)
            {
                logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e.SwitchValue);
                this.m_adaptor.m_switchControl.Send(e);
            }

            /// <summary>
            /// Clearing the press time is all a cancel does; the release still reaches the
            /// original, but without the Off.
            /// </summary>
            public void CancelPendingMomentaryAction()
            {
                this.pressTickCount = null;
            }

            /// <summary>
            /// Stores the set for this function's own quick taps and adds this function to it, so
            /// taps on other members can cancel this one.
            /// </summary>
            public void RegisterWithMomentaryIntercancelSet(MomentaryIntercancelSet momentaryIntercancelSet)
            {
                this.momentaryIntercancelSet = momentaryIntercancelSet;
                this.momentaryIntercancelSet.RegisterFunction(this);
            }
        }
    }

    /// <summary>
    /// Always uses hold mode, and puts its momentary function into the given intercancel set.
    /// </summary>
    public class LatchToCancellableMomentarySwitch : LatchToMomentarySwitch
    {
        public LatchToCancellableMomentarySwitch(
                            string originalFunctionName,
                            AssignerRegularity originalFunctionRegularity,
                            int originalFunctionRegular,
                            int originalFunctionIndex,
                            string momentarySwitchFunctionName,
                            MomentaryIntercancelSet momentaryIntercancelSet,
                            string[] momentarySwitchFunctionLegends = null,
                AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), momentarySwitchFunctionName, momentaryIntercancelSet, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
        }

        public LatchToCancellableMomentarySwitch(
                            FunctionId originalFunctionId,
                            string momentarySwitchFunctionName,
                            MomentaryIntercancelSet momentaryIntercancelSet,
                            string[] momentarySwitchFunctionLegends = null,
                            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
            : base(originalFunctionId, momentarySwitchFunctionName, true, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
            // Runs after the base constructor, so the control is already assigned when the
            // function joins the set.
            this.m_switchFunction.RegisterWithMomentaryIntercancelSet(momentaryIntercancelSet);
        }
    }
}
