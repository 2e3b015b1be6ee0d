/*
 * Adds a separate output gain to a crossfading EQ. The value is stored locally and multiplied into
 * whatever total output gain the base class computes. Setting it sends the coefficient message
 * again under the block's lock.
 */
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    public abstract class CrossfadingEqWithGainFxProcess : CrossfadingEqFxProcess
    {
        private double m_outputGain;

        protected CrossfadingEqWithGainFxProcess(ISendsToConnections connections, int eqNum, int numBiquads, int outputStartSlot, int initMsgCode, int getUsedMsgCode, int getInStateMsgCode, int setInStateMsgCode, int getInputRouteMsgCode, int setInputRouteMsgCode, int getCoeffsMsgCode, int setCoeffsMsgCode, string typeId)
            : base(connections, eqNum, numBiquads, outputStartSlot, initMsgCode, getUsedMsgCode, getInStateMsgCode, setInStateMsgCode, getInputRouteMsgCode, setInputRouteMsgCode, getCoeffsMsgCode, setCoeffsMsgCode, typeId)
        {
        }

        public override void Init()
        {
            // Set before base.Init() so that any call to GetTotalOutputGain during the base
            // initialisation already sees unity gain.
            m_outputGain = 1.0;
            base.Init();
        }

        public double OutputGain
        {
            set
            {
                lock (m_lock)
                {
                    m_outputGain = value;
                    // SendCoeffsMessage is called inside the lock, so the gain cannot change while
                    // the message is built.
                    SendCoeffsMessage();
                }
            }
        }

        protected override double GetTotalOutputGain()
        {
            // For example, a base gain of 0.5 and an output gain of 2.0 give 1.0.
            return base.GetTotalOutputGain()*m_outputGain;
        }
    }
}
