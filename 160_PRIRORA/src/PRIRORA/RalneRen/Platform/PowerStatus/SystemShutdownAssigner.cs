using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.SystemStartSequencerClientLib;

namespace PRIRORA.RalneRen.Platform.PowerStatus
{
    /// <summary>
    /// Handles requests to power down the app or system.
    /// </summary>
    public class SystemShutdownAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Sent to the displays when a shutdown is requested, so the LED shows a red heartbeat
        /// while the system goes down.
        /// </summary>
        private readonly LedValueEventArgs indicateOnEventArgs =
            LedValueEventArgs.Create(LedStatus.Heartbeat, LedColourType.Red);

        /// <summary>
        /// Initiates a new instance of an assigner for application shut down requets.
        /// </summary>
        /// <param name="name">Function name.</param>
        /// <param name="regularity">Function regularity.</param>
        /// <param name="regular">Function regular number.</param>
        /// <param name="index">Function index.</param>
        public SystemShutdownAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.Led, null, InputValidity.InvalidStateful,
                   OutputValidity.Stateful, DisplayUnits.Blank, LedColourType.None, true)
        {
        }

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("SystemShutdownAssignerFunction", SourceLevels.Information);

        /// <summary>
        /// Handle input events
        /// </summary>
        /// <param name="e">Input value</param>
        protected override void Input(ValueEventArgs e)
        {
            // Only switch events can trigger a shutdown; any other value type is ignored.
            if (!(e is SwitchValueEventArgs switchValue))
            {
                return;
            }

            // Both a short and a long press request shutdown; a release does nothing.
            if (switchValue.SwitchValue == SwitchEventType.Press ||
                switchValue.SwitchValue == SwitchEventType.LongPress)
            {
                RequestShutdown();
            }
        }

        private void RequestShutdown()
        {
            SendToDisplays(indicateOnEventArgs);
            // Input is made invalid at once so further presses cannot issue a second shutdown
            // request while the first is in progress.
            SetInputValidity(InputValidity.InvalidStateless, true);

            trace.TraceEvent(TraceEventType.Information, 0,
                "Received input. Requesting exit and shutdown.");
            // Ask the start sequencer to exit and shut down. If that fails, power off directly.
            if (!SystemStartSequencerClient.Instance.RequestExitAndShutdown())
            {
                // Falls back to a direct power off only when the start sequencer reports failure;
                // on success the sequencer carries out the shutdown.
                trace.TraceEvent(TraceEventType.Warning, 0,
                    "SSS failed to shut us down so calling PowerOff directly!");
                PowerManagement.PowerOff();
            }
        }
    }

    /// <summary>
    /// A collection of functions relating to power and system state.
    /// </summary>
    public static class SystemShutdownFunctions
    {
        /// <summary>
        /// Create functions in the Power Manager Node
        /// </summary>
        public static void CreateShutdownFunctions()
        {
            // Both functions are created at regular 0, index 0 on the power manager node, one
            // instance for the entire system.
            new PowerStatusAssignerFunction("PowerManager.PowerStatus", AssignerRegularity.PowerManagerNodeForEntireSystem, 0, 0);
            new SystemShutdownAssignerFunction("PowerManager.RequestShutdown",
                AssignerRegularity.PowerManagerNodeForEntireSystem, 0, 0);
        }
    }
}
