/*
 * Checks that the performance-counter timer and the tick-count timer agree, by timing the same
 * sleep with both and testing that the ratio of their durations lies near 1. RunTest runs the
 * check synchronously and traces the outcome along with the raw figures. RunTestAsync runs a fixed
 * 3000 ms check on a background thread registered with ThreadManager.
 */
using System;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Platform
{
    public class WinTimerTest
    {
        private readonly PerformanceCounter perfCounter;
        private readonly TickCounter tickCounter;

        private readonly double tolerance;
        /// <summary>
        /// Static, so every instance traces to one source; it is also handed to the
        /// PerformanceCounter, so counter errors appear in the same place.
        /// </summary>
        protected static SeverityTraceSource s_trace = new SeverityTraceSource("WinTimerTest", System.Diagnostics.SourceLevels.Information);

        public WinTimerTest(double tolerance = 0.2)
        {
            // Permit an amount of variation in the Frequency ratio
            // to pass the test
            this.tolerance = tolerance;
            perfCounter = new PerformanceCounter(s_trace);
            tickCounter = new TickCounter();
        }

        // Ratio of performance counter duration to tick count duration,
        // so the expected value will be 1.
        private double GetRatio(out double tickElapsed, out double pcElapsed)
        {
            tickElapsed = tickCounter.Duration;
            pcElapsed = perfCounter.Duration;

            // A tick duration of exactly 0, as a durationMs of 0 can give, is reported as ratio 0,
            // which fails any tolerance below 1.
            if (tickElapsed.Equals(0))
            {
                return 0;
            }
            return pcElapsed / tickElapsed;
        }

        /// <summary>
        /// Both bounds are exclusive: with the default tolerance 0.2 a ratio must lie strictly
        /// between 0.8 and 1.2, so exactly 1.2 fails.
        /// </summary>
        private bool IsWithinTolerance(double ratio)
        {
            // Is ration inside our tolerance about 1?
            if (ratio > 1.0d - tolerance && ratio < 1.0d + tolerance)
            {
                return true;
            }

            return false;
        }

        public bool RunTest(int durationMs)
        {
            // Both timers start and stop in the same order, so each measures nearly the same
            // interval; the small gap between the paired calls is part of what the tolerance
            // absorbs.
            perfCounter.Start();
            tickCounter.Start();
            Thread.Sleep(durationMs);
            perfCounter.Stop();
            tickCounter.Stop();

            // Frequency is read only to be traced.
            var frequency = perfCounter.Frequency;
            double ratio, tickElapsed, pcElapsed;

            // Example: a 3000 ms sleep measured as 3.0 s by ticks and 3.1 s by the performance
            // counter gives 3.1 / 3.0 ≈ 1.033, which passes.
            ratio = GetRatio(out tickElapsed, out pcElapsed);

            bool res = IsWithinTolerance((ratio));
            System.Diagnostics.TraceEventType eventType;
            // On failure the details are traced at Error alongside the failure message; on success
            // they go out at Verbose.
            if (res == false)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Ratio outside of test limits. QueryPerformanceCounter does not match GetTickCount!");
                eventType = System.Diagnostics.TraceEventType.Error;
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Ratio inside of test limits. QueryPerformanceCounter matches GetTickCount");
                eventType = System.Diagnostics.TraceEventType.Verbose;
            }
            s_trace.TraceEvent(eventType, 0, "QueryPerformanceFrequency: {0}", frequency);
            s_trace.TraceEvent(eventType, 0, "QueryPerformanceCounter: {0}", pcElapsed);
            s_trace.TraceEvent(eventType, 0, "GetTickCount: {0}", tickElapsed);
            s_trace.TraceEvent(eventType, 0, "Ratio: {0}", ratio);

            return res;
        }

        private void RunTestThread()
        {
            ThreadManager.Add((string)null);
            RunTest(3000);
        }

        /// <summary>
        /// The background thread does not keep the process alive, and RunTestThread discards
        /// RunTest's result, so the trace is the only record of the outcome.
        /// </summary>
        public void RunTestAsync()
        {
            var testThread = new Thread(RunTestThread)
            {
                IsBackground = true,
                Name = "WinTimerTest"
            };
            ThreadManager.Add(testThread);
            testThread.Start();
        }
    }
}
