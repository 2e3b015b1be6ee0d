namespace PRIRORA.NorsaRo
{
    using System;
    using System.Diagnostics;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// Assigner function for Mouse Scroll
    /// </summary>
    public class MouseScrollAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MouseScrollAssignerFunction");
        private static readonly string[] Legends = new string[] { "Mous", "Mouse Scroll" };
        /// <summary>
        /// Initial value given to the base class: a scroll delta of zero.
        /// </summary>
        private static readonly ScrollValueEventArgs ScrollInputZero = new ScrollValueEventArgs(0);
        private readonly Action<PriroraDeviceMouseState> sendMouseStateAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseScrollAssignerFunction"/> class
        /// </summary>
        /// <param name="sendMouseStateAction">Action that sends the actual state to the device</param>
        public MouseScrollAssignerFunction(Action<PriroraDeviceMouseState> sendMouseStateAction)
            : base("MouseScrollAssignerFunction", AssignerRegularity.Once, 0, 0, DisplayAs.Scroller, ScrollInputZero, InputValidity.Scroll, OutputValidity.Scroll, DisplayUnits.Scroll, LedColourType.Off, true)
        {
            this.AddLegends(Legends);
            this.sendMouseStateAction = sendMouseStateAction;
        }

        /// <summary>
        /// React to input receiving data, send the hid packet to the device
        /// </summary>
        /// <param name="e">Data for the input event</param>
        protected override void Input(ValueEventArgs e)
        {
            // Non-scroll input is ignored without a trace, unlike the keyboard soft key.
            if (!(e is ScrollValueEventArgs deltaArgs))
            {
                return;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, $"Input deltaArgs = {deltaArgs.ScrollValue}");

            // Only the wheel is set; motion and buttons stay zero. The sbyte cast is unchecked, so
            // a value outside -128..127 wraps instead of being clamped: 130 becomes -126 and
            // reverses the scroll.
            var state = new PriroraDeviceMouseState(0, 0, 0, (sbyte)deltaArgs.ScrollValue);
            this.sendMouseStateAction.Invoke(state);
        }

        /// <inheritdoc/> 
        protected override void CollatePrepareData()
        {
            // Created lazily so the base collation always has scroll-specific prepare data to fill
            // in.
            if (this.PrepareData == null)
            {
                this.PrepareData = new ScrollPrepareEventArgs();
            }

            PriroraAssert.Assert(this.PrepareData is ScrollPrepareEventArgs, "MouseScrollAssignerFunction prepare data is null.");

            base.CollatePrepareData();
        }
    }
}
