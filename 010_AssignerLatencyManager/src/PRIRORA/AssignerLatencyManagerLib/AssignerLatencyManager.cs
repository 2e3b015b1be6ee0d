/*
 * Maps an assigner latency setting onto the process-wide GCSettings.LatencyMode and backs off
 * under memory pressure. SetAssignerLatencyMode stores the chosen mode and applies its base GC
 * mode. In the switchable modes, LowLatency requests raise the GC to SustainedLowLatency. A
 * background thread, started only when initialisation ends, drops the GC back to Interactive about
 * five seconds after the latest request. GarbageTest memory events force Interactive and later
 * restore the stored mode, with the highMemoryUse flag blocking other GC changes in between.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLatencyManagerLib {
    public class AssignerLatencyManager : IAssignerLatencyManager {
        private static readonly String traceSourceName = "AssignerLatencyManager";
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(AssignerLatencyManager.traceSourceName);
        /// <summary>
        /// True for the two modes in which LowLatency requests take effect and Show reports the
        /// last requester.
        /// </summary>
        private bool IsSwitchable {
            get { return this.latencyMode == AssignerLatencyMode.SustainedLowWhenThingsChange || this.latencyMode == AssignerLatencyMode.AlwaysSustainedLow; }
        }
        /// <summary>
        /// Every GC change except the high-memory override goes through here, so while memory use
        /// is high a requested mode is dropped, not queued.
        /// </summary>
        private void SetGcLatencyMode(System.Runtime.GCLatencyMode gcLatencyMode) {
            if (!this.highMemoryUse) {
                GCSettings.LatencyMode = gcLatencyMode;
            }
        }
        /// <summary>
        /// Sets the flag first and writes GCSettings directly, because SetGcLatencyMode refuses
        /// changes once the flag is set.
        /// </summary>
        private void OnHighMemoryUse(Object sender, EventArgs e) {
            this.highMemoryUse = true;
            GCSettings.LatencyMode = GCLatencyMode.Interactive;
        }
        /// <summary>
        /// Re-applies the stored mode; for SustainedLowWhenThingsChange this gives Interactive
        /// until the next LowLatency request.
        /// </summary>
        private void OnReturnedToNormalMemoryUse(Object sender, EventArgs e) {
            this.highMemoryUse = false;
            this.SetAssignerLatencyMode(this.latencyMode);
        }
        /// <summary>
        /// Milliseconds, used both as the quiet period and as the loop's sleep, so the switch back
        /// lands 5000 to 10000 ms after the last request.
        /// </summary>
        private const Int32 switchBackDelay = 5000;
        /// <summary>
        /// The mode is stored even when high memory use blocks the GC change, so
        /// OnReturnedToNormalMemoryUse can apply it later.
        /// </summary>
        public void SetAssignerLatencyMode(AssignerLatencyMode defaultLatencyMode) {
            this.latencyMode = defaultLatencyMode;
            switch (defaultLatencyMode) {
            case (AssignerLatencyMode.Normal):
                this.SetGcLatencyMode(GCLatencyMode.Interactive); return;
            case (AssignerLatencyMode.AlwaysSustainedLow):
                this.SetGcLatencyMode(GCLatencyMode.SustainedLowLatency); return;
            // SustainedLowWhenThingsChange starts out Interactive and only reaches SustainedLowLatency
            // through LowLatency requests, which the background loop later undoes.
            case (AssignerLatencyMode.SustainedLowWhenThingsChange):
                this.SetGcLatencyMode(GCLatencyMode.Interactive); return;
            }
        }
        public AssignerLatencyMode GetAssignerLatencyMode() {
            return this.latencyMode;
        }
        private Int64 lastLowLatencyRequestTicks;
        private String lastLowLatencyRequester;
        void IAssignerLatencyManager.LowLatency(String requester) {
            // Requests are ignored in Normal mode and during initialisation. The switch-back
            // thread only starts on OnEndInit, so nothing would undo a switch made earlier.
            if (this.IsSwitchable && !LifetimeManagement.ApplicationIsInitialising) {
                // Only the first request in a burst changes the GC and traces; later ones just
                // refresh the timestamp. While memory use is high the GC stays Interactive, so
                // every request traces again.
                if (GCSettings.LatencyMode != GCLatencyMode.SustainedLowLatency) {
                    this.SetGcLatencyMode(GCLatencyMode.SustainedLowLatency);
                    AssignerLatencyManager.trace.TraceEvent(TraceEventType.Information, 0, "Enter low latency mode...");
                }
                // Stores the Int32 tick count widened to Int64; the loop narrows it back for its
                // subtraction.
                this.lastLowLatencyRequestTicks = Environment.TickCount;
                this.lastLowLatencyRequester = requester;
            }
        }
        private AssignerLatencyMode latencyMode;
        private Boolean highMemoryUse;

        /// <summary>
        /// Only stores the mode; the GC setting is left unchanged until SetAssignerLatencyMode runs
        /// or memory returns to normal.
        /// </summary>
        public AssignerLatencyManager(AssignerLatencyMode defaultLatencyMode = AssignerLatencyMode.Normal) {
            this.latencyMode = defaultLatencyMode;

            GarbageTest.HighMemoryUse += this.OnHighMemoryUse;
            GarbageTest.ReturnedToNormalMemoryUse += this.OnReturnedToNormalMemoryUse;
            LifetimeManagement.OnEndInit += this.OnEndInit;
        }

        private void SwitchOffLowLatencyLoop() {
            ThreadManager.Add((string)null);
            try {
                // actively manage latency - this routine gets latency mode back to interactive a bit after the last low latency mode request
                while (!LifetimeManagement.ApplicationIsShuttingDown) {
                    // AlwaysSustainedLow mode is left alone here, so only SustainedLowWhenThingsChange falls back to
                    // Interactive once 5000 ms have passed since the last LowLatency request.
                    // The difference is taken in Int32 so that it stays right when Environment.TickCount wraps.
                    if (this.latencyMode != AssignerLatencyMode.AlwaysSustainedLow &&
                       unchecked(Environment.TickCount - (Int32)this.lastLowLatencyRequestTicks) >= AssignerLatencyManager.switchBackDelay &&
                       GCSettings.LatencyMode != GCLatencyMode.Interactive) {
                        // Reached when, for example, a request at tick 10000 and a check at tick
                        // 16000 give 6000, which is at least 5000.
                        this.SetGcLatencyMode(GCLatencyMode.Interactive);
                        AssignerLatencyManager.trace.TraceEvent(TraceEventType.Information, 0, "Leave low latency mode...");
                    }
                    Thread.Sleep(AssignerLatencyManager.switchBackDelay);
                }
            } catch (Exception ex) {
                AssignerLatencyManager.trace.TraceEvent(TraceEventType.Error, 0, "Switch off low latency thread exits with error {0}", ex);
                //exit program if necessary to report error
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) {
                    // Rethrowing from the thread's entry method leaves the exception unhandled,
                    // which ends the process; otherwise the loop simply stops after tracing.
                    throw;
                }
            }
        }

        private void OnEndInit(object sender, EventArgs e) {
            // A background thread does not keep the process alive at shutdown, and lowest priority
            // keeps the polling out of the way of other work.
            Thread action = new Thread(this.SwitchOffLowLatencyLoop) { IsBackground = true, Name = "Switch off low latency", Priority = ThreadPriority.Lowest };
            action.Start();
            ThreadManager.Add(action);
        }

        void IAssignerLatencyManager.Show(String indent) {
            Console.WriteLine(indent + "Latency Manager Settings:");
            Console.WriteLine(String.Format("{0}  Default Latency Mode: [{1}]", indent, this.latencyMode));
            Console.WriteLine(String.Format("{0}  High Memory Use: {1}", indent, this.highMemoryUse));
            if (this.IsSwitchable) {
                // The age is the current tick count minus the stored one, printed with whoever
                // made that request.
                Console.WriteLine(String.Format("{0}  Last Low Latency Request: {1} Ticks ago from \"{2}\"", indent, Environment.TickCount - this.lastLowLatencyRequestTicks, this.lastLowLatencyRequester));
            } else {
                Console.WriteLine(indent + "  Latency Mode Not Switchable (we won't automatically switch to SustainedLowLatency on user input).");
            }
            Console.WriteLine(String.Format("{0}Current GC Latency Mode {1}", indent, GCSettings.LatencyMode));
        }
    }
}
