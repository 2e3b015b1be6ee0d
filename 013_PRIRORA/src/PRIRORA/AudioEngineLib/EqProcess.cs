/*
 * Models a four-band biquad EQ block and mirrors its state to remote connections as messages. The
 * InState and CombinedCoeffsE setters store their value under m_lock and send it at once, and
 * setting CombinedCoeffsE also sends the four biquads' stored coefficients in the same message.
 * ResendMessages packs the whole state into one message for a given set of connections, and Check
 * asks a connection for each value and compares it with the local copy. The order of values
 * written in the packed messages, and read back in CheckCoeffs, must match on both sides.
 */
namespace PRIRORA.AudioEngineLib
{
    using System;
    using System.Collections.Generic;
    using Severity;
    using NetworkTypes;
    using global::AudioEngine;

    public sealed class EqProcess : MonoProcessBlock, IBiquadProcess, IInOutProcess
    {
        #region Fields
        private bool m_inState;
        /// <summary>
        /// One coefficient object per biquad, indexed 0 to NumBiquads-1. The list is filled in the
        /// constructor and not resized afterwards, so SetBiquadCoeffs with an index outside 0..3
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private readonly List<global::AudioEngine.BiquadCoefficients> m_biquadCoeffs = new List<global::AudioEngine.BiquadCoefficients>();
        private double m_combinedE;
        #endregion // Fields

        public EqProcess(ISendsToConnections connections, int eqNum)
            : base(connections, eqNum, 602, FixedRoutes.EQ_START_SLOT)
        {
            // NumBiquads is a constant 4, so it is usable before Init and the list always ends up
            // with exactly four entries.
            for (int i = 0; i < this.NumBiquads; ++i)
            {
                m_biquadCoeffs.Add(new global::AudioEngine.BiquadCoefficients());
            }

            // Init must come after the loop, because it resets every entry in the list.
            Init();
        }

        #region Properties
        public int NumBiquads
        {
            get
            {
                return 4;
            }
        }
        #endregion

        #region Methods

        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            foreach (global::AudioEngine.BiquadCoefficients biquadCoeff in m_biquadCoeffs)
            {
                biquadCoeff.Reset();
            }
            // The combined value goes back to 1.0. Each biquad is reset through its own Reset, the
            // input route goes to SILENCE and the in state is turned off.
            m_combinedE = 1.0;
        }

        /// <summary>
        /// Holding m_lock keeps this snapshot consistent with setters on other threads. The layout
        /// is Num, input route, in state, then A, B, C and D for each biquad in list order, then
        /// the combined value. At binary sizes that is 4+4+1+4×4×8+8 = 145 bytes, equal to the
        /// second Allocate argument.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // We send a message with coeffs for all Biquads.
                TxMessage txMsg = TxMessage.Allocate(600, 145);

