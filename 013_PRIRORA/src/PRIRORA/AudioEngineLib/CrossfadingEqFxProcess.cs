/*
 * Base for EQ effects built from a fixed list of biquad coefficient sets plus one output gain,
 * which are mirrored to the connections and can be checked against them. Subclasses pass in every
 * message code and a type label, so one body serves several EQ kinds. Setters change local state
 * under m_lock and send while still holding it. SetBiquadCoeffs only stores, so coefficient
 * changes reach the connections when CombinedCoeffsE is set or ResendMessages runs.
 */
using AudioEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.AudioEngineLib
{
    public abstract class CrossfadingEqFxProcess : MonoProcessBlock, IBiquadProcess, IInOutProcess
    {
        readonly int m_initMsgCode;
        readonly int GET_EFF_USED;
        readonly int GET_IS_IN_STATE;
        readonly int SET_IS_IN_STATE;
        readonly int GET_INPUT_ROUTE;
        readonly int GET_COEFFS;
        readonly int SET_COEFFS;

        /// <summary>
        /// One entry per biquad, created once in the constructor. Init resets entries in place
        /// rather than replacing them, so the count stays numBiquads.
        /// </summary>
        readonly List<BiquadCoefficients> m_biquads;

        public int NumBiquads { get { return m_numBiquads; } }
        readonly int m_numBiquads;

        bool m_inState;
        double m_outputGain;
        readonly string m_type;

        /// <summary>
        /// Only the set-input-route code reaches the base class. The matching get code is kept here
        /// for Check, and each biquad starts as a new BiquadCoefficients.
        /// </summary>
        protected CrossfadingEqFxProcess(ISendsToConnections connections, int eqNum, int numBiquads, int outputStartSlot, int initMsgCode,
            int getUsedMsgCode, int getInStateMsgCode, int setInStateMsgCode, int getInputRouteMsgCode, int setInputRouteMsgCode,
            int getCoeffsMsgCode, int setCoeffsMsgCode, string typeId)
            : base(connections, eqNum, setInputRouteMsgCode, outputStartSlot)
        {
            m_type = typeId;
            m_numBiquads = numBiquads;
            m_biquads = new List<BiquadCoefficients>();
            for (int b = 0; b < m_numBiquads; ++b)
            {
                m_biquads.Add(new BiquadCoefficients());
            }

            m_initMsgCode = initMsgCode;
            GET_EFF_USED = getUsedMsgCode;
            GET_IS_IN_STATE = getInStateMsgCode;
            SET_IS_IN_STATE = setInStateMsgCode;
            GET_INPUT_ROUTE = getInputRouteMsgCode;
            GET_COEFFS = getCoeffsMsgCode;
            SET_COEFFS = setCoeffsMsgCode;
        }

        /// <summary>
        /// Sends nothing. It restores route SILENCE, not in state, every biquad reset and gain 1.0.
        /// ProcessStore calls Init, then sets Used, then calls ResendMessages, which publishes the
        /// result.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            foreach (BiquadCoefficients biquad in m_biquads)
                biquad.Reset();
            m_outputGain = 1.0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // The size counts four 8-byte doubles per biquad, 8 for the trailing gain and 10
                // for the leading fields. With GraphicProcess's 32 biquads that is 10 + 1024 + 8 =
                // 1042.
                TxMessage msg = TxMessage.Allocate(m_initMsgCode, 10 + 32 * m_numBiquads + 8);
                msg.AddInt(Num);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddInt(m_inputRoute);
                foreach (BiquadCoefficients a in m_biquads)
                {
                    msg.AddDouble(a.A);
                    msg.AddDouble(a.B);
                    msg.AddDouble(a.C);
                    msg.AddDouble(a.D);
                }
                // Uses GetTotalOutputGain rather than m_outputGain, so an override changes what is
                // sent here, in SendCoeffsMessage and in CheckCoeffs alike.
                msg.AddDouble(GetTotalOutputGain());
                connectionsForResend.SendMessage(msg, overridePublished: false);
            }
        }

        /// <summary>
        /// Sends all coefficient sets and the gain in one SET_COEFFS message. It takes no lock
        /// itself, so callers hold m_lock, as CombinedCoeffsE does.
        /// </summary>
        protected void SendCoeffsMessage()
        {
            TxMessage msg = TxMessage.Allocate(SET_COEFFS, 4 + 32 * m_numBiquads + 8);
            msg.AddInt(Num);
            foreach (BiquadCoefficients a in m_biquads)
            {
                msg.AddDouble(a.A);
                msg.AddDouble(a.B);
                msg.AddDouble(a.C);
                msg.AddDouble(a.D);
            }
            msg.AddDouble(GetTotalOutputGain());
            m_connections.SendMessage(msg, overridePublished: false);
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(SET_IS_IN_STATE, m_inState);
                }
            }
        }

        /// <summary>
        /// Stores one biquad's A to D without sending; the index must lie in 0..NumBiquads-1. The
        /// values are published by the next CombinedCoeffsE assignment, so set every biquad first
        /// and the gain last.
        /// </summary>
        public void SetBiquadCoeffs(int biquad, double a, double b, double c, double d, double e)
        {
            lock (m_lock)
            {
                m_biquads[biquad].A = a;
                m_biquads[biquad].B = b;
                m_biquads[biquad].C = c;
                m_biquads[biquad].D = d;
            }
        }

        /// <summary>
        /// Write-only. It stores the output gain, then sends every biquad with it through
        /// SendCoeffsMessage, all inside m_lock.
        /// </summary>
        public double CombinedCoeffsE
        {
            set
            {
                lock (m_lock)
                {
                    m_outputGain = value;
                    SendCoeffsMessage();
                }
            }
        }

        virtual protected double GetTotalOutputGain() { return m_outputGain; }

        /// <summary>
        /// Reads the reply in the order SendCoeffsMessage writes it: Num, four doubles per biquad,
        /// then the gain. A missing reply, a different Num, or any coefficient that is not exactly
        /// equal under double.Equals returns false.
        /// </summary>
        internal bool CheckCoeffs(Connection connection)
        {
            TxMessage msgTx = TxMessage.Allocate(GET_COEFFS, 128);
            msgTx.AddInt(Num);
            RxMessage msgRx = connection.SendMessageWaitReply(msgTx, false);
            if (msgRx == null)
            {
                return false;
            }
            int bExpectedNum = msgRx.ReadInt();
            if (bExpectedNum != Num)
            {
                Console.WriteLine("FAIL: check " + m_type + " coeffs: Num=" + Num + ", recNum=" + bExpectedNum);
                return false;
            }

            for (int biquadCurrentNum = 0; biquadCurrentNum < m_biquads.Count; biquadCurrentNum++)
            {
                double receivedA = msgRx.ReadDouble();
                double receivedB = msgRx.ReadDouble();
                double receivedC = msgRx.ReadDouble();
                double receivedD = msgRx.ReadDouble();
                if (!receivedA.Equals(m_biquads[biquadCurrentNum].A) ||
                    !receivedB.Equals(m_biquads[biquadCurrentNum].B) ||
                    !receivedC.Equals(m_biquads[biquadCurrentNum].C) ||
                    !receivedD.Equals(m_biquads[biquadCurrentNum].D))
                {
                    Console.WriteLine("FAIL: check " + m_type + " coeffs: Num=" + Num + " BiquadNum=" + biquadCurrentNum + ", A=" + m_biquads[biquadCurrentNum].A + ", recA=" + receivedA + ", B=" + m_biquads[biquadCurrentNum].B + ", recB=" + receivedB + ", C=" + m_biquads[biquadCurrentNum].C + ", recC=" + receivedC + ", D=" + m_biquads[biquadCurrentNum].D + ", recD=" + receivedD);
                    return false;
                }
            }

            double combinedCoeffsERx = msgRx.ReadDouble();
            if (!combinedCoeffsERx.Equals(GetTotalOutputGain()))
            {
                Console.WriteLine("FAIL: check eq coeffs: Num=" + Num + ", outputGain=" + GetTotalOutputGain() + ", recCombinedE=" + combinedCoeffsERx);
            }

            RxMessage.Return(msgRx);
            return true;
        }

        public override bool Check(Connection connection)
        {
            bool res = true;

            // The && chain stops at the first failure, so no later query is sent once one fails.
            res = res && CheckBool(connection, GET_EFF_USED, m_type + " used", m_used);
            res = res && CheckInt(connection, GET_INPUT_ROUTE, m_type + " input route", m_inputRoute);
            res = res && CheckBool(connection, GET_IS_IN_STATE, m_type + " inState", m_inState);

            res = res && CheckCoeffs(connection);

            Debug.Assert(res);
            return res;
        }
    }
}
