/*
 * Keeps the host-side state of one all-pass filter and sends changes to the DSP engine. That state
 * is an input route, an in/out switch, one biquad's A to D coefficients and a combined E term.
 * InState and CombinedCoeffsE send at once, but SetBiquadCoeffs only stores A to D. New
 * coefficients therefore reach the engine when CombinedCoeffsE is next set or the full state is
 * resent. ResendMessages writes the whole state as one message whose field order depends on the
 * broadcast DSP option. Check and CheckCoeffs ask the engine for its values and compare each one
 * with the local copy.
 */
using System;
using AudioEngine;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    ///     Holds parameters for a single all pass filter.
    /// </summary>
    public sealed class AllPassProcess : MonoProcessBlock, IBiquadProcess, IInOutProcess
    {
        private bool m_inState;
        private readonly global::AudioEngine.BiquadCoefficients m_coeffs;
        private double m_combinedE;

        public AllPassProcess(ISendsToConnections connections, int allPassNum)
            : base(connections, allPassNum, 1202, FixedRoutes.ALLPASS_START_SLOT)
        {
            m_coeffs = new global::AudioEngine.BiquadCoefficients();
            Init();
        }

        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_coeffs.Reset();
            // E starts at 1.0, while A to D take whatever BiquadCoefficients.Reset gives them.
            m_combinedE = 1.0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                var txMes = TxMessage.Allocate(1200);
                txMes.AddInt(Num);
                // The engine reads these fields by position, so the two layouts must not be mixed.
                // Broadcast DSP expects used, inState, then route; the other layout expects route,
                // then inState, with no used flag.
                if (Options.Options.UsesBroadcastDsp)
                {
                    txMes.AddBool(m_used);
                    txMes.AddBool(m_inState);
                    txMes.AddInt(m_inputRoute);
                }
                else //legacy blackbox
                {
                    txMes.AddInt(m_inputRoute);
                    txMes.AddBool(m_inState);
                }

                txMes.AddDouble(m_coeffs.A);
                txMes.AddDouble(m_coeffs.B);
                txMes.AddDouble(m_coeffs.C);
                txMes.AddDouble(m_coeffs.D);
                txMes.AddDouble(m_combinedE);

                connectionsForResend.SendMessage(txMes);
            }
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    // Message 1204 carries only the in/out flag.
                    SendBoolMessage(1204, m_inState);
                }
            }
        }

        public void SetBiquadCoeffs(double a, double b, double c, double d, double e)
        {
            lock (m_lock)
            {
                // The e argument is not stored, and nothing is sent here. Outside Init, E changes
                // only through CombinedCoeffsE, which also sends the A to D values stored here.
                m_coeffs.A = a;
                m_coeffs.B = b;
                m_coeffs.C = c;
                m_coeffs.D = d;
            }
        }

        void IBiquadProcess.SetBiquadCoeffs(int n, double a, double b, double c, double d, double e)
        {
            // An all-pass block has a single biquad, so only index 0 is accepted.
            if (n != 0)
            {
                throw new ArgumentException("AllPassProcess: SetBiquadCoeffs passed non-zero biquad number");
            }
            SetBiquadCoeffs(a, b, c, d, e);
        }

        int IBiquadProcess.NumBiquads
        {
            get { return 1; }
        }

        public double CombinedCoeffsE
        {
            set
            {
                lock (m_lock)
                {
                    m_combinedE = value;
                    // Sends all five coefficients together, so the A to D values stored earlier go
                    // out with the new E.
                    SendCoeffsMessage();
                }
            }
        }

        /// <summary>
        /// Callers must already hold m_lock, so the coefficients cannot change while the message is
        /// being built.
        /// </summary>
        private void SendCoeffsMessage()
        {
            var txMes = TxMessage.Allocate(1206);
            txMes.AddInt(Num);
            txMes.AddDouble(m_coeffs.A);
            txMes.AddDouble(m_coeffs.B);
            txMes.AddDouble(m_coeffs.C);
            txMes.AddDouble(m_coeffs.D);
            txMes.AddDouble(m_combinedE);
            m_connections.SendMessage(txMes);
        }

        internal bool CheckCoeffs(Connection conn)
        {
            var txMes = TxMessage.Allocate(1207);
            txMes.AddInt(Num);

            // A null result means the request could not be sent or no matching reply arrived
            // within the wait.
            var mgr = conn.SendMessageWaitReply(txMes);
            if (mgr == null)
                return false;

            // The reply echoes the filter number first; a different number means the reply belongs
            // to another filter.
            var recNum = mgr.ReadInt();
            if (recNum != Num)
            {
                Console.WriteLine("FAIL: check All Pass coeffs: Num=" + Num + ", recNum=" + recNum);
                return false;
            }

            var recA = mgr.ReadDouble();
            var recB = mgr.ReadDouble();
            var recC = mgr.ReadDouble();
            var recD = mgr.ReadDouble();
            // The doubles are compared exactly, so any change in a value sent or returned by the
            // engine shows up as a mismatch.
            if (!recA.Equals(m_coeffs.A) || !recB.Equals(m_coeffs.B) || !recC.Equals(m_coeffs.C) || !recD.Equals(m_coeffs.D))
            {
                Console.WriteLine("FAIL: check eq coeffs: Num=" + Num + ", A=" + m_coeffs.A + ", recA=" + recA + ", B=" + m_coeffs.B + ", recB=" + recB + ", C=" + m_coeffs.C + ", recC=" + recC + ", D=" + m_coeffs.D + ", recD=" + recD);
                return false;
            }
            var recCombinedE = mgr.ReadDouble();
            if (!recCombinedE.Equals(m_combinedE))
            {
                Console.WriteLine("FAIL: check All Pass coeffs: Num=" + Num + ", combinedE=" + m_combinedE + ", recCombinedE=" + recCombinedE);
            }

            RxMessage.Return(mgr);

            return true;
        }

        public override bool Check(Connection connection)
        {
            var bOk = CheckInt(connection, 1203, "All Pass input route", m_inputRoute);
            bOk &= CheckBool(connection, 1205, "All Pass inState", m_inState);
            if (Options.Options.UsesBroadcastDsp)
            {
                bOk &= CheckBool(connection, 1209, "All Pass used", m_used);
            }
            // CheckCoeffs is evaluated first, so the coefficient query always runs even when an
            // earlier check has failed.
            return CheckCoeffs(connection) && bOk;
        }
    }
}