                txMsg.AddInt(Num);
                txMsg.AddInt(m_inputRoute);
                txMsg.AddBool(m_inState);
                foreach (global::AudioEngine.BiquadCoefficients biquadCoeff in m_biquadCoeffs)
                {
                    txMsg.AddDouble(biquadCoeff.A);
                    txMsg.AddDouble(biquadCoeff.B);
                    txMsg.AddDouble(biquadCoeff.C);
                    txMsg.AddDouble(biquadCoeff.D);
                }
                txMsg.AddDouble(m_combinedE);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }
        #endregion // Methods

        #region IProcessEqWrapper Members

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    // The lock orders this update against ResendMessages and the other setters, so
                    // the value sent and the value stored agree.
                    SendBoolMessage(604, m_inState);
                }
            }
            
        }

        public void SetBiquadCoeffs(int biquad, double a, double b, double c, double d, double e)
        {
            lock (m_lock)
            {
                // Stores A to D for one biquad locally only. The values go out with the next
                // CombinedCoeffsE set or the next ResendMessages.
                m_biquadCoeffs[biquad].A = a;
                m_biquadCoeffs[biquad].B = b;
                m_biquadCoeffs[biquad].C = c;
                m_biquadCoeffs[biquad].D = d;
            }
        }

        public double CombinedCoeffsE
        {
            set
            {
                lock (m_lock)
                {
                    m_combinedE = value;
                    SendBiquadsMessage();
                }
            }
        }



        /// <summary>
        /// Send packed messages of all biquad coeffs and combined gain value
        /// </summary>
        private void SendBiquadsMessage()
        {
            // We send a message with coeffs for all Biquads.
            TxMessage txMsg = TxMessage.Allocate(606, 140);

            // Reached from the CombinedCoeffsE setter with m_lock already held and takes no lock
            // itself, so any other caller must hold m_lock. This layout leaves out the route and
            // in state: 4 + 16×8 + 8 = 140 bytes, equal to the second Allocate argument.
            txMsg.AddInt(Num);
            foreach (global::AudioEngine.BiquadCoefficients biquadCoeff in m_biquadCoeffs)
            {
                txMsg.AddDouble(biquadCoeff.A);
                txMsg.AddDouble(biquadCoeff.B);
                txMsg.AddDouble(biquadCoeff.C);
                txMsg.AddDouble(biquadCoeff.D);
            }
            txMsg.AddDouble(m_combinedE);

            m_connections.SendMessage(txMsg, false);
        }

        /// <summary>
        /// Sends a query carrying Num and blocks for a reply, and a null reply counts as failure.
        /// The reply is read in the same order that SendBiquadsMessage writes: the echoed number,
        /// four doubles per biquad, then the combined value.
        /// </summary>
        internal bool CheckCoeffs(Connection connection)
        {
            TxMessage eqCheckMsg = TxMessage.Allocate(607, 128);
            eqCheckMsg.AddInt(Num);
            RxMessage rxMsg = connection.SendMessageWaitReply(eqCheckMsg, false);
            if (rxMsg == null)
            {
                return false;
            }
            int recNum = rxMsg.ReadInt();
            if (recNum != Num)
            {
                Console.WriteLine("FAIL: check eq coeffs: Num=" + Num.ToString() +
                    ", recNum=" + recNum.ToString());
                return false;
            }
            for (int i = 0; i < m_biquadCoeffs.Count; ++i)
            {
                double recA = rxMsg.ReadDouble();
                double recB = rxMsg.ReadDouble();
                double recC = rxMsg.ReadDouble();
                double recD = rxMsg.ReadDouble();

                // Double.Equals is an exact comparison, so only a value that comes back unchanged
                // matches. Any rounding on the far side reports a mismatch, and the loop stops at
                // the first biquad that fails.
                if (!recA.Equals(m_biquadCoeffs[i].A) ||
                    !recB.Equals(m_biquadCoeffs[i].B) ||
                    !recC.Equals(m_biquadCoeffs[i].C) ||
                    !recD.Equals(m_biquadCoeffs[i].D))
                {
                    Console.WriteLine("FAIL: check eq coeffs: Num=" + Num.ToString() +
                        " BiquadNum=" + i.ToString() +
                        ", A=" + m_biquadCoeffs[i].A.ToString() +
                        ", recA=" + recA.ToString() +
                        ", B=" + m_biquadCoeffs[i].B.ToString() +
                        ", recB=" + recB.ToString() +
                        ", C=" + m_biquadCoeffs[i].C.ToString() +
                        ", recC=" + recC.ToString() +
                        ", D=" + m_biquadCoeffs[i].D.ToString() +
                        ", recD=" + recD.ToString());
                    return false;
                }
            }
            {
                double recCombinedE = rxMsg.ReadDouble();
                if (!recCombinedE.Equals(m_combinedE))
                {
                    Console.WriteLine("FAIL: check eq coeffs: Num=" + Num.ToString() +
                        ", combinedE=" + m_combinedE.ToString() +
                        ", recCombinedE=" + recCombinedE.ToString());
                }
            }

            // Hands the reply back to the RxMessage pool once every value has been read from it.
            RxMessage.Return(rxMsg);
            return true;
        }
        #endregion // ProcessEqWrapper Members


        /// <summary>
        /// The &amp;&amp; chain short-circuits, so a route mismatch means the in-state and
        /// coefficient queries are never sent.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return true
                && CheckInt(connection, 603, "EQ input route", m_inputRoute)
                && CheckBool(connection, 605, "EQ inState", m_inState)
                && CheckCoeffs(connection); // note we do the actual check here, as we need to calculate each value uniquely.
                                                   // we cant do this with an XXCheck()
        }
    }
}
