/*
 * Implements the WinTimer counter pair with the high-resolution Kernel32 QueryPerformanceCounter
 * and QueryPerformanceFrequency, tracing reported errors through the supplied source. Frequency is
 * in counts per second, which lets WinTimer turn a difference of counts into seconds.
 */
using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.TalbeVik.Platform
{
    #region Synopsis
    /// <summary>
    ///     SynopsiS:
    ///         Very Accurate Performance counter
    ///
    ///     Details:
    ///         Abstraction of windows QueryPerformanceCounter and QueryPerformanceFrequency using Imports.
    /// </summary>
    #endregion
    public class PerformanceCounter : WinTimer
    {
        private readonly SeverityTraceSource trace;

        public PerformanceCounter(SeverityTraceSource trace)
        {
            this.trace = trace;
        }

        /// <summary>
        /// The count is returned in both branches, so an error shows up only in the trace.
        /// </summary>
        protected override long ReadCount()
        {
            int errorCode;
            long count;

            errorCode = Kernel32.QueryPerformanceCounter(out count);
            if (errorCode != 0)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("QueryPerformanceCounter failed with error {0}. Got Count of {1}", errorCode, count));
            }

            return count;
        }

        protected override void InitialiseFrequency()
        {
            int errorCode;
            long frequency;

            // The value read here is stored in Frequency and used by every later duration
            // calculation, until Initialise is called again.
            errorCode = Kernel32.QueryPerformanceFrequency(out frequency);
            if (errorCode != 0)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("QueryPerformanceFrequency failed with error {0}. Got frequency of {1}", errorCode, frequency));
            }
            Frequency = frequency;
        }
    }
}
