/*
 * Runs the project server's safe shutdown on the calling thread and reports its progress into one
 * slot of a shared ProgressCombiner. ShutdownProject hands the server a ProgressFeedbackData whose
 * handler forwards progress values, then blocks on its completion event. Whether shutdown ends
 * normally or throws, RunCommands leaves the slot at 100.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;

namespace Project
{
    public class SafeShutdown
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SafeShutdown",
                                                                                    SourceLevels.Information);

        private readonly ProgressCombiner progressCombiner;

        private readonly int progressCombinerId;

        private int lastProgress;

        public SafeShutdown(ProgressCombiner progressCombiner, int combinerId)
        {
            this.progressCombiner = progressCombiner;
            progressCombinerId = combinerId;
        }

        public void RunCommands()
        {
            try
            {
                ShutdownProject();
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Exception during SafeShutdown.RunCommands: {0}", exception);
            }
            finally
            {
                // Runs after success or a logged exception alike, so the combined progress never
                // stalls short of 100 for this slot.
                progressCombiner.UpdateProgress(progressCombinerId, 100); // done so update to 100%
            }
        }

        private void ShutdownProject()
        {
            // Reset so each run starts forwarding from zero.
            lastProgress = 0;

            var progressData = new ProgressFeedbackData();

            progressData.Handler = StateChanged;

            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.StartSafeShutdown(progressData);

            // Blocks until the server side sets the completion event; no timeout is given.
            progressData.CompletionResetEvent.WaitOne();
        }

        private void StateChanged(Object sender, EventArgs eventArgs)
        {
            var shutdownEventArgs = eventArgs as IntValueEventArgs;

            if (shutdownEventArgs != null)
            {
                // Only increases are forwarded: values 20, 50, 40, 70 send 20, 50 and 70, and the
                // 40 is dropped.
                if (shutdownEventArgs.IntValue > lastProgress)
                {
                    this.progressCombiner.UpdateProgress(progressCombinerId, shutdownEventArgs.IntValue);
                    lastProgress = shutdownEventArgs.IntValue;
                }
            }
        }
    }
}
