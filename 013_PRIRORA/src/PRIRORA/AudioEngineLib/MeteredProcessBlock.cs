namespace PRIRORA.AudioEngineLib
{
    using System.Collections.Generic;

    /// <summary>
    /// Process Block containing a list of MeterIDs.
    /// </summary>
    public abstract class MeteredProcessBlock : ProcessBlock, IMeteredProcessBlock
    {
        List<MeterID> m_meterIDs;

        /// <summary>
        /// MeteredProcessBlock constructor for blocks that will have a single meter.
        /// </summary>
        protected MeteredProcessBlock(ISendsToConnections connections, int blockNum, MeterID meterID)
            : base(connections, blockNum)
        {
            m_meterIDs = new List<MeterID>();
            m_meterIDs.Add(meterID);
        }

        /// <summary>
        /// MeteredProcessBlock constructor or blocks that will have multiple meters
        /// </summary>
        public MeteredProcessBlock(ISendsToConnections connections, int num, List<MeterID> meterIDs)
            : base(connections, num)
        {
            // Copies the caller's list, so later changes to that list do not reach this block.
            m_meterIDs = new List<MeterID>(meterIDs);
        }

        private void AllocateAspect()
        {
        }

        /// <summary>
        /// Returns the list through its read-only interface. Callers can still cast it back to a
        /// List and change it.
        /// </summary>
        public IReadOnlyList<MeterID> MeterIDList
        {
            get
            {
                return m_meterIDs;
            }
        }
    }
}
