using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Timing
{
    /// <summary>
    /// Class representing how often something is called and what the min and max time was.
    /// The caller calls SetMinMax.
    /// </summary>
    public class MinMaxTickTiming
    {
        #region Public methods

        /// <summary>
        /// Called from the caller to update the timings.
        /// </summary>
        /// <param name="value">The time to update with.</param>
        public void SetMinMax(ulong value)
        {
            // Values are in whatever unit the caller passes; ToString prints them with no
            // conversion.
            if (value < min)
                min = value;
            if (value > max)
                max = value;
            total += value;
            ++count;
        }

        public void Reset()
        {
            // Same start values as a new instance, so the first sample after Reset sets the
            // minimum and maximum.
            min = ulong.MaxValue;
            max = 0;
            total = 0;
            count = 0;
        }

        public override string ToString()
        {
            if (count == 0)
                return "No data.";

            // Total divided by count is unsigned integer division, so the average drops its
            // fraction, e.g. 7/2 gives 3.
            return $"Min {min,5:0.000}, " + $"Max {max,9:####0.000}, " + $"Ave {total / count,5:0.000}, " + $"Count {count}";
        }

        #endregion

        #region Private Data

        private ulong min = ulong.MaxValue;
        private ulong max;
        private ulong total;
        /// <summary>
        /// Count is a uint, so it wraps back to zero after about four billion calls.
        /// </summary>
        private uint count;

        #endregion
    }

    /// <summary>
    /// Class to create profiling data so that we can see what's up...
    /// </summary>
    public sealed class UsingStopwatch : IDisposable
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("UsingStopwatch");
        private readonly SeverityTraceSource traceSource;
        private readonly long startTicks;
        private readonly string tag;
        private readonly List<float> durations;

        /// <summary>
        /// Constructor mostly logs the start.
        /// </summary>
        /// <param name="debugString">The string to display in the diagnostics when we exit.</param>
        /// <param name="traceSource">Optional tracing source.</param>
        /// <param name="allDurations">Optional place to copy the duration to (rather than log it as we exit).</param>
        public UsingStopwatch(string debugString, SeverityTraceSource traceSource = null, List<float> allDurations = null)
        {
            // Falls back to the shared logger when no trace source is given.
            this.traceSource = traceSource ?? logger;
            tag = debugString;
            durations = allDurations;
            // With a list given, nothing is logged at start or end; the duration is only added to
            // the list.
            if (durations == null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "{0} started", tag);
            }

            // Taken last, so the start trace is not part of the measured time.
            startTicks = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Mark as IDisposable - this is required when "using" this class - which carries out the profiling.
        /// </summary>
        public void Dispose()
        {
            // Measured from construction to Dispose, so the using block must wrap only the work
            // being timed.
            float ms = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - startTicks);

            if (durations == null)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} took {1:N2}ms", tag, ms);
            }
            else
            {
                durations.Add(ms);
            }
        }

        /// <summary>
        /// Get the average, minimum and maximum values in the list - plus the number of values as a string.
        /// </summary>
        /// <param name="allTimes">List of time values (in ms).</param>
        /// <returns>String representation of all this data.</returns>
        public static string GetAvgMinMaxAndCountString(List<float> allTimes)
        {
            // Checked first because Average, Min and Max throw on an empty list.
            if (allTimes.Count == 0)
            {
                return "No profiling information yet";
            }

            return string.Format("avg = {0:N3}, min {1:N3}, max {2:N3}, samples {3}.", allTimes.Average(), allTimes.Min(), allTimes.Max(), allTimes.Count);
        }

        /// <summary>
        /// Get more detailed data as to how many entries in the list are in each of the divisions in the list.
        /// </summary>
        /// <param name="allTimes">List of time values (in ms).</param>
        /// <param name="durationGroupMs">The bucket widths.</param>
        /// <returns>String representation of the buckets.</returns>
        public static string GetDetailedTimingString(List<float> allTimes, float durationGroupMs = 5.0f)
        {
            // Buckets are cumulative upper bounds: with width 5 and times 2, 3 and 12, the lines
            // read "Less than 5.00ms (2 entries)" and "Less than 15.00ms (1 entries)", and the
            // empty 10ms bucket is left out.
            float nextUpperBoundMs = durationGroupMs;
            int total = allTimes.Count;
            int soFar = 0;
            string distributionString = "";

            do
            {
                int last = soFar;
                // Every pass recounts the whole list, so cost grows with the number of buckets
                // times the list size.
                soFar = allTimes.Count(x => x < nextUpperBoundMs);
                float percentSoFar = (soFar * 100.0f) / total;
                if (last != soFar)
                {
                    int countThisBucket = soFar - last;
                    distributionString += $" Less than {nextUpperBoundMs:N2}ms ({countThisBucket} entries, Total: {soFar}/{total} = {percentSoFar:N2}%){Environment.NewLine}";
                }

                nextUpperBoundMs += durationGroupMs;
            } while (soFar != total);

            return distributionString;
        }
    }
}
