using System;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
    /// <summary>
    /// Encapsulates the retrieval of firmware alert logs from the DSP.  There is no error handling 
    /// in this code because any error that occurs here is caused by a firmware bug.
    /// </summary>
    internal static class DspLogManager
    {
        // This is the maximum number of log blocks that can be reported by a DSP before
        // logic in this class gives up.  It's here mostly to prevent an infinite loop
        // if the DSP crashes but continues to report log blocks, even ones that are all zero. 
        const int MaximumLogBlocks = 643;

        /// <summary>
        /// Severity trace source for this module. 
        /// </summary>
        private static readonly SeverityTraceSource Source = new SeverityTraceSource("DspLogManager", SourceLevels.Information);

        /// <summary>
        /// Reassembles a current log from the blocks reported by a DSP.
        /// </summary>
        /// <param name="dsp">Connection for which logs are to be retrieved.</param>
        /// <returns>The reassembled log, or null if the DSP did not respond.</returns>
        public static string RetrieveLogs(Connection dsp)
        {
            // The display name is read once so every trace line for this retrieval names the same
            // DSP.
            string dspName = dsp.DisplayName;

            // log(information): Requesting logs from {0} DSP
            Source.TraceEvent(TraceEventType.Information, 0, "Requesting logs from {0} DSP", dspName);

            string logAccum = "";
            uint logCount = 0;
            uint errorCount = 0;

            // Each pass requests one block; an empty string from the DSP ends the loop, and an
            // error reply is traced but does not end it, so only the block cap stops a DSP that
            // keeps replying with errors.
            for (bool logRequestComplete = false; !logRequestComplete; )
            {
                // get log message
                TxMessage message = TxMessage.Allocate((int)MessageCode.GetFwAlertLogBlock, 128);
                // A null reply means the DSP did not answer; null is returned instead of any
                // partial log, and the completion message is not sent.
                RxMessage m = dsp.SendMessageWaitReply(message, true);
                if (m == null)
                {
                    return null;
                }

                // validate response
                if (m.ReadBool())
                {
                    // log(error): Receiving logs failed with error from {0} DSP: {1}
                    string errorMessage = m.ReadString();
                    Source.TraceEvent(TraceEventType.Error, 0, "Receiving logs failed with error from {0} DSP: {1}", dspName, errorMessage);                         
                    errorCount++;
                }
                else
                {
                    string retString = m.ReadString();
                    // An empty block is the end marker, so it is neither appended nor counted.
                    if (retString == "")
                    {
                        // we have received all log blocks
                        logRequestComplete = true;
                    }
                    else
                    {
                        // append the log part we received
                        logAccum += retString;
                        
                        // count the number of log blocks we've received
                        logCount++;
                    }
                }

                // The reply is released on both the error and success paths before the cap is
                // checked.
                RxMessage.Return(m);

                // If a DSP is reporting blocks of logs non-stop, assume that it is not shutting down normally or it has crashed. 
                if (logCount + errorCount > MaximumLogBlocks)
                {
                    // log(error): {0} DSP: Number of blocks of logs received exceeded maximum
                    Source.TraceEvent(TraceEventType.Error, 0, "{0} DSP: Number of blocks of logs received exceeded maximum", dspName);
                    // Past the cap the partial log is returned without sending the completion
                    // message, so the DSP is not told how many blocks were taken.
                    return logAccum;
                }
            }

            // The completion message is sent only when at least one block arrived; with zero
            // blocks the DSP is not contacted again.
            if (logCount > 0)
            {
                // inform the DSP that we are not interested in any more logs
                // log(information): Received {0} block(s) of logs from {1} DSP
                Source.TraceEvent(TraceEventType.Information, 0, "Received {0} block(s) of logs from {1} DSP", logCount, dspName);
                
                TxMessage message = TxMessage.Allocate((int)MessageCode.FwAlertLogReportComplete, 128);
                // The block count tells the DSP how many blocks were consumed, for example 3 after
                // three non-empty replies.
                message.AddUInt(logCount);
                dsp.SendMessage(message, false);              
            }
            else
            {
                // log(information): {0} DSP has no logs to report
                Source.TraceEvent(TraceEventType.Information, 0, "{0} DSP has no logs to report", dspName);
            }

            return logAccum;
        }

        /// <summary>
        /// Publishes logs received from blocks in diagnostic log.
        /// </summary>
        /// <param name="dspSlotName">Name of DSP slot.</param>
        /// <param name="logs">Logs retrieved from DSP.</param>
        public static void PublishLogs(string dspSlotName, string logs)
        {
            // Null or empty logs publish nothing, which covers both a silent DSP and a DSP with no
            // logs.
            if (string.IsNullOrEmpty(logs))
                return;

            // Each newline in the log becomes a platform newline plus a tab, so "a\nb" is
            // published as an indented block of two lines under the heading.
            logs = Environment.NewLine + Environment.NewLine + "Archived " + dspSlotName + " DSP Logs:" + Environment.NewLine +
             "\t" + logs.Replace("\n", Environment.NewLine + "\t");
            // Archived logs are traced at error level, presumably so they pass the
            // information-level filter of this source.
            Source.TraceEvent(TraceEventType.Error, 0, "{0}", logs);
        }
    }
}
