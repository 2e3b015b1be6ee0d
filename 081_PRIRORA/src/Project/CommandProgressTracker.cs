/*
 * Routes progress updates for server commands to one registered feedback handler per command id,
 * and turns each command's state and completion percent into a 0–100 value. A caller registers
 * feedback with RegisterHandler before updates arrive. UpdateCommandProgress then calls that
 * handler on every update. Once the command is finished or removed from the queue, it signals the
 * feedback's reset event and drops the entry. Handler exceptions are logged and not passed on to
 * the caller.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;

namespace Project
{
    class CommandProgressTracker
    {
        private readonly SeverityTraceSource trace;
        /// <summary>
        /// Keyed by command id; an entry lives from registration until the first update that
        /// reports the command finished or removed.
        /// </summary>
        private readonly Dictionary<int, ProgressFeedbackData> handlers = new Dictionary<int, ProgressFeedbackData>();

        public CommandProgressTracker(SeverityTraceSource trace)
        {
            this.trace = trace;
        }

        public void RegisterHandler(int commandId, ProgressFeedbackData feedback)
        {
            // A second registration for the same id is refused and logged, and the first handler
            // stays in place.
            if (!handlers.ContainsKey(commandId))
            {
                handlers[commandId] = feedback;
                return;
            }
            trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RegisterHandler: Cannot register more than one handler for command ID " + commandId.ToString());
        }
        public void UpdateCommandProgress(int commandId, ServerCommandData commandData)
        {
            bool finished = commandData.State == CommandState.CommandFinished || commandData.State == CommandState.RemovedFromQueue;
            // Unfinished commands are limited to 0–99 so that 100 is reported only on finish, e.g.
            // a running command reporting 100 shows as 99.
            int percent = finished ? 100 : PRIRORA.UtilsLib.Ranges.RangeLimitHelper.RangeLimit(commandData.CompletionPercent, 0, 99);
            try
            {
                // Updates for ids with no registered handler are silently ignored, including any
                // update after the entry was removed.
                if (handlers.ContainsKey(commandId))
                {
                    var feedback = handlers[commandId];
                    try
                    {
                        if (feedback.Handler != null)
                        {
                            feedback.Handler(this, new PRIRORA.NetworkTypes.IntValueEventArgs(percent));
                        }
                    }
                    finally
                    {
                        if (finished)
                        {
                            // The waiter is released before its entry is dropped. Both steps run
                            // even if the handler throws; the exception is then logged below.
                            feedback.CompletionResetEvent.Set();
                            handlers.Remove(commandId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Exception when calling event handler for command ID {0}: {1}", commandId, ex);
            }
        }
    }
}
