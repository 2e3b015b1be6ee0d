/*
 * Wraps an existing switch function so that a press arriving too soon after the previous press is
 * dropped. The constructor builds a private control and a new function, both with the original
 * function's regularity, regular and index, and assigns the control to the original function.
 * Input to the new function is filtered and then sent on through the control, while the original's
 * LED display and prepare data come back through the control to the new function. The filter keeps
 * one piece of state, the tick of the last press, which it compares with the threshold given at
 * construction.
 */
namespace PRIRORA.AssignerLib.Adaptors
{
    using System;
    using System.Diagnostics;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    public partial class DoublePressRejectSwitch
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DoublePressRejectSwitch");
        /// <summary>
        /// Legend used for the new function when the caller passes none.
        /// </summary>
        private static readonly string[] defaultFunctionLegends = { "----" };

        private readonly DoublePressRejectSwitch.RejectSwitchFunction rejectSwitchFunction;
        private readonly DoublePressRejectSwitch.RejectSwitchControl rejectSwitchControl;
        /// <summary>
        /// True only when the caller passed no legends, in which case the new function gets the
        /// default legend and this flag is handed to the prepare helper.
        /// </summary>
        private readonly bool passLegendsThrough;

        /// <summary>
        /// The control and the function are both built before AssignById runs, so if the assigner
        /// calls back into Display or Prepare during assignment, rejectSwitchFunction is already
        /// set.
        /// </summary>
        public DoublePressRejectSwitch(NetworkTypes.FunctionId originalFunctionId, string rejectSwitchFunctionName, ulong secondPressRejectThresholdMs, string[] rejectSwitchFunctionLegends = null, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
        {
            this.passLegendsThrough = rejectSwitchFunctionLegends == null;

            string[] legends = rejectSwitchFunctionLegends ?? defaultFunctionLegends;

            string controlName = rejectSwitchFunctionName + "RejectSwitchControl";

            this.rejectSwitchControl = new RejectSwitchControl(
                controlName,
                originalFunctionId.Regularity,
                originalFunctionId.Regular,
                originalFunctionId.Index,

                this);

            this.rejectSwitchFunction = new RejectSwitchFunction(
                new NetworkTypes.FunctionId(rejectSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index),
                this,
                secondPressRejectThresholdMs,
                null,
                LedColourType.Default,
                legends);

            Assigner.TheAssigner.AssignById(this.rejectSwitchControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Id of the filtering function: rejectSwitchFunctionName with the original function's
        /// regularity, regular and index.
        /// </summary>
        public NetworkTypes.FunctionId SwitchFunctionId => this.rejectSwitchFunction.Id;

        public bool PassLegendsThrough => this.passLegendsThrough;

        /// <summary>
        /// Called from the control's Display, so the original function's LED state is repeated
        /// unchanged on the filtering function's displays.
        /// </summary>
        protected void ControlDisplayValueChanged(NetworkTypes.LedValueEventArgs ledValueEventArgs)
        {
            this.rejectSwitchFunction.SendToDisplays(ledValueEventArgs);
        }

        /// <summary>
        /// Assigned to the original function; Send on it drives the original, and Display and
        /// Prepare carry the original's output back to the adaptor.
        /// </summary>
        private class RejectSwitchControl : AssignerControl
        {
            protected readonly DoublePressRejectSwitch m_adaptor;

            public RejectSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DoublePressRejectSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.m_adaptor = adaptor;
            }

            public override void Display(NetworkTypes.ValueEventArgs e)
            {
                // A display value that is not an LED value is logged and dropped, and the
                // filtering function's displays are left as they were.
                if (!(e is NetworkTypes.LedValueEventArgs valueEventArgs))
                {
                    logger.TraceEvent(TraceEventType.Error, 0, "DoublePressRejectSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(NetworkTypes.LedValueEventArgs));
                    return;
                }

                this.m_adaptor.ControlDisplayValueChanged(valueEventArgs);
            }

            public override void Prepare(NetworkTypes.PrepareEventArgs e)
            {
                // Each prepare from the original function is forwarded to the filtering function,
                // together with the adaptor's legend pass-through flag.
                HelperFunctions.PassOnPrepareData(e, this.m_adaptor.rejectSwitchFunction, this.m_adaptor.PassLegendsThrough, true, true, true);
            }
        }

        private partial class RejectSwitchFunction : AssignerFunction
        {
            private readonly ulong secondPressRejectThresholdMs;
            /// <summary>
            /// Tick of the most recent press, whether it was accepted or rejected; it stays at zero
            /// until the first press.
            /// </summary>
            private ulong lastPressTicks;
            private readonly DoublePressRejectSwitch m_adaptor;

            /// <summary>
            /// Only Press events are timed; other switch values go straight to the control, and
            /// input that is not a switch value is logged and dropped.
            /// </summary>
            protected internal override void Input(NetworkTypes.ValueEventArgs e)
            {
                if (e is NetworkTypes.SwitchValueEventArgs switchValueEventArgs)
                {
                    if (switchValueEventArgs.SwitchValue == NetworkTypes.SwitchEventType.Press)
                    {
                        // check for presses too close together
                        ulong t = EnvironmentEx.TickCount64;
                        // If the clock value is ever below lastPressTicks, the subtraction wraps
                        // to a very large number rather than throwing, so that press is accepted.
                        unchecked
                        {
                            ulong timeSinceLastPing = t - this.lastPressTicks;

                            // With a 500 ms threshold, a press 300 ms after the last gives 300 <
                            // 500 and is rejected, and a press 600 ms after it is sent on.
                            if (timeSinceLastPing < this.secondPressRejectThresholdMs)
                            {
                                //too close together, reject this event
                                logger.TraceEvent(TraceEventType.Verbose, 0, "DoublePressRejectSwitch.Function.Input rejecting a Press event {0} ticks after first Press",timeSinceLastPing);
                            }
                            else
                            {
                                logger.TraceEvent(TraceEventType.Verbose, 0, "DoublePressRejectSwitch.Function.Input sending {0} to underlying function via control", switchValueEventArgs);
                                //pass this message onto the switch
                                this.m_adaptor.rejectSwitchControl.Send(switchValueEventArgs);
                            }
                        }

                        // Updated for rejected presses too, so presses at 0, 300 and 700 ms with a
                        // 500 ms threshold are measured 300 and 400 apart, and both later ones are
                        // rejected.
                        this.lastPressTicks = t;
                    }
                    else
                    {
                        // Release and other switch values are forwarded without timing and do not
                        // change lastPressTicks.
                        this.m_adaptor.rejectSwitchControl.Send(switchValueEventArgs);
                    }
                }
                else
                {
                    // Input that is not a switch value is dropped after logging.
                    logger.TraceEvent(TraceEventType.Error, 0, "DoublePressRejectSwitch.Function.Input received incorrect input type {0}", e.GetType());
                }
            }
        }
    }
}
