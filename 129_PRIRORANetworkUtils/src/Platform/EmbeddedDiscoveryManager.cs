/*
 * Polls WMI on a background thread for physical PCI network adapters and reports changes through
 * events. StartDiscoveryThread creates the single thread, which runs DoDiscoveryPollingLoop for up
 * to 30 queries. Whenever the result count changes to a non-zero value, the loop raises
 * AdaptersHaveBeenDiscovered with the adapters, and it ends early after five consecutive unchanged
 * counts. SetDetectionHasStopped only lengthens the wait between queries. Events are raised on the
 * discovery thread, with DiscoveryHasFinished raised when the loop ends normally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;


#nullable disable
namespace PRIRORA.NetworkUtils.Platform
{
    public class EmbeddedDiscoveryManager: Singleton<EmbeddedDiscoveryManager>
    {
        private const string EmbeddedPciDiscoveryQueryStr =
            "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\" AND PNPDeviceID LIKE \"%PCI%\"";

        private readonly object m_lock = new object();
        /// <summary>
        /// Set only inside DoDiscoveryPollingLoop, once the results stop changing.
        /// </summary>
        private bool m_stopDiscoveryHasBeenInvoked;
        /// <summary>
        /// Written by SetDetectionHasStopped on the caller's thread and read by the loop; its only
        /// effect is switching to the 5 s interval.
        /// </summary>
        private bool m_stopDetectionHasBeenInvoked;
        private Thread m_discoveryThread;
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("EmbeddedDiscoveryManager", SourceLevels.Information);

        public event EventHandler ReachedWarningPollCount;
        public event EventHandler DiscoveryHasFinished;
        public event EventHandler<List<ManagementObject>> AdaptersHaveBeenDiscovered;

        public void StartDiscoveryThread()
        {
            // m_discoveryThread is never reset, so after the first start every later call only
            // logs an error, even once discovery has finished.
            if (m_discoveryThread != null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DiscoveryThread already running");
            }
            else
            {
                m_discoveryThread =
                    new Thread(new ThreadStart(DoDiscoveryPollingLoop))
                    {
                        Name = "Embedded NIC discovery",
                        IsBackground = true,
                        Priority = ThreadPriority.Normal
                    };
                UtilsLib.ThreadManager.Add(m_discoveryThread);
                m_discoveryThread.Start();
            }
        }

        public void SetDetectionHasStopped()
        {
            // Calling this before StartDiscoveryThread logs an error and leaves the flag unset.
            if (m_discoveryThread == null)
            {
	            s_trace.TraceEvent(TraceEventType.Error, 
					0, "No DiscoveryThread available");
            }
            else
            {
				s_trace.TraceEvent(TraceEventType.Verbose, 
					0, "SetDetectionHasStopped has been invoked");
                m_stopDetectionHasBeenInvoked = true;
            }
        }

        private void DoDiscoveryPollingLoop()
        {
            try
            {
                int msBetweenQueries = 2000;
                int indexOfQuery = 0;
                int lastNumOfObjectsReturned = 0;
                int prevRetries = 0;
                // Worked timing: the wait is 2 s after queries 1 to 4 and 5 s from query 5 on, so
                // a full 30-query run sleeps about 4 times 2 plus 26 times 5, or 138 s.
                while (!m_stopDiscoveryHasBeenInvoked && indexOfQuery < 30)
                {
                    try
                    {
                        lock (m_lock)
                        {
                            s_trace.TraceEvent(TraceEventType.Information,
                                0,
                                "DoDiscoveryPollingLoop iteration {0} called", indexOfQuery);

                            using (var q = new WmiQuery(EmbeddedPciDiscoveryQueryStr, s_trace))
                            {
                                q.Run();
                                // Changes are detected by count only, so a swapped adapter with
                                // the same total is not reported. Because the last count starts at
                                // 0, a query returning nothing counts as unchanged, and five empty
                                // results in a row end discovery.
                                if (lastNumOfObjectsReturned == q.NumResults)
                                    prevRetries++;
                                else
                                {
                                    prevRetries = 0;
                                    lastNumOfObjectsReturned = q.NumResults;
                                    if (q.NumResults != 0)
                                        AdaptersHaveBeenDiscovered?.Invoke(this,
                                            q.Objects.Cast<ManagementObject>().ToList());
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // An exception in one query is logged and the loop moves on, and that
                        // iteration still counts toward the 30-query limit.
                        s_trace.TraceEvent(TraceEventType.Error,
                            0,
                            "DoDiscoveryPollingLoop: Adapter discovery threw {0}", exc);
                    }

                    ++indexOfQuery;

                    // Example: counts 3,3,3,3,3,3 raise the event on query 1, then reach five
                    // unchanged results on query 6 and set the stop flag. The loop still sleeps
                    // once more before it checks the flag.
                    if (prevRetries >= 5)
                    {
                        s_trace.TraceEvent(TraceEventType.Information,
                            0,
                            "DoDiscoveryPollingLoop: WMI query returned the same result more than {0} times: discovery is stopped.",
                            5);
                        m_stopDiscoveryHasBeenInvoked = true;
                    }

                    if (indexOfQuery >= 5 || m_stopDetectionHasBeenInvoked)
                        msBetweenQueries = 5000;
                    // Testing for equality raises the warning only once per run, right after the
                    // tenth query.
                    if (indexOfQuery == 10)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning,
                            0,
                            "DoDiscoveryPollingLoop: discovery and setup is slow");
                        ReachedWarningPollCount?.Invoke(this, EventArgs.Empty);
                    }

                    Thread.Sleep(msBetweenQueries);
                }

                DiscoveryHasFinished?.Invoke(this, null);
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    0,
                    "DoDiscoveryPollingLoop threw {0}", exc);
                // Errors outside the per-query catch end the thread without raising
                // DiscoveryHasFinished, and they are rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }
    }
}
