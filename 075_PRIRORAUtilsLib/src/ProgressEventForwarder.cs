namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Forwards a job's progress into a <see cref="ProgressCombiner"/> as one of its reporters, with the weight given (e.g.
    /// the audio server's project save, 80 of its shut-down progress).
    /// </summary>
    public sealed class ProgressEventForwarder
    {
        private readonly ProgressCombiner m_combiner;
        private readonly int m_reporterId;

        public ProgressEventForwarder(ProgressCombiner combiner, int weight)
        {
            m_combiner = combiner;
            m_reporterId = combiner.RegisterProgressReporter(weight);
        }

        /// <summary>A handler for the job's progress events.</summary>
        public void UpdateProgress(object sender, ProgressEventArgs e)
        {
            m_combiner.UpdateProgress(m_reporterId, e.PercentProgress);
        }
    }
}
