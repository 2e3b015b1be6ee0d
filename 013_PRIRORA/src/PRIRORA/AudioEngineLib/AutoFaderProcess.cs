
/*
 * Mirrors one automatic fader on the engine side. It keeps a local input route and gain, sends
 * each gain change as a float message, and can replay the whole state in one message. Check reads
 * the engine's values back and compares them with the local copy.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class AutoFaderProcess : FaderProcessBlock
    {
        private const int MSG_ID_BASE = 7200;

        private float m_cancel;

        public AutoFaderProcess(ISendsToConnections connections, int num) : 
            base(connections, num, MSG_ID_BASE + 2, FixedRoutes.AUTO_FADER_START_SLOT) { Init(); }

        /// <summary>
        /// Resets to the SILENCE route and zero gain without sending anything. The constructor
        /// calls it, so a new fader starts here and the next resend carries these values.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_cancel = 0;
        }

        /******************************************************************************************************/
        /*                  Message Methods                                                                   */
        /******************************************************************************************************/

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // The fields go out in a fixed order: fader number, input route, gain. The
                // receiving side reads them in that order, so they cannot be reordered alone.
                TxMessage msg = TxMessage.Allocate(MSG_ID_BASE, 128);
                msg.AddUInt((uint)Num);
                msg.AddUInt((uint)m_inputRoute);
                msg.AddFloat(m_cancel);

                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// The double is narrowed to float before it is stored and sent, so the getter returns the
        /// rounded value; setting 0.1 reads back as 0.100000001490116. The setter sends under ID
        /// +4, and Check reads under ID +5.
        /// </summary>
        public override double Gain { get { return m_cancel; } set { lock (m_lock) { m_cancel = (float)value; SendFloatMessage(MSG_ID_BASE + 4, m_cancel); } } }

        /******************************************************************************************************/
        /*                  Test Methods                                                                      */
        /******************************************************************************************************/

        public override bool Check(Connection connection)
        {
            // The route result is kept in ok and the gain check is called before `&& ok`, so both
            // comparisons run even when the first one fails.
            bool ok = CheckUInt(connection, MSG_ID_BASE + 3, "AutoFader inputRoute", (uint)m_inputRoute);
            return CheckFloat(connection, MSG_ID_BASE + 5, "AutoFader gain", m_cancel) && ok;
        }
    }
}
