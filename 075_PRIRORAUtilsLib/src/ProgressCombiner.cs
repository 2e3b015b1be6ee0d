using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int percentProgress)
        {
            PercentProgress = percentProgress;
        }

        public int PercentProgress { get; }
    }

    /// <summary>
    ///     Combines the progress of several reporters, each weighted, into one percentage.
    /// </summary>
    public class ProgressCombiner
    {
        private readonly object m_lock = new object();
        private readonly List<KeyValuePair<int, int>> m_reporters = new List<KeyValuePair<int, int>>(); // weight, percent

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <returns>The id to pass to <see cref="UpdateProgress"/>.</returns>
        public int RegisterProgressReporter(int weight)
        {
            lock (m_lock)
            {
                m_reporters.Add(new KeyValuePair<int, int>(weight, 0));
                return m_reporters.Count - 1;
            }
        }

        public void UpdateProgress(int reporterId, int percent)
        {
            int combined;
            lock (m_lock)
            {
                m_reporters[reporterId] = new KeyValuePair<int, int>(m_reporters[reporterId].Key, Math.Max(0, Math.Min(100, percent)));
                int totalWeight = m_reporters.Sum(r => r.Key);
                combined = totalWeight == 0 ? 100 : m_reporters.Sum(r => r.Key * r.Value) / totalWeight;
            }

            ProgressChanged?.Invoke(this, new ProgressEventArgs(combined));
        }
    }
}
