/*
 * Keeps the host-side copy of one amp cab block's settings and sends every change to the
 * connections as a coded message. Each setter writes its field and sends the new value while
 * holding m_lock, so a stored value and its message cannot interleave with another setter or with
 * ResendMessages. ResendMessages packs the whole state into one 4900 message for the connections
 * it is given. Check compares each stored value with what a connection reports, using the code one
 * above the matching setter's code (4904 to 4905, 4908 to 4909, and so on). Init restores defaults
 * without sending anything.
 */
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AmpCabProcess: MonoProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Init uses this rate until one arrives through ISampleRateAwareProcess.SampleRate; it is
        /// sent and checked like any other setting.
        /// </summary>
        private const double DefaultSampleRate = 99999.0;
        
        private bool m_inState;
        private float m_preAmp;
        private float m_buzz;
        private float m_punch;
        private float m_crunch;
        private float m_drive;
        private float m_low;
        private float m_high;
        private float m_postGain;
        private double m_sampleRate;

        /// <summary>
        /// The base receives 4906 and the fixed start slot. Init must run here so that pre amp and
        /// post gain start at 1 rather than the zero the runtime gives new fields.
        /// </summary>
        public AmpCabProcess(ISendsToConnections connections, int num)
            : base(connections, num, 4906, FixedRoutes.AMP_CAB_START_SLOT)
        {
            Init();
        } // AmpCabProcess
        /// <summary>
        /// Only local fields change and no message goes out, so the connections keep their old
        /// values until ResendMessages or the setters run. m_used is left as it is.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_preAmp = 1f;
            m_buzz = 0f;
            m_punch = 0f;
            m_crunch = 0f;
            m_drive = 0;
            m_low = 0;
            m_high = 0;
            m_postGain = 1f;
            m_sampleRate = DefaultSampleRate;
        } // Init

        /// <summary>
        /// The order of the Add calls is the message layout: block number, used flag, in state,
        /// input route, the eight float settings, then the sample rate. Holding the lock keeps a
        /// setter from changing a field partway through the snapshot.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(4900, 128);

                msg.AddInt(Num);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddInt(m_inputRoute);
                msg.AddFloat(m_preAmp);
                msg.AddFloat(m_buzz);
                msg.AddFloat(m_punch);
                msg.AddFloat(m_crunch);
                msg.AddFloat(m_drive);
                msg.AddFloat(m_low);
                msg.AddFloat(m_high);
                msg.AddFloat(m_postGain);
                msg.AddDouble(m_sampleRate);

                connectionsForResend.SendMessage(msg, false);
            } // lock
        } // ResendMessages

        /// <summary>
        /// Write-only, like every setting here; the stored copy is read back only by ResendMessages
        /// and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(4904, m_inState);
                } // lock
            }
        } // InState

        /// <summary>
        /// This is an explicit interface implementation, so the setter is reachable only through an
        /// ISampleRateAwareProcess reference, not directly through AmpCabProcess.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(4924, m_sampleRate);
                } // lock
            }
        }

        public float PreAmp
        {
            set
            {
                lock (m_lock)
                {
                    m_preAmp = value;
                    SendFloatMessage(4908, m_preAmp);
                } // lock
            }
        } // PreAmp

        public float Buzz
        {
            set
            {
                lock (m_lock)
                {
                    m_buzz = value;
                    SendFloatMessage(4910, m_buzz);
                } // lock
            }
        } // Buzz

        public float Punch
        {
            set 
            {
                lock (m_lock)
                {
                    m_punch = value;
                    SendFloatMessage(4912, m_punch);
                } // lock
            }
        } // Punch

        public float Crunch
        {
            set 
            {
                lock (m_lock)
                {
                    m_crunch = value;
                    SendFloatMessage(4914, m_crunch);
                } // lock
            }
        } // Crunch

        public float Drive
        {
            set 
            {
                lock (m_lock)
                {
                    m_drive = value;
                    SendFloatMessage(4916, m_drive);
                } // lock
            }
        } // Drive

        public float Low
        {
            set 
            {
                lock (m_lock)
                {
                    m_low = value;
                    SendFloatMessage(4918, m_low);
                } // lock
            }
        } // Low

        public float High
        {
            set 
            {
                lock (m_lock)
                {
                    m_high = value;
                    SendFloatMessage(4920, m_high);
                } // lock
            }
        } // High

        public float PostGain
        {
            set 
            {
                lock (m_lock)
                {
                    m_postGain = value;
                    SendFloatMessage(4922, m_postGain);
                } // lock
            }
        } // PostGain

        /// <summary>
        /// The &amp;&amp; chain stops at the first mismatch: if the pre amp differs, buzz through
        /// sample rate are not compared and false is returned at once.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return
                CheckBool(connection, 4903, "Amp Cab used", m_used) &&
                CheckBool(connection, 4905, "Amp Cab in state", m_inState) &&
                CheckInt(connection, 4907, "Amp Cab input route", m_inputRoute) &&
                CheckFloat(connection, 4909, "Amp Cab pre amp", m_preAmp) &&
                CheckFloat(connection, 4911, "Amp Cab buzz", m_buzz) &&
                CheckFloat(connection, 4913, "Amp Cab punch", m_punch) &&
                CheckFloat(connection, 4915, "Amp Cab crunch", m_crunch) &&
                CheckFloat(connection, 4917, "Amp Cab drive", m_drive) &&
                CheckFloat(connection, 4919, "Amp Cab low", m_low) &&
                CheckFloat(connection, 4921, "Amp Cab high", m_high) &&
                CheckFloat(connection, 4923, "Amp Cab post gain", m_postGain) &&
                CheckDouble(connection, 4925, "Amp Cab sample rate", m_sampleRate);
        } // Check
        
    } // AmpCabProcess
} // PRIRORA.AudioEngineLib
