/*
 * Base for multi-tap delay effects. It keeps global settings (in-state, mix, dezip coefficient,
 * input route) plus one DelayTap per tap, and mirrors each change to the connections under a code
 * the subclass supplies. Every setter updates local state and sends the new value while holding
 * m_lock, so stored and sent values stay paired. ResendMessages writes the whole state in one init
 * message. Check queries each value with the matching Get code and compares it with the local
 * copy. Tap-level setters take a tap index that must lie in 0..NumTaps-1.
 */
using System.Collections.Generic;
using AudioEngine;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public abstract class MultiTapDelayProcess : MonoProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Band-pass coefficient count per tap. DelayTap.Reset sizes its array from this, and
        /// GetFilterCoeffs adds one LP/HP coefficient, giving 6 floats per tap.
        /// </summary>
        public const int NumBpCoeffsPerTap = 5;

        /// <summary>
        /// Pairs the code that queries a value (Get, used by Check) with the code that changes it
        /// (Set, used by the setters).
        /// </summary>
        protected struct GetSetMessageCodes
        {
            public int Get;
            public int Set;
            public GetSetMessageCodes(int @get, int set)
            {
                Get = @get;
                Set = set;
            }
        }

        readonly int m_initMsgCode;
        readonly GetSetMessageCodes m_usedMsgCodes;
        readonly GetSetMessageCodes m_getInState;
        readonly GetSetMessageCodes m_getInputRouteMsgCodes;
        readonly GetSetMessageCodes m_getMix;
        readonly GetSetMessageCodes m_getDezipCoeff;
        readonly GetSetMessageCodes m_getGain;
        readonly GetSetMessageCodes m_getFeedback;
        readonly GetSetMessageCodes m_getFilterType;
        readonly GetSetMessageCodes m_getFilterCoeffs;
        readonly GetSetMessageCodes m_getDelayTime;
        readonly GetSetMessageCodes m_getLfoDelta;
        readonly GetSetMessageCodes m_getLfoDepth;

        /// <summary>
        /// Filled once in the constructor. Init resets taps in place, so NumTaps never changes
        /// after construction.
        /// </summary>
        readonly List<DelayTap> m_taps = new List<DelayTap>();

        bool m_inState;
        double m_mix;
        float m_dezipCoeff;

        /// <summary>
        /// Taps are added before Init runs at the end, so Init's reset loop covers them. Only the
        /// input-route Set code goes to the base; its Get code is kept for Check.
        /// </summary>
        protected MultiTapDelayProcess(ISendsToConnections connections, int delayNum, int numTaps, int outputStartSlot, int initMsgCode, GetSetMessageCodes usedMsgCodes, GetSetMessageCodes inStateMsgCodes, GetSetMessageCodes inputRouteMsgCodes, GetSetMessageCodes mixMsgCodes, GetSetMessageCodes dezipCoeffsMsgCodes, GetSetMessageCodes gainMsgCodes, GetSetMessageCodes feedbackMsgCodes, GetSetMessageCodes filterTypeMsgCodes, GetSetMessageCodes filterCoeffsMsgCodes, GetSetMessageCodes delayTimeMsgCodes, GetSetMessageCodes lfoDeltaMsgCodes, GetSetMessageCodes lfoDepthMsgCodes)
            :
                base(connections, delayNum, inputRouteMsgCodes.Set, outputStartSlot)
        {
            for (int tap = 0; tap < numTaps; ++tap)
            {
               m_taps.Add(new DelayTap());
            }

            m_initMsgCode = initMsgCode;

            m_usedMsgCodes = usedMsgCodes;
            m_getInState = inStateMsgCodes;
            m_getInputRouteMsgCodes = inputRouteMsgCodes;
            m_getMix = mixMsgCodes;
            m_getDezipCoeff = dezipCoeffsMsgCodes;
            m_getGain = gainMsgCodes;
            m_getFeedback = feedbackMsgCodes;
            m_getFilterType = filterTypeMsgCodes;
            m_getFilterCoeffs = filterCoeffsMsgCodes;
            m_getDelayTime = delayTimeMsgCodes;
            m_getLfoDelta = lfoDeltaMsgCodes;
            m_getLfoDepth = lfoDepthMsgCodes;

            Init();
        }

        public int NumTaps { get { return m_taps.Count; } }

        /// <summary>
        /// Sealed, so every derived delay resets the same way: silence route, out of state, mix and
        /// dezip 0, and each tap back to DelayTap defaults. Nothing is sent here.
        /// </summary>
        public sealed override void Init()
        {
            m_inState = false;
            m_mix = 0;
            m_dezipCoeff = 0;
            m_inputRoute = FixedRoutes.SILENCE;

            m_taps.ForEach(tap => tap.Reset());
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Within each tap, the band-pass array is written element by element between the
                // LP/HP coefficient and the LFO values, so the array's length fixes the message
                // layout.
                TxMessage msg = TxMessage.Allocate(m_initMsgCode, 512);
                msg.AddInt(Num);
                msg.AddInt(m_inputRoute);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddDouble(m_mix);
                msg.AddFloat(m_dezipCoeff);

                foreach (DelayTap tap in m_taps)
                {
                    msg.AddDouble(tap.gain);
                    msg.AddDouble(tap.delayTime);
                    msg.AddDouble(tap.feedback);
                    msg.AddInt(tap.filterType);
                    msg.AddFloat(tap.coeffLPHP);
                    foreach (float c in tap.coeffsBP) msg.AddFloat(c);
                    msg.AddFloat(tap.lfoDelta);
                    msg.AddDouble(tap.lfoDepth);
                }

                connectionsForResend.SendMessage(msg, overridePublished: false);
            }
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(m_getInState.Set, m_inState);
                }
            }
        }

        public double Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_mix = value;
                    SendDoubleMessage(m_getMix.Set, m_mix);
                }
            }
        }

        public double DezipCoeff
        {
            set
            {
                lock (m_lock)
                {
                    // Narrowed to float before storing, so the value sent and later checked is the
                    // float; for example, 0.1 becomes about 0.10000000149.
                    m_dezipCoeff = (float) value;
                    SendFloatMessage(m_getDezipCoeff.Set, m_dezipCoeff);
                }
            }
        }

        public void SetGain(int tap, double gain)
        {
            lock (m_lock)
            {
                m_taps[tap].gain = gain;
                // The tap index travels with the value in one int-double message.
                SendIntDoubleMessage(m_getGain.Set, tap, m_taps[tap].gain);
            }
        }

        public void SetDelayTime(int tap, double delayTime)
        {
            lock (m_lock)
            {
                m_taps[tap].delayTime = delayTime;
                SendIntDoubleMessage(m_getDelayTime.Set, tap, m_taps[tap].delayTime);
            }
        }

        public void SetFeedback(int tap, double feedback)
        {
            lock (m_lock)
            {
                m_taps[tap].feedback = feedback;
                SendIntDoubleMessage(m_getFeedback.Set, tap, m_taps[tap].feedback);
            }
        }

        public void SetFilterType(int tap, float filterType)
        {
            lock (m_lock)
            {
                // Rounds by adding 0.5 and then truncating toward zero. So 1.6 gives 2 and 1.4
                // gives 1, while -0.7 gives 0 because -0.2 truncates to 0.
                m_taps[tap].filterType = (int)(filterType + 0.5f);
                SendIntIntMessage(m_getFilterType.Set, tap, m_taps[tap].filterType);
            }
        }

        public void SetFilterCoeffs(int tap, double coeffLPHP, double[] coeffsBP)
        {
            lock (m_lock)
            {
                m_taps[tap].coeffLPHP = (float) coeffLPHP;
                // Copies only coeffsBP.Length values. Fewer than NumBpCoeffsPerTap leaves the rest
                // unchanged; more throws IndexOutOfRangeException. The full 6-float array from
                // GetFilterCoeffs is then sent.
                for (int i = 0; i < coeffsBP.Length; i++)
                {
                    m_taps[tap].coeffsBP[i] = (float) coeffsBP[i];
                }

                float[] coeffs = GetFilterCoeffs(tap);
                SendIntFloatArrayMessage(m_getFilterCoeffs.Set, tap, coeffs);
            }
        }

        public void SetLfoDelta(int tap, double lfoDelta)
        {
            lock (m_lock)
            {
                // Stored as float, while lfoDepth stays double, so the two use different send and
                // check methods.
                m_taps[tap].lfoDelta = (float) lfoDelta;
                SendIntFloatMessage(m_getLfoDelta.Set, tap, m_taps[tap].lfoDelta);
            }
        }

        public void SetLfoDepth(int tap, double lfoDepth)
        {
            lock (m_lock)
            {
                m_taps[tap].lfoDepth = lfoDepth;
                SendIntDoubleMessage(m_getLfoDepth.Set, tap, m_taps[tap].lfoDepth);
            }
        }

        public override bool Check(Connection connection)
        {
            // Each && skips later queries once one fails; the tap loop still runs but makes no
            // more calls.
            bool res = CheckInt(connection, m_getInputRouteMsgCodes.Get, "multi-tap delay inputRoute", m_inputRoute);
            res = res && CheckBool(connection, m_usedMsgCodes.Get, "multi-tap delay used", m_used);
            res = res && CheckBool(connection, m_getInState.Get, "multi-tap delay inState", m_inState);
            res = res && CheckDouble(connection, m_getMix.Get, "multi-tap delay mix", m_mix);
            res = res && CheckFloat(connection, m_getDezipCoeff.Get, "multi-tap delay dezip coeff", m_dezipCoeff);
            for (int tap = 0; tap < NumTaps; ++tap)
            {
                DelayTap site = m_taps[tap];
                res = res && CheckSIntIntDouble(connection, m_getGain.Get, "multi-tap delay gain", tap, tap, site.gain);
                res = res && CheckSIntIntDouble(connection, m_getDelayTime.Get, "multi-tap delay delay time", tap, tap, site.delayTime);
                res = res && CheckSIntIntDouble(connection, m_getFeedback.Get, "multi-tap delay feedback", tap, tap, site.feedback);
                res = res && CheckSIntIntInt(connection, m_getFilterType.Get, "multi-tap delay filter type", tap, tap, site.filterType);
                // Rebuilt from current tap state, so the comparison uses the same 6-float layout
                // that SetFilterCoeffs sends.
                float[] eqCoeffs = GetFilterCoeffs(tap);
                res = res && CheckSIntIntFloatArray(connection, m_getFilterCoeffs.Get, "multi-tap delay filter coeffs", tap, tap, eqCoeffs);
                res = res && CheckSIntIntFloat(connection, m_getLfoDelta.Get, "multi-tap delay lfo delta", tap, tap, site.lfoDelta);
                res = res && CheckSIntIntDouble(connection, m_getLfoDepth.Get, "multi-tap delay lfo depth", tap, tap, site.lfoDepth);
            }
            return res;
        }

        /// <summary>
        /// Builds a new array [coeffLPHP, bp0..bp4], so callers can send it without touching the
        /// tap's own array.
        /// </summary>
        private float[] GetFilterCoeffs(int tap)
        { 
            float[] eqCoeffs = new float[1 + m_taps[tap].coeffsBP.Length];
            eqCoeffs[0] = m_taps[tap].coeffLPHP;
            for (int coeff = 0; coeff < m_taps[tap].coeffsBP.Length; ++coeff)
            {
                eqCoeffs[coeff + 1] = m_taps[tap].coeffsBP[coeff];
            }
            return eqCoeffs;
        }

        
    }
}
