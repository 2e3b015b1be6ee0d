/*
 * Keeps a rolling, time-limited history of FFT analyser readings for a display. Each write stamps
 * the reading with the time elapsed since the previous one, or since the series start, and appends
 * it to a queue. Oldest entries are dropped until the summed intervals fit the maximum length.
 * Events report each write, each new series and each clear.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Tools {
    public class FftAnalyserHistory {
        public FftAnalyserHistory(TimeSpan maxLength) {
            this.maxLength = maxLength.Ticks;
        }

        /// <summary>
        /// Builds a new array on every call, oldest entry first.
        /// </summary>
        public TimedValues[] Values => historyQueue.ToArray();

        public TimedValues MostRecentValues { get; private set; }

        public event Action<FftAnalyserValues> NewValuesWritten;
        public event Action<DateTime> NewSeriesStarted;
        public event Action Cleared;

        public void Clear() {
            historyLength = 0;
            MostRecentValues = null;
            historyQueue.Clear();
            Cleared?.Invoke();
        }

        /// <summary>
        /// Readings timed before yearZero are ignored, and no event is raised for them.
        /// </summary>
        public void WriteToHistory(FftAnalyserValues values, DateTime timestamp, DateTime yearZero) {
            if (timestamp < yearZero)
                return;

            TimeSpan interval;
            // On a first write, or when the last entry is at or before yearZero, the interval is
            // measured from yearZero and the queue is kept.
            if (MostRecentValues == null || MostRecentValues.Timestamp <= yearZero) {
                interval = timestamp - yearZero;
                NewSeriesStarted?.Invoke(yearZero);
            } else if (MostRecentValues.YearZero == yearZero) {
                interval = timestamp - MostRecentValues.Timestamp;
            } else { // time base has changed; clear history, start anew
                Clear();
                interval = timestamp - yearZero;
                NewSeriesStarted?.Invoke(yearZero);
            }
            var timedValues = new TimedValues(new FftAnalyserValues(values), timestamp, interval, yearZero);
            historyQueue.Enqueue(timedValues);
            MostRecentValues = timedValues;

            // expire old values
            historyLength += interval.Ticks;
            // With a 10 s limit and intervals of 4, 4 and 4 s, the total is 12, so the first entry
            // is dropped, leaving 8. If the queue empties, the total resets to 0.
            while (historyLength > maxLength) {
                historyLength = historyQueue.Count == 0 ? 0 : historyLength - historyQueue.Dequeue().Interval.Ticks;
            }
            NewValuesWritten?.Invoke(timedValues.Values);
        }

        private readonly long maxLength;
        /// <summary>
        /// Sum of the queued entries' intervals in ticks, kept in step with the queue.
        /// </summary>
        private long historyLength;
        private readonly Queue<TimedValues> historyQueue = new Queue<TimedValues>();

        public class TimedValues {
            public TimedValues(FftAnalyserValues values, DateTime timestamp, TimeSpan interval, DateTime yearZero) {
                Values = values;
                Timestamp = timestamp;
                Interval = interval;
                YearZero = yearZero;
            }
            public FftAnalyserValues Values { get; }
            public DateTime Timestamp { get; }
            public TimeSpan Interval { get; } // interval since previous log
            public DateTime YearZero { get; } // start of time base the values were logged for
        }
    }
}
