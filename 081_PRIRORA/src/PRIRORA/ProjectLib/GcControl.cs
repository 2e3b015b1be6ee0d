using System;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib
{
    /// <summary> Control the GC mode of the running project system. </summary>
	public class GcControl
	{
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ProjectLib.GcControl", SourceLevels.Information);
        private readonly object setLockObject = new object();
        /// <summary>
        /// Holds the mode to restore; a value here means interactive mode is currently in force.
        /// </summary>
        private AssignerLatencyMode? oldGcLatencyMode = null;

        /// <summary> Gets the current latency mode of the runtime. </summary>
        /// <value> The current latency mode. </value>
        public AssignerLatencyMode CurLatencyMode
        {
            get { lock (setLockObject) return ((IAssignerInternals)AssignerLib.Assigner.TheAssigner).GetAssignerLatencyMode(); }
        }

        /// <summary> Sets the latency mode to interactive for more responsive user interface behavior. </summary>
        public void SetInteractiveGcMode()
        {
            lock (setLockObject)
            {
                // Repeated calls do nothing, so the mode saved first is never overwritten with
                // Interactive itself.
                if (!oldGcLatencyMode.HasValue)
                {
                    var currentAssignerLatencyMode = ((IAssignerInternals)AssignerLib.Assigner.TheAssigner).GetAssignerLatencyMode();
                    oldGcLatencyMode = currentAssignerLatencyMode;
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetInteractiveGcMode called");
                    ((IAssignerInternals)AssignerLib.Assigner.TheAssigner).SetAssignerLatencyMode(AssignerLatencyMode.Normal);
                }
            }
        }

        /// <summary> Restores whatever runtime latency mode was set beforehand. </summary>
        public void RestoreGcMode()
        {
            lock (setLockObject)
            {
                // Restoring without a prior set does nothing, and clearing the saved mode
                // afterwards makes a second restore a no-op too.
                if (oldGcLatencyMode.HasValue)
                {
                    // Force full collections before restoring the previous latency mode.
                    traceSource.TraceEvent(TraceEventType.Information, 0,
                        "Project system is forcing two GC collections prior to restoring GC latency mode to {0}.", oldGcLatencyMode.Value);
                    // This runs under the lock, so a concurrent set or restore waits for the
                    // forced collections to finish.
                    Diagnostics.GarbageTest.ForceGc2("Project System", true);

                    ((IAssignerInternals)AssignerLib.Assigner.TheAssigner).SetAssignerLatencyMode(oldGcLatencyMode.Value);
                    oldGcLatencyMode = null;
                }
            }
        }
	}
}
