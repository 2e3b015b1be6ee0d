/*
 * Mirrors one pitch shifter's settings (route, in-state, sample rate, pitch, delay, feedback, mix)
 * to the connections, sending each change under a fixed code while holding m_lock. ResendMessages
 * writes all of them in one message. Check queries each back with the code one above its set code
 * (pitch 3208 is checked with 3209) and stops at the first mismatch.
 */
using System.Diagnostics;

namespace PRIRORA.AudioEngineLib
{ 
    public class PitchShifterProcess : MonoProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Rate that Init stores until ISampleRateAwareProcess.SampleRate is set. Check compares
        /// against whichever value was stored last.
        /// </summary>
        public const double INIT_SAMPLE_RATE = 99999;

        private bool m_inState;

        private double m_sampleRate;
        private double m_delay;

        private float m_pitch;
        private float m_feedback;
        private float m_mix;

        public PitchShifterProcess(ISendsToConnections connections, int shifterNum)
            : base(connections, shifterNum, 3206, FixedRoutes.PITCH_SHIFTER_START_SLOT)
        {
            Init();
        }

        /// <summary>
        /// Sends nothing. Mix starts at 1, while pitch, delay and feedback start at 0.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_sampleRate = INIT_SAMPLE_RATE;
            m_delay = 0;
            m_pitch = 0;
            m_feedback = 0;
            m_mix = 1;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(3200, 128);
                msg.AddInt(Num);
                // m_used has no setter here; ProcessStore sets it through Used before calling
                // ResendMessages.
                msg.AddBool(m_used);
                msg.AddInt(m_inputRoute);
                msg.AddBool(m_inState);
                msg.AddDouble(m_sampleRate);
                msg.AddFloat(m_pitch);
                msg.AddDouble(m_delay);
                msg.AddFloat(m_feedback);
                msg.AddFloat(m_mix);
                connectionsForResend.SendMessage(msg, overridePublished: false);
            }
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(3204, m_inState);
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation, so the rate can be set only through an
        /// ISampleRateAwareProcess reference, not on a PitchShifterProcess variable.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(3216, m_sampleRate);
                }
            }
        }

        public float Pitch
        {
            set
            {
                lock (m_lock)
                {
                    m_pitch = value;
                    SendFloatMessage(3208, m_pitch);
                }
            }
        }

        public double Delay
        {
            set
            {
                lock (m_lock)
                {
                    m_delay = value;
                    SendDoubleMessage(3210, m_delay);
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
                    SendFloatMessage(3212, m_feedback);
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
                    SendFloatMessage(3214, m_mix);
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; chain skips every later query once one fails; Debug.Assert flags the
        /// failure in debug builds.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool res = true;
            res = res && CheckBool(connection, 3203, "Pitch Shifter used", m_used);
            res = res && CheckInt(connection, 3207, "Pitch Shifter input route", m_inputRoute);
            res = res && CheckBool(connection, 3205, "Pitch Shifter inState", m_inState);
            res = res && CheckDouble(connection, 3217, "Pitch Shifter sample rate", m_sampleRate);
            res = res && CheckDouble(connection, 3211, "Pitch Shifter delay", m_delay);
            res = res && CheckFloat(connection, 3209, "Pitch Shifter pitch", m_pitch);
            res = res && CheckFloat(connection, 3213, "Pitch Shifter feedback", m_feedback);
            res = res && CheckFloat(connection, 3215, "Pitch Shifter mix", m_mix);
            Debug.Assert(res);
            return res;
        }
    }
}
