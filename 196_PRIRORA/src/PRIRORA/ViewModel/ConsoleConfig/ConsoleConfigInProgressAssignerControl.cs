/*
 * Turns LED values received for a switch-type control named "Console Config In Progress" into
 * start and end events for console configuration. It also drives the switch itself by sending
 * press and release values. Display raises ConsoleConfigStatusChanged(true) on every On value, and
 * raises false only when an Off follows an On. Prepare clears the remembered value and raises
 * ControlPrepared, so the first Off after it raises no end event.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class ConsoleConfigInProgressAssignerControl : AssignerControl
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            nameof(ConsoleConfigInProgressAssignerControl));

        private LedValueEventArgs lastLedValue;

        /// <summary>
        /// The prefix is prepended to the name, and an empty prefix leaves the plain name.
        /// </summary>
        public ConsoleConfigInProgressAssignerControl(string optionalPrefix = "")
            : base($"{optionalPrefix}Console Config In Progress", AssignerRegularity.Switch, 0) { }

        public event EventHandler<ConsoleConfigInProgressEventArgs> ConsoleConfigStatusChanged;
        public event EventHandler ControlPrepared;

        private void RaiseConsoleConfigStatusChanged(bool inProgress)
        {
            ConsoleConfigStatusChanged?.Invoke(this, new ConsoleConfigInProgressEventArgs(inProgress));
        }

        public override void Display(ValueEventArgs e)
        {
            // Values that are not LED values, and LED states other than On or Off, are ignored
            // without changing lastLedValue.
            if (e is LedValueEventArgs ledValue)
                if (ledValue.LedStatus == LedStatus.On)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Display: Console Config Begins.");
                    lastLedValue = ledValue;
                    // A repeated On raises the start event again, because nothing checks the
                    // previous state here.
                    RaiseConsoleConfigStatusChanged(true);
                }
                else if (ledValue.LedStatus == LedStatus.Off)
                {
                    // An end is raised only on an On-to-Off transition, so an Off arriving first
                    // or twice in a row stays silent but is still recorded.
                    if (lastLedValue != null && lastLedValue.LedStatus == LedStatus.On)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Display: Console Config Ends.");
                        RaiseConsoleConfigStatusChanged(false);
                    }

                    lastLedValue = ledValue;
                }
        }

        public void SignalConsoleConfigStarts()
        {
            Send(SwitchValueEventArgs.Press);
        }


        public void SignalConsoleConfigEnds()
        {
            Send(SwitchValueEventArgs.Release);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Forgetting the last value means an Off arriving after preparation cannot be read as
            // the end of a configuration.
            lastLedValue = null;
            ControlPrepared?.Invoke(this, EventArgs.Empty);
        }

        public class ConsoleConfigInProgressEventArgs : EventArgs
        {
            public ConsoleConfigInProgressEventArgs(bool inProgress)
            {
                InProgress = inProgress;
            }

            public bool InProgress
            {
                get;
                private set;
            }
        }
    }
}
