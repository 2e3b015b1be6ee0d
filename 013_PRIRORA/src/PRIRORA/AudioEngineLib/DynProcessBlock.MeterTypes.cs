using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AudioEngineLib
{
    public abstract partial class DynProcessBlock
    {
        /// <summary>
        /// Keeps the message codes and output slots of the block, and gives it one meter of each
        /// meter type, numbered by the block.
        /// </summary>
        protected DynProcessBlock(ISendsToConnections connections, int blockNum,
                                  int setInputRouteMessageCode, int setSidechainRouteMessageCode, int setFiltInMessageCode,
                                  int setHpfFreqMessageCode, int setLpfFreqMessageCode, int setSampleRateMessageCode,
                                  int mainOutputStartSlot, int keyOutputStartSlot, List<int> meterTypes)
            : base(connections, blockNum, meterTypes.Select(meterType => new MeterID(meterType, blockNum)).ToList())
        {
            m_setInputRouteMessageCode = setInputRouteMessageCode;
            m_setSidechainRouteMessageCode = setSidechainRouteMessageCode;
            m_setFiltInMessageCode = setFiltInMessageCode;
            m_setHpfFreqMessageCode = setHpfFreqMessageCode;
            m_setLpfFreqMessageCode = setLpfFreqMessageCode;
            m_setSampleRateMessageCode = setSampleRateMessageCode;
            m_mainOutputStartSlot = mainOutputStartSlot;
            m_keyOutputStartSlot = keyOutputStartSlot;
        }
    }
}
