
/*
 * Holds the settings of a mono reverb block locally and keeps the DSP in step with them. Each
 * setter locks m_lock, stores its value and sends one message with it. ResendMessages sends the
 * full state as one message, including the used flag and the single input route from the
 * MonoProcessBlock base. Check compares what the DSP reports with the local fields. The
 * constructor passes the block number and start slot to the base and then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
	// Encapsulates a degenerate mono reverb
    public sealed class ReverbDegenProcess : MonoProcessBlock, IInOutProcess, IFormattableProcess
	{
        // Enable state of the reverb
        private bool m_inState;

        // Gain read and write groups
        private uint m_readGroup;
        private uint m_writeGroup;

        // Format index
        private uint m_formatIndex;

        // Reverb settings
        private float m_mix;
        /// <summary>
        /// Pre-delay is the one integer setting; it is sent and checked as an int, and the others
        /// as floats.
        /// </summary>
        private int m_preDelay;
        private float m_roomsize;
        private float m_damping;
        private float m_texture;
        private float m_amount;
        private float m_hpfFreq;
        private float m_lpfFreq;

		// Constructor
        public ReverbDegenProcess(ISendsToConnections connections, int reverbNum) : base(connections, reverbNum, 4606, FixedRoutes.REVERB_DEGEN_START_SLOT)
        {
            Init();
        }

        #region Implement ProcessBlock methods

        // Initialise ourselves for a new project
        public override void Init()
        {
            // The single input starts from silence and the reverb starts off.
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            // Both gain groups start at this block's own number, so block 3 starts reading and
            // writing group 3 until ReadGroup or WriteGroup is set.
            m_readGroup = (uint)Num;
            m_writeGroup = (uint)Num;
            m_formatIndex = 0;
            m_mix = 0.0f;
            m_preDelay = 0;
            m_roomsize = 0.0f;
            m_damping = 0.0f;
            m_texture = 0.0f;
            m_amount = 0.0f;
            // The filter values start at 0.5, while every other setting starts at zero.
            m_hpfFreq = 0.5f;
            m_lpfFreq = 0.5f;
        }

        // Resend our current settings to the given process
        // NOTE DSP must be locked before calling this method
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Construct a degen reverb setup message and send it to the specified connection
                TxMessage m = TxMessage.Allocate(4600, 128);
                // The order of these Add calls is the message layout: number, used flag, state,
                // route, the three uints for the groups and format index, then mix, the int
                // pre-delay and the six remaining floats.
                m.AddInt(this.Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                m.AddInt(m_inputRoute);
                m.AddUInt(m_readGroup);
                m.AddUInt(m_writeGroup);
                m.AddUInt(m_formatIndex);
                m.AddFloat(m_mix);
                m.AddInt(m_preDelay);
                m.AddFloat(m_roomsize);
                m.AddFloat(m_damping);
                m.AddFloat(m_texture);
                m.AddFloat(m_amount);
                m.AddFloat(m_hpfFreq);
                m.AddFloat(m_lpfFreq);

                // The full state goes out as one message to the given connection, not through the
                // setters' per-setting messages.
                connectionsForResend.SendMessage(m, false);
            }
        }
        #endregion
       
        // Reverb on or off.
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(4604, m_inState);
                }
            }
        }

        /// <summary>
        /// Stores and sends the group unchecked; nothing ties it to Num after Init.
        /// </summary>
        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(4608, m_readGroup);
                }
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_writeGroup = value;
                    SendUIntMessage(4610, m_writeGroup);
                }
            }
        }

        /// <summary>
        /// The index is stored unchecked, like every other setting here, and sent alone.
        /// </summary>
        public uint FormatIndex
        {
            set
            {
                lock (m_lock)
                {
                    m_formatIndex = value;
                    SendUIntMessage(4628, m_formatIndex);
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
                    SendFloatMessage(4612, m_mix);
                }
            }
        }

        /// <summary>
        /// Sent with SendIntMessage, unlike the float settings, matching the AddInt used for it in
        /// ResendMessages.
        /// </summary>
        public int PreDelay
        {
            set
            {
                lock (m_lock)
                {
                    m_preDelay = value;
                    SendIntMessage(4614, m_preDelay);
                }
            }
        }

        public float RoomSize
        {
            set
            {
                lock (m_lock)
                {
                    m_roomsize = value;
                    SendFloatMessage(4616, m_roomsize);
                }
            }
        }

        public float Damping
        {
            set
            {
                lock (m_lock)
                {
                    m_damping = value;
                    SendFloatMessage(4618, m_damping);
                }
            }
        }

        public float Texture
        {
            set
            {
                lock (m_lock)
                {
                    m_texture = value;
                    SendFloatMessage(4620, m_texture);
                }
            }
        }

        public float Amount
        {
            set
            {
                lock (m_lock)
                {
                    m_amount = value;
                    SendFloatMessage(4622, m_amount);
                }
            }
        }

        public float HpfFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_hpfFreq = value;
                    SendFloatMessage(4624, m_hpfFreq);
                }
            }
        }

        public float LpfFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_lpfFreq = value;
                    SendFloatMessage(4626, m_lpfFreq);
                }
            }
        }

        // Check whether the DSP has the expected settings
        public override bool Check(Connection connection)
        {
            // Settings are compared in the same order they are packed in ResendMessages, starting
            // from the enable state; the && chain stops at the first mismatch, so later settings
            // are not read.
            return CheckBool(connection, 4605, "degen reverb inState", m_inState) &&
                   CheckInt(connection, 4607, "degen reverb input route", m_inputRoute) &&
                   CheckUInt(connection, 4609, "degen reverb format read group", m_readGroup) &&
                   CheckUInt(connection, 4611, "degen reverb format write group", m_writeGroup) &&
                   CheckUInt(connection, 4629, "degen reverb format index", m_formatIndex) &&
                   CheckFloat(connection, 4613, "degen reverb mix", m_mix) &&
                   CheckInt(connection, 4615, "degen reverb pre delay", m_preDelay) &&
                   CheckFloat(connection, 4617, "degen reverb room size", m_roomsize) &&
                   CheckFloat(connection, 4619, "degen reverb damping", m_damping) &&
                   CheckFloat(connection, 4621, "degen reverb texture", m_texture) &&
                   CheckFloat(connection, 4623, "degen reverb amount", m_amount) &&
                   CheckFloat(connection, 4625, "degen reverb hpf freq", m_hpfFreq) &&
                   CheckFloat(connection, 4627, "degen reverb lpf freq", m_lpfFreq);
        }
    }
}
