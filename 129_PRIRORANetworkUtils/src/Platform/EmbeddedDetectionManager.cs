/*
 * Polls WMI on one background thread for physical network adapters whose PnP device ID contains
 * PCI or USB, and reports progress through events. StartDetectionThread starts the worker. Each
 * poll raises AdaptersHaveBeenDiscovered when the adapter count changes to a nonzero value, and
 * ReachedWarningPollCount once at the 20th poll. The loop ends after 70 polls, after 10 unchanged
 * counts in a row, or when StopDetectionPollingLoop sets the shared stop flag, and then
 * DetectionFinished is raised.
 */
using PRIRORA.UtilsLib.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace PRIRORA.NetworkUtils.Platform
{
    public class EmbeddedDetectionManager : UtilsLib.Singleton<EmbeddedDetectionManager>
    {
        public event EventHandler DetectionFinished;
        public event EventHandler ReachedWarningPollCount;
        public event EventHandler<List<ManagementObject>> AdaptersHaveBeenDiscovered;

        /// <summary>
        /// Written by StopDetectionPollingLoop and by the loop itself when results stall, and read
        /// before each poll.
        /// </summary>
        private bool m_stopDetectionHasBeenInvoked;
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("EmbeddedDetectionManager", System.Diagnostics.SourceLevels.Information);
        private const string EmbeddedPciOrUsbDetectQueryStr = @"SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=""True"" AND (PNPDeviceID LIKE ""%PCI%"" OR PNPDeviceID LIKE ""%USB%"")";

        /// <summary>
        /// Polls 1 to 9 are each followed by a 2000 ms sleep, and polls 10 to 70 by a 10000 ms
        /// sleep. A full run therefore sleeps 9×2 s plus 61×10 s, about 628 s, plus query time.
        /// </summary>
        private const int WaitMsDuringStartup = 2000;
        private const int WaitMsAfterStartup = 10000;
        private const int TotalPolls = 70;
        private const int PollsWithNoProgressBeforeWeStopDetecting = 10;
        private const int PollCountAfterInitialTimeout = 10;
        private const int PollCountWarning = 20;

        private readonly object m_lock = new object();
        private System.Threading.Thread m_detectThread;

        public void StartDetectionThread()
        {
            // m_detectThread is only ever assigned below, so detection can run at most once per
            // instance.
            if (m_detectThread != null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DetectionThread already running");
                return;
            }

            m_detectThread = new System.Threading.Thread(DoDetectionAndSetupPollingLoop)
            {
                Name = "Embedded NIC detection",
                IsBackground = true,
                Priority = System.Threading.ThreadPriority.Normal,
            };
            UtilsLib.ThreadManager.Add(m_detectThread);
            m_detectThread.Start();
        }

        public void StopDetectionPollingLoop()
        {
            if (m_detectThread == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "No DetectionThread available to be stopped");
                return;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StopDetectionPollingLoop: all adapters identified");
            // The loop sees the flag only when it next checks its condition, after the current
            // sleep, and then raises DetectionFinished.
            m_stopDetectionHasBeenInvoked = true;
        }

        private void DoDetectionAndSetupPollingLoop()
        {
            try
            {
                int sleepInterval = WaitMsDuringStartup;
                int pollCount = 0;

                int numResults = 0;
                int numTimesWeGetSameResult = 0;
                while (!m_stopDetectionHasBeenInvoked && pollCount < TotalPolls)
                {
                    try
                    {
                        lock (m_lock)
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Detect called");

                            using (var wmiQuery = new WmiQuery(EmbeddedPciOrUsbDetectQueryStr, s_trace))
                            {
                                wmiQuery.Run();

                                // Only the count is compared, so replacing one adapter with
                                // another leaves the count unchanged and is not reported. Because
                                // numResults starts at 0, an empty first result already counts as
                                // unchanged.
                                if (numResults == wmiQuery.NumResults)
                                {
                                    numTimesWeGetSameResult++;
                                }
                                else
                                {
                                    numTimesWeGetSameResult = 0;
                                    numResults = wmiQuery.NumResults;
                                    if (wmiQuery.NumResults != 0)
                                    {
                                        // Handlers run on the detection thread while m_lock is
                                        // held.
                                        AdaptersHaveBeenDiscovered?.Invoke(this, wmiQuery.Objects.Cast<ManagementObject>().ToList());
                                    }
                                }
                            }
                        }
                    }

                    catch (Exception e)
                    {
                        // A failed query still counts as a poll but leaves the unchanged-result
                        // counter as it was.
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Detect threw {0}", e);
                    }

                    pollCount++;

                    // If no adapter ever appears, the counter reaches 10 on poll 10 and detection
                    // stops. If the count last changed on poll 3, it stops after poll 13.
                    if (numTimesWeGetSameResult >= PollsWithNoProgressBeforeWeStopDetecting)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DoDetectionAndSetupPollingLoop: WMI query returned the same result more than {0}: detection is stopped.", PollsWithNoProgressBeforeWeStopDetecting);
                        m_stopDetectionHasBeenInvoked = true;
                    }

                    // From the 10th poll on, the longer post-startup interval applies.
                    if (pollCount >= PollCountAfterInitialTimeout)
                    {
                        sleepInterval = WaitMsAfterStartup;
                    }

                    // Equality rather than >= makes the warning fire only once.
                    if (pollCount == PollCountWarning)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DoDetectionAndSetupPollingLoop: detection and setup is slow");
                        OnReachedWarningPollCount();
                    }


                    // This sleep also runs after the final poll, so DetectionFinished follows the
                    // stop by one interval.
                    System.Threading.Thread.Sleep(sleepInterval);
                }

                DetectionFinished?.Invoke(this, null);
            }

            catch (Exception e)
            {
                // If an exception reaches this handler, DetectionFinished is not raised.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DoDetectionAndSetupPollingLoop threw {0}", e);
            }
        }

        void OnReachedWarningPollCount()
        {
            this.ReachedWarningPollCount?.Invoke(this, EventArgs.Empty);
        }
    }
}
