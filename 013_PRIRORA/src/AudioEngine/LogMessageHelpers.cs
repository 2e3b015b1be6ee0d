/*
 * Pulls a DSP's log text block by block and writes fetched logs into the trace output.
 * RequestLogsFromDsp repeats a request until an empty block arrives, joins the blocks, and then
 * acknowledges the count. ArchiveOneDspLog formats one DSP's text under a header for tracing.
 */
using System;
using System.Diagnostics;
using PRIRORA.AudioEngineLib;
using PRIRORA.Severity;

namespace AudioEngine
{
    internal static class LogMessageHelpers
    {
        /// <summary>
        /// Reading stops once more than 643 blocks, non-empty or alerts, have arrived, so at most
        /// 644 blocks are kept.
        /// </summary>
        private const int MaxBufsPerLog = 643;
        /// <summary>
        /// Commands 14 and 15 share class 128: 14 fetches the next block, and 15 reports how many
        /// blocks were taken.
        /// </summary>
        private const int ConsoleLogsRequestCmd = 14;
        private const int ConsoleLogsReceivedAllCmd = 15;
        private const int ConsoleLogsClassId = 128;
        private static readonly SeverityTraceSource s_severityTraceSource = new SeverityTraceSource("DspLogManager", SourceLevels.Information);

        /// <summary>
        /// Sends log request message.
        /// </summary>
        /// <param name="dsp">DSP to request logs from.</param>
        /// <returns>All logs from DSP or null if failure</returns>
        public static string RequestLogsFromDsp(Connection dsp)
        {
            string dspName = dsp.DisplayName;
            s_severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Requesting logs from {0} DSP", dspName);

            string logsReceived = "";
            uint numBlocksReceived = 0;
            uint numAlertsReceived = 0;
            bool didReceiveAllBockCount = false;
            // Each pass sends a fresh request, and only an empty non-alert block ends the loop.
            // Example: blocks "a", "b", then "" take three requests and return "ab" with a count
            // of 2.
            while (!didReceiveAllBockCount)
            {
                TxMessage request = TxMessage.Allocate(ConsoleLogsRequestCmd, ConsoleLogsClassId);
                RxMessage response = dsp.DispatchMessage(request, true);
                // A missing response returns null, dropping any blocks already joined and sending
                // no count message.
                if (response == null)
                {
                    return null;
                }

                // An alert message is logged and counted apart from the blocks, so repeated alerts
                // also end at the cap.
                if (response.DidReceiveInvalidMessageAlert())
                {
                    //Special case where an unexpected invalid message alert is received.  Do not parse.
                    string invalidMessageFromDsp = response.GetString();
                    s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Receiving logs failed with error from {0} DSP: {1}", dspName, invalidMessageFromDsp);
                    ++numAlertsReceived;
                }
                else
                {
                    string logsBlock = response.GetString();
                    if (logsBlock == "")
                    {
                        didReceiveAllBockCount = true;
                    }
                    else
                    {
                        logsReceived += logsBlock;
                        ++numBlocksReceived;
                    }
                }
                // Every response that reaches this point, whether alert or block, goes to
                // SaveToolbox before the cap check.
                RxMessage.SaveToolbox(response);
                // Hitting the cap returns the joined text without sending the count message.
                if (numBlocksReceived + numAlertsReceived > MaxBufsPerLog)
                {
                    s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "{0} DSP: Number of blocks of logs received exceeded maximum", dspName);
                    return logsReceived;
                }
            }

            // The count message goes out only when at least one block arrived. With none, the
            // method returns an empty string, not null.
            if (numBlocksReceived > 0)
            {
                s_severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Received {0} block(s) of logs from {1} DSP", numBlocksReceived, dspName);
                
                //Send received all log blocks message
                TxMessage request = TxMessage.Allocate(ConsoleLogsReceivedAllCmd, ConsoleLogsClassId);
                request.AddUInt(numBlocksReceived);
                dsp.SendMessage(request, false);
            }
            else
            {
                s_severityTraceSource.TraceEvent(TraceEventType.Information, 0, "{0} DSP has no logs to report", dspName);
            }
            
            return logsReceived;
        }


        public static void ArchiveOneDspLog(string dspName, string log)
        {
            // Null or empty logs produce no trace line.
            if (string.IsNullOrEmpty(log))
            {
                return;
            }

            // Each newline gains a tab and the leading tab covers the first line, so "x\ny" is
            // traced as the header followed by "\tx" and "\ty" on separate lines.
            log = Environment.NewLine + Environment.NewLine + "Archived " + dspName + " DSP Logs:" + Environment.NewLine +
                        "\t" + log.Replace("\n", Environment.NewLine + "\t");
            // The text is passed as the argument to "{0}", so braces inside the log are not read
            // as format items.
            s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "{0}", log);
        }
    }
}
