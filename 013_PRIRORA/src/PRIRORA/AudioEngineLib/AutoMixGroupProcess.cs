
/*
 * Holds the envelope settings of one auto-mix group: slave depth, attack and release times, and
 * how the group is summed. Each setter stores its value under m_lock and sends one message with an
 * even ID. ResendMessages replays all of them at once, and Check compares each value with the
 * engine's reply under the next odd ID. The block reports zero audio inputs and outputs.
 */
namespace PRIRORA.AudioEngineLib
{
    public class AutoMixGroupProcess : ProcessBlock
    {
        /// <summary>
        /// This is sent as an int: Envelope is 0 and Signal is 1.
        /// </summary>
        public enum GroupSumMethod { Envelope, Signal };

        private const int MSG_ID_BASE = 7300;
        /// <summary>
        /// With both counts at zero, NumInputs and NumOutputs report no audio connections for this
        /// block, so it carries only parameters.
        /// </summary>
        private const int NUM_OUTPUTS = 0;
        private const int NUM_INPUTS = 0;

        private float m_slaveDepth;
        private float m_attackMs;
        private float m_releaseMs;
        private GroupSumMethod m_sumMethod;

        public AutoMixGroupProcess(ISendsToConnections connections, int blockNum) : base(connections, blockNum) { Init(); }

        /******************************************************************************************************/
        /*                  ProcessBlock Methods Method                                                       */
        /******************************************************************************************************/

        public sealed override void Init()
        {
            m_slaveDepth = 0;
            m_attackMs = 10;
            m_releaseMs = 50;
        }
        public override int NumOutputs { get { return NUM_OUTPUTS; } }
        public override int NumInputs { get { return NUM_INPUTS; } }

        /******************************************************************************************************/
        /*                  Message Methods                                                                   */
        /******************************************************************************************************/
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Packs the block number, the three floats and the sum method as an int, in the
                // order the receiver parses them.
                TxMessage msg = TxMessage.Allocate(MSG_ID_BASE + 1, 128);

                msg.AddInt(Num);

                msg.AddFloat(m_slaveDepth);
                msg.AddFloat(m_attackMs);
                msg.AddFloat(m_releaseMs);
                msg.AddInt((int)m_sumMethod);

                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// Each value is written and sent inside the same lock, so a concurrent resend cannot see
        /// the new value before its message has gone out. The setter IDs are +14, +16, +18 and +20,
        /// and each is checked at the next odd ID.
        /// </summary>
        public float SlaveDepthDb { get { return m_slaveDepth; } set { lock (m_lock) { m_slaveDepth = value; SendFloatMessage(MSG_ID_BASE + 14, m_slaveDepth); } } }
        public float AttackMs { get { return m_attackMs; } set { lock (m_lock) { m_attackMs = value; SendFloatMessage(MSG_ID_BASE + 16, m_attackMs); } } }
        public float ReleaseMs { get { return m_releaseMs; } set { lock (m_lock) { m_releaseMs = value; SendFloatMessage(MSG_ID_BASE + 18, m_releaseMs); } } }
        public GroupSumMethod SumMethod { get { return m_sumMethod; } set { lock (m_lock) { m_sumMethod = value; SendIntMessage(MSG_ID_BASE + 20, (int)m_sumMethod); } } }


        /******************************************************************************************************/
        /*                  Test Methods                                                                      */
        /******************************************************************************************************/

        public override bool Check(Connection connection)
        {
            // Each check call comes before `&& ok`, so all four comparisons run and a single false
            // result makes the whole check false.
            bool ok = CheckFloat(connection, MSG_ID_BASE + 15, "AutoMix group slave depth", m_slaveDepth);
            ok = CheckFloat(connection, MSG_ID_BASE + 17, "AutoMix group attack", m_attackMs) && ok;
            ok = CheckFloat(connection, MSG_ID_BASE + 19, "AutoMix group release", m_releaseMs) && ok;
            return CheckInt(connection, MSG_ID_BASE + 21, "AutoMix group sum method", (int)m_sumMethod) && ok;
        }
    }
}
