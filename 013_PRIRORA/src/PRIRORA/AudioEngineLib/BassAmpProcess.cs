/*
 * Stores one bass amp block's settings on the host side and sends each change to the connections
 * as a 50xx message. Every setter updates its field and sends it under m_lock, and ResendMessages
 * packs the full state into one 5000 message. Check compares the stored values with a connection
 * using the code one above each setter's code, from 5004 to 5005 up to 5022 to 5023. Init restores
 * defaults locally and sends nothing.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class BassAmpProcess: MonoProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Init uses this rate until one arrives through the ISampleRateAwareProcess setter.
        /// </summary>
        private const double DefaultSampleRate = 99999.0d;

        private bool m_inState;
        private float m_drive;
        private float m_presence;
        private float m_blend;
        private float m_bass;
        private float m_mid;
        private float m_treble;
        private float m_postGain;
        private double m_sampleRate;

        /// <summary>
        /// Passes 5006 (one below the 5007 input-route check code) and the fixed start slot to the
        /// base, then sets defaults through Init.
        /// </summary>
        public BassAmpProcess(ISendsToConnections connections, int num)
            : base(connections, num, 5006, FixedRoutes.BASS_AMP_START_SLOT)
        {
            Init();
        } // BassAmpProcess

        /// <summary>
        /// Drive, presence, blend and the three tone bands start at 0 and post gain starts at 1.
        /// The input route goes to silence, and m_used is left alone.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_drive = 0f;
            m_presence = 0f;
            m_blend = 0f;
            m_bass = 0f;
            m_mid = 0f;
            m_treble = 0f;
            m_postGain = 1f;
            m_sampleRate = DefaultSampleRate;
        }

        /// <summary>
        /// Layout order: block number, used, in state, input route, the seven float settings from
        /// drive to post gain, then the sample rate as a double. The lock keeps the snapshot from
        /// mixing old and new values.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(5000, 128);

                msg.AddInt(Num);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddInt(m_inputRoute);
                msg.AddFloat(m_drive);
                msg.AddFloat(m_presence);
                msg.AddFloat(m_blend);
                msg.AddFloat(m_bass);
                msg.AddFloat(m_mid);
                msg.AddFloat(m_treble);
                msg.AddFloat(m_postGain);
                msg.AddDouble(m_sampleRate);

                connectionsForResend.SendMessage(msg, false);
            } // lock
        }

        /// <summary>
        /// Write-only; the stored value is read back only by ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(5004, m_inState);
                } // lock
            }
        }

        /// <summary>
        /// Explicit interface member: callers must go through ISampleRateAwareProcess to set it,
        /// and the new rate is stored and then sent under 5022.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(5022, m_sampleRate);
                } // lock
            }
        }

        public float Drive
        {
            set
            {
                lock (m_lock)
                {
                    m_drive = value;
                    SendFloatMessage(5008, m_drive);
                } // lock
            }
        } // Drive

        public float Presence
        {
            set
            {
                lock (m_lock)
                {
                    m_presence = value;
                    SendFloatMessage(5010, m_presence);
                } // lock
            }
        } // Presence

        public float Blend
        {
            set 
            {
                lock (m_lock)
                {
                    m_blend = value;
                    SendFloatMessage(5012, m_blend);
                } // lock
            }
        } // Blend

        public float Bass
        {
            set 
            {
                lock (m_lock)
                {
                    m_bass = value;
                    SendFloatMessage(5014, m_bass);
                } // lock
            }
        } // Bass

        public float Mid
        {
            set 
            {
                lock (m_lock)
                {
                    m_mid = value;
                    SendFloatMessage(5016, m_mid);
                } // lock
            }
        } // Mid

        public float Treble
        {
            set 
            {
                lock (m_lock)
                {
                    m_treble = value;
                    SendFloatMessage(5018, m_treble);
                } // lock
            }
        } // Treble

        public float PostGain
        {
            set 
            {
                lock (m_lock)
                {
                    m_postGain = value;
                    SendFloatMessage(5020, m_postGain);
                } // lock
            }
        } // PostGain

        /// <summary>
        /// The chain short-circuits at the first mismatch, so if drive differs nothing after it is
        /// compared. The sample rate is compared as a double.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return
                CheckBool(connection, 5003, "Bass Amp used", m_used) &&
                CheckBool(connection, 5005, "Bass Amp in state", m_inState) &&
                CheckInt(connection, 5007, "Bass Amp input route", m_inputRoute) &&
                CheckFloat(connection, 5009, "Bass Amp drive", m_drive) &&
                CheckFloat(connection, 5011, "Bass Amp presence", m_presence) &&
                CheckFloat(connection, 5013, "Bass Amp blend", m_blend) &&
                CheckFloat(connection, 5015, "Bass Amp bass", m_bass) &&
                CheckFloat(connection, 5017, "Bass Amp mid", m_mid) &&
                CheckFloat(connection, 5019, "Bass Amp treble", m_treble) &&
                CheckFloat(connection, 5021, "Bass Amp post gain", m_postGain) &&
                CheckDouble(connection, 5023, "Bass Amp sample rate", m_sampleRate);
        } // Check
    } // BassAmpProcess
} // PRIRORA.AudioEngineLib
