
/*
 * Keeps the stereo delay's enable state, two input routes and six delay settings locally and
 * mirrors each change to the DSP. Every setter locks m_lock, stores the value and sends one
 * message for it. ResendMessages sends the full state as one message to a given connection, and
 * Check reads each value back and compares it. The constructor passes the block number and start
 * slot to the StereoProcessBlock base and then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
	// Encapsulates a Ping Pong Delay Runtime
    public sealed class PingPongDelayProcess : StereoProcessBlock, IInOutProcess
	{
        // Enable state of entire process
        private bool m_inState;

        // Delay settings
        private float m_mix;
        private float m_delayTime;
        private float m_delayTimeOffset;
        private float m_feedback;
        private float m_width;
        private bool m_lrFlip;

		// Constructor
        public PingPongDelayProcess(ISendsToConnections connections, int num)
                        : base(connections, num, 6606, FixedRoutes.PING_PONG_START_SLOT)
        {
            Init();
        }

        // Implement ProcessBlock methods

        // Initialise ourselves for a new project
        public override void Init()
        {
            // Both inputs, index 0 and 1 of the base class's m_inputRoute, start from silence;
            // every delay setting starts at zero and the flip flag starts off.
            m_inputRoute[0] = FixedRoutes.SILENCE;
            m_inputRoute[1] = FixedRoutes.SILENCE;
            m_inState = false;
            m_mix = 0.0f;
            m_delayTime = 0.0f;
            m_delayTimeOffset = 0.0f;
            m_feedback = 0.0f;
            m_width = 0.0f;
            m_lrFlip = false;
        }

        // Resend our current settings to the given process
        // NOTE DSP must be locked before calling this method
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Construct a PingPongDelayProcessBlock message and send it to the specified connection
                TxMessage m = TxMessage.Allocate(6600, 128);
                // The order of these Add calls is the message layout: block number, used flag,
                // enable state, both routes, then the five floats and the flip flag.
                m.AddInt(this.Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                m.AddInt(m_inputRoute[0]);
                m.AddInt(m_inputRoute[1]);
                m.AddFloat(m_mix);
                m.AddFloat(m_delayTime);
                m.AddFloat(m_delayTimeOffset);
                m.AddFloat(m_feedback);
                m.AddFloat(m_width);
                m.AddBool(m_lrFlip);

                // The whole state goes out in one message instead of one message per setting.
                connectionsForResend.SendMessage(m, false);
            }
        }

        // Enable state of entire process
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(6604, m_inState);
                }
            }
        }

        /// <summary>
        /// Like every setter here, this stores the value unchecked and sends it at once while
        /// holding the lock.
        /// </summary>
        public float Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_mix = value;
                    SendFloatMessage(6608, m_mix);
                }
            }
        }

        public float DelayTime
        {
            set
            {
                lock (m_lock)
                {
                    m_delayTime = value;
                    SendFloatMessage(6610, m_delayTime);
                }
            }
        }

        public float DelayTimeOffset
        {
            set
            {
                lock (m_lock)
                {
                    m_delayTimeOffset = value;
                    SendFloatMessage(6614, m_delayTimeOffset);
                }
            }
        }

        public float Feedback
        {
            set
            {
                lock (m_lock)
                {
                    m_feedback = value;
                    SendFloatMessage(6612, m_feedback);
                }
            }
        }

        public float Width
        {
            set
            {
                lock (m_lock)
                {
                    m_width = value;
                    SendFloatMessage(6616, m_width);
                }
            }
        }

        /// <summary>
        /// The flip flag is sent as a bool and is the last field of the resend message.
        /// </summary>
        public bool LRFlip
        {
            set
            {
                lock (m_lock)
                {
                    m_lrFlip = value;
                    SendBoolMessage(6618, m_lrFlip);
                }
            }
        }

        // Check whether the DSP has the expected settings
        public override bool Check(Connection connection)
        {
            // Both input routes are checked with the same message code and told apart by index 0
            // and 1; the && chain stops at the first mismatch, so later settings are not read.
            return CheckBool(connection, 6603, "Ping Pong Delay used", m_used) &&
                   CheckBool(connection, 6605, "Ping Pong Delay inState", m_inState) &&
                   CheckSIntIntInt(connection, 6607, "Ping Pong Delay inputL", 0, 0, m_inputRoute[0]) &&
                   CheckSIntIntInt(connection, 6607, "Ping Pong Delay inputR", 1, 1, m_inputRoute[1]) &&
                   CheckFloat(connection, 6609, "Ping Pong mix", m_mix) &&
                   CheckFloat(connection, 6611, "Ping Pong delayTime", m_delayTime) &&
                   CheckFloat(connection, 6615, "Ping Pong delayOffset", m_delayTimeOffset) &&
                   CheckFloat(connection, 6613, "Ping Pong feedback", m_feedback) &&
                   CheckFloat(connection, 6617, "Ping Pong width", m_width) &&
                   CheckBool(connection, 6619, "Ping Pong Delay lrFlip", m_lrFlip);
        }
    }
}
