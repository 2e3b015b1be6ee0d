/*
 * Holds one fader's input route and gain and mirrors them to connections. The Gain setter sends
 * the new value, ResendMessages sends the whole state, and Check compares each value read back
 * from a connection.
 */
namespace PRIRORA.AudioEngineLib
{
    using PRIRORA.NetworkTypes;

    public sealed class FaderProcess : FaderProcessBlock
    {
        private double m_gain;

        #region Constructors
        public FaderProcess(ISendsToConnections connections, int faderNum)
            : base(connections, faderNum, 302, FixedRoutes.FADER_START_SLOT)
        {
            Init();
        }
        #endregion

        #region Overrides
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_gain = 0.0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMsg = TxMessage.Allocate(300, 128);
                
                txMsg.AddInt(Num);
                txMsg.AddInt(m_inputRoute);
                // Gain is kept as a double but goes out as a float. Check applies the same cast,
                // so precision lost in the conversion never shows up as a mismatch.
                txMsg.AddFloat((float)m_gain);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }
        #endregion


        #region FaderProcess Members

        /// <summary>
        /// Fader gain as a decimal number.
        /// Use function PowerRatioToDB to convert to dB.
        /// </summary>
        /// <returns>
        /// Fader gain as a decimal number.
        /// </returns>
        public override double Gain 
        {
            get
            {
                return m_gain;
            }
            set
            {
                // The lock orders the stored gain and its message against ResendMessages on other
                // threads.
                lock (m_lock)
                {
                    m_gain = value;
                    SendFloatMessage(304, (float)m_gain);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // The route check runs first, and a mismatch there skips the gain query.
            return true
                && CheckInt(connection, 303, "fader input route", m_inputRoute)
                && CheckFloat(connection, 305, "fader gain", (float)m_gain);
        }

        #endregion
    }
}
