/*
 * Shared base for dynamics blocks with a main input, a side-chain input, a filter switch and two
 * filter values. Each subclass supplies its own message codes and output slot bases through the
 * constructor. The setters here store a value and send it under m_lock with those codes. The
 * engine receives one side-chain feed: the external route when UseExternalSidechain is on,
 * otherwise the main input route. Every route change that affects it sends the feed again.
 */
using System.Collections.Generic;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public abstract partial class DynProcessBlock: MeteredProcessBlock, ISampleRateAwareProcess
    {                
        protected int m_inputRoute;
        protected int m_sidechainRoute;
        /// <summary>
        /// Private, unlike the routes, so subclasses see its effect only through
        /// GetSidechainFeedRoute.
        /// </summary>
        private bool m_useExternalSidechain;
        protected bool m_filtIn;
        protected double m_sampleRate;
        protected double m_HpfFreqW0;
        protected double m_LpfFreqW0;
        private readonly int m_setInputRouteMessageCode;
        private readonly int m_setSidechainRouteMessageCode;
        private readonly int m_setFiltInMessageCode;
        private readonly int m_setSampleRateMessageCode;
        private readonly int m_setHpfFreqMessageCode;
        private readonly int m_setLpfFreqMessageCode;
        private readonly int m_mainOutputStartSlot;
        private readonly int m_keyOutputStartSlot;

        /// <summary>
        /// Wraps the single meter type in a one-element list and hands everything to the overload
        /// that takes a list.
        /// </summary>
        protected DynProcessBlock(ISendsToConnections connections, int blockNum,
                                  int setInputRouteMessageCode, int setSidechainRouteMessageCode, int setFiltInMessageCode,
                                  int setHpfFreqMessageCode, int setLpfFreqMessageCode, int setSampleRateMessageCode,
                                  int mainOutputStartSlot, int keyOutputStartSlot, int meterType)
            : this(connections, blockNum, setInputRouteMessageCode, setSidechainRouteMessageCode, setFiltInMessageCode, setHpfFreqMessageCode, setLpfFreqMessageCode, setSampleRateMessageCode, mainOutputStartSlot, keyOutputStartSlot, new List<int> {meterType}) {}

        /// <summary>
        /// Switching sends the feed at once under the side-chain code: m_sidechainRoute when on,
        /// m_inputRoute when off.
        /// </summary>
        public void UseExternalSidechain(bool useExternalSidechain)
        {
            lock (m_lock)
            {
                m_useExternalSidechain = useExternalSidechain;
                SendSidechainRoute();
            } // lock
        } // UseExternalSidechain

        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(m_setSampleRateMessageCode, m_sampleRate);
                } // lock
            }
        }

        public override int NumOutputs
        {
            get { return 2; }
        } // NumOutputs

        public override int NumInputs
        {
            get { return 2; }
        } // NumInputs

        /// <summary>
        /// Locks m_lock again even when the caller already holds it. C# locks are re-entrant on the
        /// same thread, so the nested lock does not block.
        /// </summary>
        protected int GetSidechainFeedRoute()
        {
            lock (m_lock)
            {
                return m_useExternalSidechain
                           ? m_sidechainRoute
                           : m_inputRoute;
            } // lock
        } // GetSidechainFeedRoute

        private void SendSidechainRoute()
        {
            lock (m_lock)
            {
                SendIntMessage(m_setSidechainRouteMessageCode, GetSidechainFeedRoute());
            } // lock
        } // SendSidechainRoute

        public bool FiltIn
        {
            set
            {
                lock (m_lock)
                {
                    m_filtIn = value;
                    SendBoolMessage(m_setFiltInMessageCode, m_filtIn);
                } // lock
            }
        } // FiltIn

        /// <summary>
        /// Stored as a double but sent narrowed to float, as is the low-pass value below.
        /// </summary>
        public double HpfFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    m_HpfFreqW0 = value;
                    SendFloatMessage(m_setHpfFreqMessageCode, (float) m_HpfFreqW0);
                } // lock
            }
        } // HpfFreqW0

        public double LpfFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    m_LpfFreqW0 = value;
                    SendFloatMessage(m_setLpfFreqMessageCode, (float) m_LpfFreqW0);
                } // lock
            }
        } // LpfFreqW0

        /// <summary>
        /// With the external side chain off, SetInputRoute(0, 5) sends 5 under the input-route code
        /// and again under the side-chain code. SetInputRoute(1, 8) only stores 8 until the
        /// external side chain is turned on. Other indexes are ignored.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                if (input == 0)
                {
                    m_inputRoute = route;
                    SendIntMessage(m_setInputRouteMessageCode, m_inputRoute);
                    if (!m_useExternalSidechain)
                        SendSidechainRoute();
                }
                else if (input == 1)
                {
                    m_sidechainRoute = route;
                    if (m_useExternalSidechain)
                        SendSidechainRoute();
                } // if
            } // lock
        } // SetInputRoute

        /// <summary>
        /// Returns the raw stored routes, not the resolved feed; any other index yields silence.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                if (input == 0)
                    return m_inputRoute;
                else if (input == 1)
                    return m_sidechainRoute;
                else
                    return FixedRoutes.SILENCE;
            } // lock
        } // GetInputRoute

        /// <summary>
        /// Only output 1 maps to the key range; 0 and every other index map to the main range, both
        /// offset by Num. With Num 4, output 1 gives m_keyOutputStartSlot + 4.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            int slot;
            if (output == 1)
                slot = m_keyOutputStartSlot;
            else
                slot = m_mainOutputStartSlot;

            return slot + Num;
        } // GetOutputSlot
    } // DynProcessBlock
} // PRIRORA.AudioEngineLib
