/*
 * Mirrors the settings of one six-channel up-mixer block and pushes each change to the DSP
 * connections as a numbered message. Every setter takes the lock, stores the value and sends it in
 * one step, so the stored state and the sent messages stay in the same order. ResendMessages sends
 * the whole state in a single message for a connection that needs a full refresh. Check compares
 * the stored values with what a connection reports. Init resets the state without sending
 * anything.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.AudioEngineLib
{
    public class UpMixerProcess : ProcessBlock, IInOutProcess
    {
        #region Public Interface

        public UpMixerProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum)
        {
            Init();
        }

        /// <summary>
        /// The block has six channels in and six out; the route array, the DSP leg map and the
        /// output slots are all sized by this constant.
        /// </summary>
        public const int FormatSize = 6;

        public override int NumInputs => FormatSize;

        public override int NumOutputs => FormatSize;

        /// <summary>
        /// Init is sealed, so the call from the constructor cannot reach a subclass override.
        /// Routes start as silence, and every format component starts unmapped at -1, which matches
        /// DspLeg.NoLeg.
        /// </summary>
        public sealed override void Init()
        {
            m_inState = false;

            for (int i = 0; i < FormatSize; i++)
            {
                m_inputRoutes[i] = FixedRoutes.SILENCE;
                m_formatComponentToDspLeg[i] = -1;
            }

            m_bias = 0f;
            m_divergence = 0f;
            m_centreGain = 0f;
            m_surroundGain = 0f;
            m_lfeGain = 0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Field order is the layout of message 8000: block number, used flag, in-state,
                // six routes, five gains, then six leg entries.
                TxMessage nm = TxMessage.Allocate(8000, 128);

                nm.AddUInt((uint)Num);
                nm.AddBool(m_used);
                nm.AddBool(m_inState);

                for (int i = 0; i < FormatSize; i++)
                {
                    nm.AddUInt((uint)m_inputRoutes[i]);
                }
                nm.AddFloat(m_bias);
                nm.AddFloat(m_divergence);
                nm.AddFloat(m_centreGain);
                nm.AddFloat(m_surroundGain);
                nm.AddFloat(m_lfeGain);
                for (int i = 0; i < FormatSize; i++)
                {
                    nm.AddInt(m_formatComponentToDspLeg[i]);
                }

                connectionsForResend.SendMessage(nm, false);
            }
        }

        /// <summary>
        /// input must be 0 to 5; outside that range the array access throws before any message is
        /// sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoutes[input] = route;

                SendIntIntMessage(8006, input, m_inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            int route;

            lock (m_lock)
            {
                route = m_inputRoutes[input];
            }

            return route;
        }

        /// <summary>
        /// Each block owns six consecutive slots after the up-mixer start slot; e.g. block 2,
        /// output 3 gives start + 15.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.UP_MIXER_START_SLOT + FormatSize * Num + output;
        }

        #endregion

        #region Variable Data

        public bool InState
        {
            get { return m_inState; }
            set
            {
                lock (m_lock)
                {
                    m_inState = value;

                    SendBoolMessage(8004, m_inState);
                }
            }
        }

        public float Bias
        {
            get { return m_bias; }
            // The assignment expression stores the value and passes it to the message in one step
            // under the lock. The getters read without locking.
            set { lock (m_lock) { SendFloatMessage(8008, m_bias = value); } }
        }

        public float Divergence
        {
            get { return m_divergence; }
            set { lock (m_lock) { SendFloatMessage(8010, m_divergence = value); } }
        }

        public float CentreGain
        {
            get { return m_centreGain; }
            set { lock (m_lock) { SendFloatMessage(8012, m_centreGain = value); } }
        }

        public float SurroundGain
        {
            get { return m_surroundGain; }
            set { lock (m_lock) { SendFloatMessage(8014, m_surroundGain = value); } }
        }

        public float LfeGain
        {
            get { return m_lfeGain; }
            set { lock (m_lock) { SendFloatMessage(8016, m_lfeGain = value); } }
        }

        public enum DspLeg
        {
            NoLeg = -1,
            Left,
            Right,
            Centre,
            Lfe,
            LeftSurround,
            RightSurround,
        };

        /// <summary>
        /// Copies the first six entries of the caller's array as ints, so the array must hold at
        /// least six. The whole map is then sent as message 8018.
        /// </summary>
        public void SetFormatComponentToDspLeg(DspLeg[] formatComponentToDspLeg)
        {
            lock (m_lock)
            {
                for (int i = 0; i < FormatSize; ++i)
                {
                    m_formatComponentToDspLeg[i] = (int)formatComponentToDspLeg[i];
                }

                SendIntArrayMessage(8018, m_formatComponentToDspLeg);
            }
        }

        /// <summary>
        /// Each check uses the id one above the matching set message (8003 for used, 8005 for
        /// in-state, and so on). Because &amp;= does not short-circuit, every check is evaluated
        /// even after a mismatch.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool intact = CheckBool(connection, 8003, "Up-Mixer used", m_used);

            intact &= CheckBool(connection, 8005, "Up-Mixer inState", m_inState);

            for (int inp = 0; inp < FormatSize; inp++)
            {
                intact &= CheckSIntIntInt(connection, 8007, "Up-Mixer inputRoute " + inp, inp, inp, m_inputRoutes[inp]);
            }

            intact &= CheckFloat(connection, 8009, "Up-Mixer bias", m_bias);
            intact &= CheckFloat(connection, 8011, "Up-Mixer divergence", m_divergence);
            intact &= CheckFloat(connection, 8013, "Up-Mixer centreGain", m_centreGain);
            intact &= CheckFloat(connection, 8015, "Up-Mixer surroundGain", m_surroundGain);
            intact &= CheckFloat(connection, 8017, "Up-Mixer lfeGain", m_lfeGain);

            return intact;
        }

        #endregion

        #region Private Data

        private readonly int[] m_formatComponentToDspLeg = new int[FormatSize];
        private readonly int[] m_inputRoutes = new int[FormatSize];

        private bool m_inState;

        private float m_bias;
        private float m_divergence;
        private float m_centreGain;
        private float m_surroundGain;
        private float m_lfeGain;
        #endregion
    }
}
