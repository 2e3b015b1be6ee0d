/*
 * Relays the progress of queued server commands to handlers registered by work element id. A
 * caller registers a ProgressFeedbackData with AddFeedbackHandler. Each TakeNewProgressFeedback
 * call for that id then passes a percentage to its handler. Once the command's state shows it
 * finished or was removed from the queue, the handler gets 100, its completion event is set and
 * the registration is dropped, so the same id can be registered again.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.Severity;

namespace Project
{
    /// <summary>
    /// Worker helper class to process command feedback data
    /// </summary>
    internal class CommandFeedbackHelper
    {
        private readonly SeverityTraceSource Logger;
        /// <summary>
        /// Keyed by work element id; an entry lives from registration until the finished update for
        /// that id arrives.
        /// </summary>
        private readonly Dictionary<int, ProgressFeedbackData> perCommandFeedback = new Dictionary<int, ProgressFeedbackData>();

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="logger">Handle sever logging for this object</param>
        public CommandFeedbackHelper(SeverityTraceSource logger)
        {
            Logger = logger;
        }
        #region Common methods

        public void AddFeedbackHandler(int id, ProgressFeedbackData handler)
        {
            // A second registration for the same id keeps the first handler and only logs the
            // refusal.
            if (!perCommandFeedback.ContainsKey(id))
            {
                perCommandFeedback[id] = handler;
            }
            else
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "RegisterHandler: Cannot register more than one handler for command ID " + id);
            }
        }

       /// <summary>
       /// Update client progress. Data sources are from proxy client download <see cref="ProxyClient.DownloadFileProgress"/>
       /// and upload processes <see cref="ProxyClient.UploadFileProgress"/>
       /// </summary>
       /// <param name="workElementId">Id of the work element with progress</param>
       /// <param name="commandData">Client progress data</param>
        public void TakeNewProgressFeedback(int workElementId, ServerCommandData commandData)
        {
            var isFinished = commandData.State == CommandState.CommandFinished || commandData.State == CommandState.RemovedFromQueue;
            // A running command is reported as at most 99, so 100 means completion only; a running
            // command at 100 percent is reported as 99.
            var percentage = isFinished ? 100 : RangeLimitHelper.RangeLimit(commandData.CompletionPercent, 0, 99);
            try
            {
                if (perCommandFeedback.ContainsKey(workElementId))
                {
                    var feedbackHandler = perCommandFeedback[workElementId];
                    try
                    {
                        if (feedbackHandler.Handler != null)
                        {
                            feedbackHandler.Handler(this, new IntValueEventArgs(percentage));
                        }
                    }
                    finally
                    {
                        // Done in finally so the waiting side is released and the entry removed
                        // even if the handler throws; that exception is then logged by the outer
                        // catch.
                        if (isFinished)
                        {
                            feedbackHandler.CompletionResetEvent.Set();
                            perCommandFeedback.Remove(workElementId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Exception when calling event handler for command ID {0}: {1}", workElementId, ex);
            }
        }
        #endregion
    }
}
