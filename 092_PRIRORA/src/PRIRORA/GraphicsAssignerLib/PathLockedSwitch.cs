namespace PRIRORA.GraphicsAssignerLib
{
    using NetworkTypes;
    using AssignerLib;
    using AssignerGroups;
    using Severity;
    using System.Diagnostics;

    /// <summary>
    /// Switch that shows and toggles the lock state of a path.
    /// </summary>
    public class PathLockedSwitch : AssignerFunction
    {
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockedSwitch", SourceLevels.Warning);

        private readonly PathLockSwitchManager manager;
        /// <summary>
        /// Changes only through SetLockState. Input forwards the request to the manager instead.
        /// </summary>
        private bool locked = false;

        private static readonly string[] legends = new string[] { "P Lk", "Path Lock" };

        public PathLockedSwitch(string functionName, AssignerRegularity regularity, int regular, int index, PathLockSwitchManager pathLockSwitchManager)
            : base(functionName, regularity, regular, index, DisplayAs.PushButtonLed, null, InputValidity.Control, OutputValidity.LongTrue, DisplayUnits.Off)
        {
            manager = pathLockSwitchManager;
            AddLegends(legends);

            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating PathLockedSwitch {0} {1}", regularity, regular);
        }

        public void SetLockState(bool isLocked)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, " Switch {0} is locked = {1}", Regular, isLocked);
            locked = isLocked;
            // The LED reflects the state pushed in here, not the last request made by input.
            SendToDisplays(locked ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        protected override void Input(ValueEventArgs e)
        {
            // Non-switch input is ignored.
            var switchArgs = e as SwitchValueEventArgs;
            if (switchArgs == null)
            {
                return;
            }

            bool newState;

            switch (switchArgs.SwitchValue)
            {
                case SwitchEventType.Switch:
                    // Toggles relative to the last state set through SetLockState. Repeated
                    // presses before that state changes request the same value.
                    newState = !locked;
                    break;
                case SwitchEventType.Down:
                    // Down locks and Up unlocks, giving hold-to-lock behaviour.
                    newState = true;
                    break;
                case SwitchEventType.Up:
                    newState = false;
                    break;
                default:
                    return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, " Switch {0} got Input. Setting new state = {1}", Regular, newState);
            // The local state and LED are left unchanged here and only change when SetLockState is
            // called.
            manager.SwitchInput(Regular, newState);
        }
    }
}
