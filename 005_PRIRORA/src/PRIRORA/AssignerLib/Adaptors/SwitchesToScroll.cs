/*
 * Turns scroll input into switch presses on one or two existing switch functions. ScrollFunction
 * receives ScrollValueEventArgs and, by the sign of the value, fires press-and-release pairs
 * through the up or down SwitchControl. Either switch id may be null: the other then supplies the
 * ids, and the missing side's control is assigned to the assigner's NoFunction. Each control's
 * Prepare stores its args and calls UpdateScrollFunctionPrepareData. That method recomputes the
 * scroll function's input validity, copies the base colour when that control is the colour source,
 * and re-prepares. An optional rate limit cuts each accepted scroll event to a single press.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class SwitchesToScroll
    {
        // ReSharper disable InconsistentNaming
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(
            "SwitchesToScroll");
        // ReSharper restore InconsistentNaming

        readonly SwitchControl upControl;
        readonly SwitchControl downControl;
        readonly ScrollFunction scrollFunction;
        /// <summary>
        /// This is the control whose prepare base colour is copied to the scroll function. It stays
        /// null when a fixed baseColour is supplied, so no control ever matches it.
        /// </summary>
        readonly SwitchControl baseColourSource;

        public SwitchesToScroll (
            FunctionId                      upOriginalSwitchFunctionId,
            FunctionId                      downOriginalSwitchFunctionId,
            String                          scrollFunctionName,
            String[]                        scrollFunctionLegends,
            AssignerFunctionLocation        upOriginalSwitchFunctionLocation   = AssignerFunctionLocation.ThisSlot,
            AssignerFunctionLocation        downOriginalSwitchFunctionLocation = AssignerFunctionLocation.ThisSlot,
            LedColourType?                  baseColour                         = null,
            ulong                           scrollRateLimitThresholdMs = 0)
        {
            // At least one of the two ids must be non-null, because each side falls back to the
            // other for regularity, regular and index.
            var upSourceFunctionId = upOriginalSwitchFunctionId ?? downOriginalSwitchFunctionId;
            var downSourceFunctionId = downOriginalSwitchFunctionId ?? upOriginalSwitchFunctionId;

            upControl = new SwitchControl (
                name:       scrollFunctionName + ".UpSwitchControl",
                regularity: upSourceFunctionId.Regularity,
                regular:    upSourceFunctionId.Regular,
                index:      upSourceFunctionId.Index,
                adaptor:    this);
            
            downControl = new SwitchControl (
                name:       scrollFunctionName + ".DownSwitchControl",
                regularity: downSourceFunctionId.Regularity,
                regular:    downSourceFunctionId.Regular,
                index:      downSourceFunctionId.Index,
                adaptor:    this);

            if (baseColour == null)
            {
                // The up switch supplies the colour when it exists, otherwise the down switch.
                baseColourSource = (upOriginalSwitchFunctionId != null) ? upControl: downControl;
            }
            // else leave null.  

            var sampleFunctionId = upOriginalSwitchFunctionId ?? downOriginalSwitchFunctionId;
            // The scroll function takes its regularity, regular and index from the up id when
            // present, otherwise from the down id.
            scrollFunction = new ScrollFunction (
                name:                        scrollFunctionName,
                regularity:                  sampleFunctionId.Regularity,
                regular:                     sampleFunctionId.Regular,
                index:                       sampleFunctionId.Index,
                adaptor:                     this,
                legends:                     scrollFunctionLegends,
                initialBaseColour:           baseColour ?? LedColourType.ColourNone,
                switchPressLimitThresholdMs: scrollRateLimitThresholdMs);

            // This is called before either control is assigned, so neither has prepare args yet.
            // Validity starts as Undetermined.
            UpdateScrollFunctionPrepareData();

            var assigner = Assigner.TheAssigner;
            if (upOriginalSwitchFunctionId != null)
            {
                assigner.AssignById (upControl, upOriginalSwitchFunctionId, upOriginalSwitchFunctionLocation);
            }
            else
            {
                // A missing side is still assigned, but to NoFunction, so the control is never
                // left unassigned.
                assigner.Assign (upControl, assigner.NoFunction);
            }

            if (downOriginalSwitchFunctionId != null)
            {
                assigner.AssignById (downControl, downOriginalSwitchFunctionId, downOriginalSwitchFunctionLocation);
            }
            else
            {
                assigner.Assign (downControl, assigner.NoFunction);
            }
        }
 
        /// <summary>
        /// Prepare compares against this to decide whether its base colour should be applied.
        /// </summary>
        SwitchControl UseBaseColourFrom => baseColourSource;  // implement property in case we want to do fancy stuff later.

        public AssignerFunction ScrollAssignerFunction => scrollFunction;
        public FunctionId ScrollFunctionId => scrollFunction.Id;

        /// <summary>
        /// Input validity is Defined if either switch reports Defined input. For example, up
        /// Defined and down still unprepared gives Defined, while neither gives Undetermined. A
        /// null baseColour leaves the current colour as it is.
        /// </summary>
        public void UpdateScrollFunctionPrepareData(LedColourType? baseColour = null)
        {
            if (baseColour != null)
            {
                scrollFunction.SetBaseColour((LedColourType) baseColour, false);
            }
            scrollFunction.SetInputValidity (
                (upControl.SwitchInputValid || downControl.SwitchInputValid) ?
                    InputValidity.Defined :
                    InputValidity.Undetermined,
                false);

            // This re-sends the recomputed prepare data so downstream surfaces see the new
            // validity or colour.
            scrollFunction.PrepareAgain();
        }

        /// <summary>
        /// Control for switch function, not used directly.
        /// </summary>
        protected class SwitchControl : AssignerControl
        {
            SwitchesToScroll adaptor;
            PrepareEventArgs prepareEventArgs;
            public SwitchControl (string name, AssignerRegularity regularity, int regular, int index, SwitchesToScroll adaptor)
                : base (name, regularity, regular, index)
            {
                this.adaptor = adaptor;
            }

            /// <summary>
            /// This is false until this control's Prepare has run.
            /// </summary>
            public bool SwitchInputValid => prepareEventArgs?.InputValid == InputValidity.Defined;
            public LedColourType SwitchBaseColour => prepareEventArgs?.BaseColour ?? LedColourType.ColourNone;

            /// <summary>
            /// Display values from the original switch are ignored; only prepare data matters here.
            /// </summary>
            public override void Display (ValueEventArgs e)
            {
                // don't care
            }

            /// <summary>
            /// The args are stored before updating, because UpdateScrollFunctionPrepareData reads
            /// SwitchInputValid from both controls.
            /// </summary>
            public override void Prepare (PrepareEventArgs e)
            {
                this.prepareEventArgs = e;
                adaptor.UpdateScrollFunctionPrepareData(
                    adaptor.UseBaseColourFrom == this ? 
                        (LedColourType?)e.BaseColour : 
                        null) ;
            }

            /// <summary>
            /// A scroll step is simulated as a press immediately followed by a release, both
            /// carrying the originating surface id.
            /// </summary>
            public void TriggerScrollAction(short surfaceId)
            {
                Send (new SwitchValueEventArgs (SwitchEventType.SwitchPressed, surfaceId));
                Send (new SwitchValueEventArgs (SwitchEventType.SwitchReleased, surfaceId));
            }
        }

        protected class ScrollFunction : AssignerFunction
        {
            SwitchesToScroll adaptor;
            private readonly ulong switchPressRateLimitThreshholdMs;
            private readonly bool rateLimiting = false;
            /// <summary>
            /// This starts at zero, so the first scroll is accepted once the tick count exceeds the
            /// threshold.
            /// </summary>
            private ulong lastSwitchPressMs;

            public ScrollFunction (string name, AssignerRegularity regularity, int regular, int index,
                SwitchesToScroll adaptor, string[] legends, LedColourType initialBaseColour, ulong switchPressLimitThresholdMs)
                : base (
                    name:        name,
                    regularity:  regularity,
                    regular:     regular,
                    index:       index,
                    displayAs:   DisplayAs.Scroll,
                    initialValue: null,
                    inputValid:  InputValidity.Defined,
                    outputValid: OutputValidity.Undetermined,
                    displayUnits: DisplayUnits.U0,
                    baseColour:  initialBaseColour,
                    addFunction: true)
            {
                this.adaptor = adaptor;
                AddLegends (legends);

                // A zero threshold leaves rateLimiting false, so every scroll step is sent.
                if (switchPressLimitThresholdMs > 0)
                {
                    rateLimiting = true;
                    this.switchPressRateLimitThreshholdMs = switchPressLimitThresholdMs;
                }
            }

            protected override internal void Input (ValueEventArgs inputValueEventArgs)
            {
                var inputScrollValue = inputValueEventArgs as ScrollValueEventArgs;
                if (inputScrollValue != null)
                {
                    var scrollValue = inputScrollValue.ScrollValue;
                    var scrollSize = Math.Abs (scrollValue);
                    // A positive value uses the up switch; zero or negative uses the down switch.
                    var switchControl = scrollValue > 0 ? adaptor.upControl : adaptor.downControl;

                    // With rate limiting, the scroll magnitude is ignored and at most one press
                    // pair fires per threshold. For example, with threshold 100, events at 1000,
                    // 1050 and 1120 ms fire, skip and fire, since 50 is not greater than 100 but
                    // 120 is.
                    if (rateLimiting)
                    {
                        var tickCount64 = EnvironmentEx.TickCount64;
                        if (tickCount64 - lastSwitchPressMs > switchPressRateLimitThreshholdMs)
                        {
                            switchControl.TriggerScrollAction (inputScrollValue.SurfaceId);
                            lastSwitchPressMs = tickCount64;
                        }
                    }
                    else
                    {
                        // Without rate limiting, each unit of magnitude fires one pair. A value of
                        // -3 gives three down presses, and 0 gives none.
                        for (var scroll = 0; scroll < scrollSize; scroll++)
                        {
                            switchControl.TriggerScrollAction (inputScrollValue.SurfaceId);
                        }
                    }
                }
                else if (!(inputValueEventArgs is TouchValueEventArgs))
                {
                    // Touch values are dropped silently. Any other non-scroll value, including
                    // null, is traced as an error.
                    s_trace.TraceEvent (
                        System.Diagnostics.TraceEventType.Error,
                        "ScrollFunction.Input requires scroll value but got " + inputValueEventArgs?.GetType());
                }
            }

            /// <summary>
            /// PrepareData is replaced by a ScrollPrepareEventArgs when it is not one already,
            /// before the base class collates into it.
            /// </summary>
            protected override void CollatePrepareData ()
            {
                if (!(PrepareData is ScrollPrepareEventArgs))
                {
                    PrepareData = new ScrollPrepareEventArgs();
                }
                base.CollatePrepareData();
            }
        }
    }
}
