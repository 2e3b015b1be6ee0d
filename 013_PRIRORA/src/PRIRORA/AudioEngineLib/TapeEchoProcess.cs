/*
 * Mirrors one tape echo block on the DSP. MonoProcessBlock supplies its single input and output,
 * using route code 5106 and the tape echo start slot. Each parameter setter stores its value under
 * the block lock and sends it with its own even code. ResendMessages packs the whole state into
 * one message 5100. Check compares each value with the connection using the next odd code and
 * stops at the first mismatch. Init runs from the constructor: the route goes to silence and every
 * parameter to zero except output gain, which starts at 1.
 */
namespace PRIRORA.AudioEngineLib
{
    public class TapeEchoProcess : MonoProcessBlock, IInOutProcess
    {
        private bool m_inState;
        private float m_delay;
        private float m_repeats;
        private float m_bass;
        private float m_treble;
        private float m_mix;
        private float m_wowAndFlutter;
        private float m_drive;
        private float m_outputGain;

        public TapeEchoProcess(ISendsToConnections connections, int num)
            : base(connections, num, 5106, FixedRoutes.TAPE_ECHO_START_SLOT)
        {
            Init();
        }

        public override void Init()
        {
            // The route field belongs to the base but is reset here, without the message
            // SetInputRoute would send.
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_delay = 0.0f;
            m_repeats = 0.0f;
            m_bass = 0.0f;
            m_treble = 0.0f;
            m_mix = 0.0f;
            m_wowAndFlutter = 0.0f;
            m_drive = 0.0f;
            m_outputGain = 1.0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Number, used flag and in-state come before the route. The float parameters
                // follow in the same order as their setter codes, 5108 to 5122.
                var txMessage = TxMessage.Allocate(5100, 128);
                txMessage.AddInt(Num);
                txMessage.AddBool(m_used);
                txMessage.AddBool(m_inState);
                txMessage.AddInt(m_inputRoute);
                txMessage.AddFloat(m_delay);
                txMessage.AddFloat(m_repeats);
                txMessage.AddFloat(m_bass);
                txMessage.AddFloat(m_treble);
                txMessage.AddFloat(m_mix);
                txMessage.AddFloat(m_wowAndFlutter);
                txMessage.AddFloat(m_drive);
                txMessage.AddFloat(m_outputGain);
                connectionsForResend.SendMessage(txMessage);
            }
        }

        /// <summary>
        /// Setters only, so stored values are read back only by ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(5104, m_inState);
                }
            }
        }

        public float Delay
        {
            set
            {
                lock (m_lock)
                {
                    m_delay = value;
                    SendFloatMessage(5108, m_delay);
                }
            }
        }

        public float Repeats
        {
            set
            {
                lock (m_lock)
                {
                    m_repeats = value;
                    SendFloatMessage(5110, m_repeats);
                }
            }
        }

        public float Bass
        {
            set
            {
                lock (m_lock)
                {
                    m_bass = value;
                    SendFloatMessage(5112, m_bass);
                }
            }
        }

        public float Treble
        {
            set
            {
                lock (m_lock)
                {
                    m_treble = value;
                    SendFloatMessage(5114, m_treble);
                }
            }
        }

        public float Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_mix = value;
                    SendFloatMessage(5116, m_mix);
                }
            }
        }

        public float WowAndFlutter
        {
            set
            {
                lock (m_lock)
                {
                    m_wowAndFlutter = value;
                    SendFloatMessage(5118, m_wowAndFlutter);
                }
            }
        }

        public float Drive
        {
            set
            {
                lock (m_lock)
                {
                    m_drive = value;
                    SendFloatMessage(5120, m_drive);
                }
            }
        }

        public float OutputGain
        {
            set
            {
                lock (m_lock)
                {
                    m_outputGain = value;
                    SendFloatMessage(5122, m_outputGain);
                }
            }
        }

        /// <summary>
        /// The stored route is checked with 5107, one above the route code given to the base.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return CheckBool(connection, 5103, "Tape Echo used", m_used)
                && CheckBool(connection, 5105, "Tape Echo in state", m_inState)
                && CheckInt(connection, 5107, "Tape Echo input route", m_inputRoute)
                && CheckFloat(connection, 5109, "Tape Echo delay", m_delay)
                && CheckFloat(connection, 5111, "Tape Echo repeats", m_repeats)
                && CheckFloat(connection, 5113, "Tape Echo bass", m_bass)
                && CheckFloat(connection, 5115, "Tape Echo treble", m_treble)
                && CheckFloat(connection, 5117, "Tape Echo mix", m_mix)
                && CheckFloat(connection, 5119, "Tape Echo wow and flutter", m_wowAndFlutter)
                && CheckFloat(connection, 5121, "Tape Echo drive", m_drive)
                && CheckFloat(connection, 5123, "Tape Echo output gain", m_outputGain);
        }
    }
}
