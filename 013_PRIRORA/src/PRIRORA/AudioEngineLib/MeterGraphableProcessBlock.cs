using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Contains the information necessary for the meter graphing software to request the graph data from the DSP.
    /// </summary>
    public class MeterGraphID
    {
        private readonly int m_meterType;
        private readonly int m_blockNum;
        private readonly int m_numMetersPerBlock;
        private readonly int m_meterOffset;
        private readonly int m_numMeters;

        /// <param name="meterType">Meter type</param>
        /// <param name="blockNum">Block num</param>
        /// <param name="numMetersPerBlock">Number of meters per block, which the graphing software uses to figure out an index to use which is fixed throughout the existence of the app.</param>
        /// <param name="meterOffset">Used when a block's meter starts at a number higher than 0.</param>
        /// <param name="numMeters">The number of meters to return; defaults to numMetersPerBlock if this variable is not present.</param>
        public MeterGraphID(int meterType, int blockNum, int numMetersPerBlock, int meterOffset = 0, int? numMeters = null)
        {
            m_meterType = meterType;
            m_blockNum = blockNum;
            m_numMetersPerBlock = numMetersPerBlock;
            m_meterOffset = meterOffset;
            // Without numMeters every meter of the block is graphed.
            m_numMeters = numMeters ?? numMetersPerBlock;
        }

        public int MeterType => m_meterType;
        public int BlockNum => m_blockNum;
        public int NumMetersPerBlock => m_numMetersPerBlock;
        public int MeterOffset => m_meterOffset;
        public int NumMeters => m_numMeters;

        public MeterEntry GetFirstMeterEntry()
        {
            // Index of the first meter: block 3 with 4 meters per block and offset 1 gives 3*4 + 1
            // = 13. MeterType is truncated to short.
            return new MeterEntry((short)MeterType, BlockNum * NumMetersPerBlock + MeterOffset);
        }
    }

    public abstract class GraphableProcessBlock : ProcessBlock, IGraphableProcessBlock
    {
        private readonly IReadOnlyList<MeterGraphID> m_meterGraphIDList;

        protected GraphableProcessBlock(ISendsToConnections connections, int blockNum, MeterGraphID meterGraphID)
            : base(connections, blockNum)
        {
            // Copies the given list so later changes by the caller do not affect this block.
            m_meterGraphIDList = new List<MeterGraphID> { meterGraphID };
        }

        protected GraphableProcessBlock(ISendsToConnections connections, int num, List<MeterGraphID> meterGraphIDs)
            : base(connections, num)
        {
            m_meterGraphIDList = new List<MeterGraphID>(meterGraphIDs);
        }

        public IReadOnlyList<MeterGraphID> MeterGraphIDList => m_meterGraphIDList;
    }
}
