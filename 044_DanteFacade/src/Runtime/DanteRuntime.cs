/*
 * Runs the Dante native runtime from a managed loop and collects timing statistics about how
 * punctually it is driven. The constructor checks both arguments, takes the native runtime from
 * the environment's Id pointer, and creates a HotThrottler that every error trace in the loop
 * passes through via Module1.ShouldTrace. DanteEventLoop calls CheckRuntimeStepPunctuality and
 * then RuntimeStep on each pass until the caller's predicate returns false; a failure in one pass
 * is traced and the loop continues. TimingStats objects hold the readings, and PrintProfileData
 * writes them out as one trace message.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DanteFacade.Runtime
{
    //==========================================================================
    internal class TimingStats
    {
        //======================================================================
        public ulong Min
        {
            get
            {
                return m_readingMin;
            }
        }

        public ulong Max
        {
            get
            {
                return m_readingMax;
            }
        }

        public ulong Average
        {
            get
            {
                ulong nReadingCount = m_readingCount;

                if (nReadingCount > 0)
                {
                    // Rounds the mean with Math.Round's default to-even rule: readings 2 and 3
                    // give 2.5, reported as 2, while 1 and 2 give 1.5, also reported as 2.
                    return (ulong)Math.Round((double)m_readingTotal / (double)nReadingCount);
                }

                // With no readings the average is 0 rather than a division by zero.
                return 0;
            }
        }


        //======================================================================
        public void AddReading(ulong reading)
        {
            m_readingTotal += reading;

            m_readingMin = Math.Min(m_readingMin, reading);

            m_readingMax = Math.Max(m_readingMax, reading);

            ++m_readingCount;
        }


        //======================================================================
        public TimingStats()
        {
            m_readingCount = 0;
            m_readingTotal = 0;
            // Min starts at ulong.MaxValue so the first reading always replaces it; with no
            // readings Min still reports that value.
            m_readingMin = ulong.MaxValue;
            m_readingMax = 0;
        }


        //======================================================================
        private ulong m_readingCount;
        private ulong m_readingTotal;
        private ulong m_readingMin;
        private ulong m_readingMax;
    }


    //==============================================================================
    public abstract partial class DanteRuntime
    {
        //==============================================================================
        public unsafe DanteRuntime(DapiEnvironment dapiEnvironment, System.Diagnostics.TraceSource traceSource)
        {
            if (dapiEnvironment == null)
            {
                // Both arguments are required; nulls throw before any field is set.
                throw new ArgumentNullException("dapiEnvironment");
            }

            if (traceSource == null)
            {
                throw new ArgumentNullException("traceSource");
            }

            m_trace = traceSource;

            // Both trace sites in DanteEventLoop pass this same throttler to Module1.ShouldTrace,
            // so step-result errors and caught exceptions share one throttling state.
            m_hotThrottler = new HotThrottler(0.01, 500, 1.0);

            // The environment's Id is treated as a pointer to the native DAPI object, from which
            // the runtime pointer is taken.
            NativeDapi* dapi = (NativeDapi*)dapiEnvironment.Id.ToPointer();
            
            m_runtime = Module1.dapi_get_runtime(dapi);
        }


        // For overriding.
        //
        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool RuntimeWorkIsAvailable();
        protected abstract void RuntimeSubmitExternalRequests(uint remainingMs);
        
        /// The core event loop for the Dante API.  This typically won't return until
        /// RunLoop returns false. */
        public unsafe uint DanteEventLoop(Func<bool> RunLoop)
        {
            m_trace.TraceEvent(TraceEventType.Information, 0, "Dante Event Loop starting");

            try
            {
                // RunLoop is checked before every pass, including the first, so a predicate that
                // starts false returns at once without stepping.
                while (RunLoop())
                {
                    // Catching inside the loop keeps one failed step from ending it; the exception
                    // is traced, subject to the throttler, and the next pass begins.
                    try
                    {
                        CheckRuntimeStepPunctuality();

                        uint ret = RuntimeStep(m_runtime);

                        // A nonzero step result is only logged; the loop carries on regardless.
                        if ((ret != 0) && Module1.ShouldTrace(m_hotThrottler))
                        {
                            object[] args = new object[1];
                            string str = Module1.ResultToString((Result)ret);
                            args[0] = str;
                            m_trace.TraceEvent(TraceEventType.Error, 0, "RuntimeStep returned: {0}", args);
                        }
                    }
                    catch (Exception exception)
                    {
                        if (Module1.ShouldTrace(m_hotThrottler))
                        {
                            object[] args = new object[1];
                            args[0] = exception;
                            m_trace.TraceEvent(TraceEventType.Error, 0, "Dante Event Loop: failed with {0}", args);
                        }
                    }
                }
            }
            finally
            {
                // The closing trace sits in finally, so it is written even if RunLoop itself
                // throws, which the inner catch does not cover.
                m_trace.TraceEvent(TraceEventType.Information, 0, "Dante Event Loop returning");
            }

            // Returns 0 on every normal exit.
            return 0;
        }
        
        //==============================================================================
        /// Print profile data collected since the last print and reset the profile stats. */
        protected void PrintProfileData()
        {
            StringBuilder sb = new StringBuilder();

            // Each line shows one TimingStats as min, max and rounded average; a stat with no
            // readings prints Min as 18446744073709551615 and average 0.
            sb
                .AppendLine()
                .AppendFormat("Runtime step interval: min {0,3}, max {1,5}, av {2,4}", m_runtimeStepIntervalStats.Min, m_runtimeStepIntervalStats.Max, m_runtimeStepIntervalStats.Average)
                .AppendLine()
                .AppendFormat("Submit duration:       min {0,3}, max {1,5}, av {2,4}", m_submitDurationStats.Min, m_submitDurationStats.Max, m_submitDurationStats.Average)
                .AppendLine()
                .AppendFormat("Submit overrun:        min {0,3}, max {1,5}, av {2,4}", m_submitOverrunStats.Min, m_submitOverrunStats.Max, m_submitOverrunStats.Average)
                .AppendLine()
                .AppendFormat("Process interval:      min {0,3}, max {1,5}, av {2,4}", m_processIntervalStats.Min, m_processIntervalStats.Max, m_processIntervalStats.Average)
                .AppendLine()
                .AppendFormat("Process duration:      min {0,3}, max {1,5}, av {2,4}", m_processDurationStats.Min, m_processDurationStats.Max, m_processDurationStats.Average)
                .AppendLine()
                .Append("(interval = time between calls, duration = call duration, overrun = excess time taken)");

            m_trace.TraceInformation(sb.ToString());
        }


        //==============================================================================
        private unsafe void InitRuntime(NativeDapi* dapi)
        {
            m_runtime = Module1.dapi_get_runtime(dapi);
        }


        //==============================================================================
        private void CheckRuntimeStepPunctuality()
        {
            ulong tickCount = Win32.GetTickCount64();

            ulong prevTickCount = m_runtimeStepTickPrev;

            // A previous tick of zero marks the first call, which records no interval and only
            // stores the tick.
            if (prevTickCount != 0)
            {
                // We're interested in overage and underage periods.  It is assumed that the 
                // runtime step is called as soon after a submit as possible.  This means that 
                // these overage and underage periods deal with the client event handling, and 
                // since they are assumed to report short and punctual response times, regard all 
                // overages and underages as client problems.

                ulong intervalMs = tickCount - prevTickCount;

                m_runtimeStepIntervalStats.AddReading(intervalMs);

                
                // Only intervals over 3000 ms warn. For example, ticks 10000 then 13500 give 3500
                // ms, which is recorded and also traced with the running maximum.
                if (intervalMs > (ulong)PunctualityWarningThresholdMs)
                {
                    object[] args = new object[2];
                    args[0] = intervalMs;
                    args[1] = m_runtimeStepIntervalStats.Max;
                    m_trace.TraceEvent(TraceEventType.Warning, 0, "runtime step interval took {0} ms (max {1} ms).", args);
                }
            }

            m_runtimeStepTickPrev = tickCount;
        }


        //==============================================================================
        private void CheckProcessPunctuality(ulong preProcessTickCount)
        {
            // The duration runs from the supplied tick to now and is recorded on every call. The
            // interval runs from the previous call's end tick and is skipped on the first call,
            // when that tick is zero.
            ulong postInvokeTickCount = Win32.GetTickCount64();

            m_processDurationStats.AddReading(postInvokeTickCount - preProcessTickCount);

            ulong prevProcessTickCount = m_processTickPrev;

            if (prevProcessTickCount != 0)
            {
                m_processIntervalStats.AddReading(postInvokeTickCount - prevProcessTickCount);
            }

            m_processTickPrev = postInvokeTickCount;
        }


        //==============================================================================
        private unsafe dante_runtime* m_runtime;

        private System.Diagnostics.TraceSource m_trace;

        /// <summary>
        /// Zero means no step has been timed yet; CheckRuntimeStepPunctuality relies on that to
        /// skip the first interval.
        /// </summary>
        private ulong m_runtimeStepTickPrev = 0;
        private TimingStats m_runtimeStepIntervalStats = new TimingStats();
        private TimingStats m_submitDurationStats = new TimingStats();
        private TimingStats m_submitOverrunStats = new TimingStats();

        /// <summary>
        /// Same zero convention as m_runtimeStepTickPrev, used by CheckProcessPunctuality.
        /// </summary>
        private ulong m_processTickPrev = 0;
        private TimingStats m_processIntervalStats = new TimingStats();
        private TimingStats m_processDurationStats = new TimingStats();
        private HotThrottler m_hotThrottler;
        /// <summary>
        /// Interval in milliseconds above which a runtime step gap is traced as a warning.
        /// </summary>
        private static ulong PunctualityWarningThresholdMs = 3000;
        private static uint MaxDanteTimeoutMs = 10;
        private static uint MinDanteTimeoutMs = 1;
    }
}
