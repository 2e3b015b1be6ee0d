/*
 * Connects the console-config switch control to an ApplyProgress object so that configuration
 * progress is reported there. The constructor creates the control, subscribes to its two events
 * before assigning it by its own name with Trigger regularity, and keeps it for its whole
 * lifetime. Start and end events call SetApplyInProgress and SetApplyComplete, and a control
 * prepare also calls SetApplyComplete. Every call is skipped while no ApplyProgress has been set.
 * SignalStart and SignalEnd send a press or release through the control.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class ConsoleConfigManagerClient : Singleton<ConsoleConfigManagerClient>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            nameof(ConsoleConfigManagerClient), SourceLevels.Information);

        private readonly ConsoleConfigInProgressAssignerControl consoleConfigInProgressControl;
        private ApplyProgress currentApplyProgress;

        public ConsoleConfigManagerClient()
        {
            consoleConfigInProgressControl = new ConsoleConfigInProgressAssignerControl();

            consoleConfigInProgressControl.ConsoleConfigStatusChanged += OnConsoleCongigStatusChanged;
            consoleConfigInProgressControl.ControlPrepared += OnControlPrepared;
            AssignerLib.Assigner.TheAssigner.AssignByName(consoleConfigInProgressControl,
                                              consoleConfigInProgressControl.Name, AssignerRegularity.Trigger);
        }

        private void OnControlPrepared(object sender, EventArgs e)
        {
            // Preparing the control marks any pending apply as complete, as if the configuration
            // had ended.
            if (currentApplyProgress != null)
                currentApplyProgress.SetApplyComplete();
        }

        private void OnConsoleCongigStatusChanged(object sender, ConsoleConfigInProgressAssignerControl.ConsoleConfigInProgressEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "OnConsoleCongigStatusChanged: In progress {0}", e.InProgress);

            if (e.InProgress)
            {
                traceSource.TraceInformation("Console Config Beginning.");
                if (currentApplyProgress != null)
                    currentApplyProgress.SetApplyInProgress();
            }
            else
            {
                // A forced collection runs at the end of every configuration, before completion is
                // reported.
                GarbageTest.ForceGc2("Console Config");

                traceSource.TraceInformation("Console Config Complete.");
                if (currentApplyProgress != null)
                    currentApplyProgress.SetApplyComplete();
            }
        }

        public void Initialise()
        {
        }

        /// <summary>
        /// The last object passed replaces any earlier one, and later events go only to it.
        /// </summary>
        public void SetApplyProgress(ApplyProgress applyProgress)
        {
            currentApplyProgress = applyProgress;
        }

        public void SignalStart()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SignalStart: Signalling start of Console Config.");
            consoleConfigInProgressControl.SignalConsoleConfigStarts();
        }

        public void SignalEnd()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SignalEnd: Signalling end of Console Config.");
            consoleConfigInProgressControl.SignalConsoleConfigEnds();
        }
    }
}
