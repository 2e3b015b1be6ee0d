/*
 * Mirrors the parameters of one classic phaser DSP instance, identified by Num, and keeps the DSP
 * in step with them. Each write-only setter stores its value under m_lock and sends it at once as
 * a single-value message. ResendMessages sends the whole state in one PhaserClassicStart message,
 * and Check compares each stored value against the DSP's reply for it. Init sets the defaults
 * without sending anything.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class PhaserClassicProcess : MonoProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        private bool m_InState;
        private float m_DezipCoeff;
        private float m_DezipCoeffPoles;
        private double m_Mix;
        private double m_Feedback;
        private float m_LfoDelta;
        private double m_LfoDepth;
        private float m_CenterFreq;
        private double m_SampleRate;
        private int m_Poles;

        /// <summary>
        /// Passes the phaser number with the phase minor target and the PHASER_CLASSIC_START_SLOT
        /// route to the base, then applies defaults locally; nothing is sent until a setter or
        /// ResendMessages runs.
        /// </summary>
        public PhaserClassicProcess(ISendsToConnections connections, int phaserClassicNum) : base (connections, phaserClassicNum,
            (int)DspMinorTargets.PhaserClassicPhase, FixedRoutes.PHASER_CLASSIC_START_SLOT)
        {
            Init();
        }

        /// <summary>
        /// Resets to defaults: silence on the input, processing off, every coefficient 0, 44100 Hz
        /// and one pole. These are only stored, so the DSP keeps its own values until
        /// ResendMessages runs.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_InState = false;
            m_DezipCoeff = 0;
            m_DezipCoeffPoles = 0;
            m_Mix = 0;
            m_Feedback = 0;
            m_LfoDelta = 0;
            m_LfoDepth = 0;
            m_CenterFreq = 0;
            m_SampleRate = 44100;
            m_Poles = 1;
        }

        /// <summary>
        /// Sends every field in one message under m_lock, so no setter can change a value
        /// mid-message. The order of the Add calls is the layout the DSP reads, so adding or moving
        /// a field changes that layout.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate((ushort)DspMinorTargets.PhaserClassicStart, (ushort)DspMajorTargets.Dsp);
                msg.AddInt(Num);
                msg.AddBool(m_used);
                msg.AddBool(m_InState);
                msg.AddInt(m_inputRoute);
                msg.AddFloat(m_DezipCoeff);
                msg.AddFloat(m_DezipCoeffPoles);
                msg.AddDouble(m_Mix);
                msg.AddDouble(m_Feedback);
                msg.AddFloat(m_LfoDelta);
                msg.AddDouble(m_LfoDepth);
                msg.AddFloat(m_CenterFreq);
                msg.AddDouble(m_SampleRate);
                msg.AddInt(m_Poles);
                connectionsForResend.SendMessage(msg);
            }
        }

        /// <summary>
        /// Each setter below follows the same pattern: store the value and send it inside m_lock,
        /// so the stored value and the last message sent agree. There are no getters.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_InState = value;
                    SendBoolMessage((int)DspMinorTargets.PhaserClassicInState, m_InState);
                }
            }
        }

        public float DezipCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_DezipCoeff = value;
                    SendFloatMessage((int)DspMinorTargets.PhaserClassicDezipCoeff, m_DezipCoeff);
                }
            }
        }

        public float DezipCoeffPoles
        {
            set
            {
                lock (m_lock)
                {
                    m_DezipCoeffPoles = value;
                    SendFloatMessage((int)DspMinorTargets.PhaserClassicDezipCoeffPoles, m_DezipCoeffPoles);
                }
            }
        }

        public double Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_Mix = value;
                    SendDoubleMessage((int)DspMinorTargets.PhaserClassicMix, m_Mix);
                }
            }
        }

        public double Feedback
        {
            set
            {
                lock (m_lock)
                {
                    m_Feedback = value;
                    SendDoubleMessage((int)DspMinorTargets.PhaserClassicFeedback, m_Feedback);
                }
            }
        }

        public float LfoDelta
        {
            set
            {
                lock (m_lock)
                {
                    m_LfoDelta = value;
                    SendFloatMessage((int)DspMinorTargets.PhaserClassicLFODelta, m_LfoDelta);
                }
            }
        }

        public double LfoDepth
        {
            set
            {
                lock (m_lock)
                {
                    m_LfoDepth = value;
                    SendDoubleMessage((int)DspMinorTargets.PhaserClassicLFODepth, m_LfoDepth);
                }
            }
        }

        public float CenterFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_CenterFreq = value;
                    SendFloatMessage((int) DspMinorTargets.PhaserClassicCenterFreq, m_CenterFreq);
                }
            }
        }

        /// <summary>
        /// Explicit interface member, so it can be set only through an ISampleRateAwareProcess
        /// reference, not through the class type.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_SampleRate = value;
                    SendDoubleMessage((int) DspMinorTargets.PhaserClassicSampleRate, m_SampleRate);
                }
            }
        }

        public int Poles
        {
            set
            {
                lock (m_lock)
                {
                    m_Poles = value;
                    SendIntMessage((int) DspMinorTargets.PhaserClassicPoles, m_Poles);
                }
            }
        }

        /// <summary>
        /// Compares each stored value with the DSP's reply for it. The &amp;&amp; chain stops at
        /// the first mismatch, so later fields are not checked once one fails; the result is true
        /// only when all twelve match.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool checkPassed = true;

            checkPassed = checkPassed && CheckInt(connection,  (int)DspMajorResponses.PhaserClassicInputRoute,  "classic phaser input route", m_inputRoute);
            checkPassed = checkPassed && CheckBool(connection,  (int)DspMajorResponses.PhaserClassicUsed,  "classic phaser used", m_used);
            checkPassed = checkPassed && CheckBool(connection,  (int)DspMajorResponses.PhaserClassicInState,  "classic phaser inState", m_InState);
            checkPassed = checkPassed && CheckFloat(connection, (int)DspMajorResponses.PhaserClassicDezipCoeff,  "classic phaser dezipCoeff", m_DezipCoeff);
            checkPassed = checkPassed && CheckFloat(connection, (int)DspMajorResponses.PhaserClassicDezipCoeffPoles,  "classic phaser dezipCoeffPoles", m_DezipCoeffPoles);
            checkPassed = checkPassed && CheckDouble(connection, (int)DspMajorResponses.PhaserClassicMix, "classic phaser mix", m_Mix);
            checkPassed = checkPassed && CheckDouble(connection, (int)DspMajorResponses.PhaserClassicFeedback, "classic phaser feedback", m_Feedback);
            checkPassed = checkPassed && CheckFloat(connection, (int)DspMajorResponses.PhaserClassicLFODelta,  "classic phaser LFODelta", m_LfoDelta);
            checkPassed = checkPassed && CheckDouble(connection, (int)DspMajorResponses.PhaserClassicLFODepth, "classic phaser LFODepth", m_LfoDepth);
            checkPassed = checkPassed && CheckFloat(connection, (int)DspMajorResponses.PhaserClassicCenterFreq,  "classic phaser centerFreq", m_CenterFreq);
            checkPassed = checkPassed && CheckDouble(connection, (int)DspMajorResponses.PhaserClassicSampleRate, "classic phaser sampleRate", m_SampleRate);
            checkPassed = checkPassed && CheckInt(connection,  (int)DspMajorResponses.PhaserClassicPoles,   "classic phaser poles", m_Poles);

            return checkPassed;
        }
    }
}
