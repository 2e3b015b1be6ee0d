/*
 * Models a gate dynamics block with a sidechain key input and mirrors its settings to connections.
 * Routes, filter fields and sample rate live in DynProcessBlock. This class adds threshold,
 * timing, depth, hysteresis, knee, peak and duck modes, and the sidechain read and write groups.
 * Its setters are write-only: each stores its value under m_lock and sends it with its own message
 * ID. ResendMessages packs the full state into one message, Check compares each value a connection
 * reports, and the field order of the packed message must match what the receiver reads.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class GateProcess : DynProcessBlock, IInOutProcess, IFormattableProcess
    {
        #region Constants

        /// <summary>
        /// Init gives this value to the sample rate, and Check compares the stored rate, so until
        /// m_sampleRate is changed elsewhere this is what a connection is expected to report.
        /// </summary>
        public const double INIT_SAMPLE_RATE = 99999.0;
        #endregion //Constants

        #region Fields


        private bool m_inState;
        private bool m_peakMode;
        private double m_slope;
        private int m_hold;
        private double m_depth;
        private double m_hyst;
        private double m_threshold;
        private double m_attack;
        private double m_release;
        private uint m_groupToWriteTo;
        private uint m_groupToReadFrom;
        private double m_knee;
        private bool m_channelDuckMode;
        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the GateProcess class.
        /// </summary>
        public GateProcess(ISendsToConnections connections, int gateNum)                
            : base(connections,
                    gateNum,
                    804,
                    806,
                    826,
                    828,
                    830,
                    838,
                    FixedRoutes.GATE_START_SLOT,
                    FixedRoutes.GATE_KEY_START_SLOT,
                    new List<int> { 2, 3 })
        {
            // Init overwrites base-class fields such as the routes, filter settings and sample
            // rate, so it has to run after the base constructor, which placing it here ensures.
            Init();
        }
        #endregion // Constructors

        #region Methods
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_sidechainRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_peakMode = false;
            m_sampleRate = GateProcess.INIT_SAMPLE_RATE; // send from DspMessages when we know it.
            m_slope = 0.0;
            m_hold = 0;
            m_depth = 0.0;
            m_hyst = 0.0;
            m_threshold = 0.0;
            m_attack = 0.0;
            m_release = 0.0;
            m_filtIn = false;
            // Both filter frequencies start at 1.0 with filtering switched off. Check labels them
            // as normalised frequencies.
            m_HpfFreqW0 = 1.0;
            m_LpfFreqW0 = 1.0;
            // Read and write groups default to the gate's own number, so gate 3 writes to and
            // reads from group 3 until WriteGroup or ReadGroup changes them.
            m_groupToWriteTo = (uint)Num;
            m_groupToReadFrom = (uint)Num;
            m_knee = 0f;
            m_channelDuckMode = false;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMsg = TxMessage.Allocate(800, 128);

                txMsg.AddInt(Num);
                txMsg.AddBool(m_inState);
                txMsg.AddInt(m_inputRoute);                
                // The sidechain goes out as GetSidechainFeedRoute() rather than m_sidechainRoute
                // directly. Check compares the result of the same call, so both use one derived
                // value.
                txMsg.AddInt(GetSidechainFeedRoute());
                txMsg.AddBool(m_peakMode);
                // The sample rate is the only double in this message, and the other decimal
                // parameters are narrowed to float. Check applies the same casts, so precision
                // loss is not reported as a mismatch.
                txMsg.AddDouble(m_sampleRate);
                txMsg.AddFloat((float)m_slope);
                txMsg.AddFloat((float)m_hold);
                txMsg.AddFloat((float)m_depth);
                txMsg.AddFloat((float)m_hyst);
                txMsg.AddFloat((float)m_threshold);
                txMsg.AddFloat((float)m_attack);
                txMsg.AddFloat((float)m_release);
                txMsg.AddBool(m_filtIn);
                txMsg.AddFloat((float)m_HpfFreqW0);
                txMsg.AddFloat((float)m_LpfFreqW0);
                txMsg.AddUInt(m_groupToWriteTo);
                txMsg.AddUInt(m_groupToReadFrom);
                txMsg.AddFloat((float)m_knee);
                txMsg.AddBool(m_channelDuckMode);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }

        /// <summary>
        /// Write-only: the stored value is read only by ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(802, m_inState);
                }
            }
        }


        public bool PeakMode
        {
            set // there is no get, as GateProcessBlock has the authority on peak mode (it knows if the E box supports it!). We just want to keep pushing sets to the current available communications.
            {
                lock (m_lock)
                {
                    m_peakMode = value;
                    SendBoolMessage(824, m_peakMode);
                }
            }
        }

        public double Slope
        {
            set
            {
                lock (m_lock)
                {
                    m_slope = value;
                    SendFloatMessage(810, (float)m_slope);
                }
            }
        }

        public int Hold
        {
            set
            {
                lock (m_lock)
                {
                    m_hold = value;
                    SendIntMessage(812, m_hold);
                }
            }
        }

        public double Depth
        {
            set
            {
                lock (m_lock)
                {
                    m_depth = value;
                    SendFloatMessage(814, (float)m_depth);
                }
            }
        }

        public double Hyst
        {
            set
            {
                lock (m_lock)
                {
                    m_hyst = value;
                    SendFloatMessage(816, (float)m_hyst);
                }
            }
        }

        public double Threshold
        {
            set
            {
                lock (m_lock)
                {
                    m_threshold = value;
                    SendFloatMessage(818, (float)m_threshold);
                }
            }
        }

        public double Attack
        {
            set
            {
                lock (m_lock)
                {
                    m_attack = value;
                    SendFloatMessage(820, (float)m_attack);
                }
            }
        }

        public double Release
        {
            set
            {
                lock (m_lock)
                {
                    m_release = value;
                    SendFloatMessage(822, (float)m_release);
                }
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_groupToWriteTo = value;
                    // WriteGroup and ReadGroup are set separately, so a gate can read from a group
                    // other than the one it writes to.
                    SendUIntMessage(832, m_groupToWriteTo);
                }
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_groupToReadFrom = value;
                    SendUIntMessage(834, m_groupToReadFrom);
                }
            }
        }

        public double Knee
        {
            set
            {
                lock (m_lock)
                {
                    m_knee = value;
                    // Knee starts at 0 from Init and, like the other decimal settings, is narrowed
                    // to float before sending.
                    SendFloatMessage(836, (float)m_knee);
                }
            }
        }

        public bool DuckMode
        {
            set
            {
                lock (m_lock)
                {
                    m_channelDuckMode = value;
                    SendBoolMessage(840, m_channelDuckMode);
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first mismatch, so later values are not queried. Each
        /// query goes by its own message ID, so the order here only decides which mismatch is found
        /// first.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return (true
            && CheckInt(connection, 805, "gate input route", m_inputRoute)
            && CheckInt(connection, 807, "gate sidechain route", GetSidechainFeedRoute())
            && CheckBool(connection, 803, "gate inState", m_inState)
            && CheckBool(connection, 825, "gate peakMode", m_peakMode)
            && CheckDouble(connection, 839, "gate sample rate", m_sampleRate)
            && CheckFloat(connection, 811, "gate slope", (float)m_slope)
            && CheckInt(connection, 813, "gate hold", m_hold)
            && CheckFloat(connection, 815, "gate depth", (float)m_depth)
            && CheckFloat(connection, 817, "gate hyst", (float)m_hyst)
            && CheckFloat(connection, 819, "gate threshold", (float)m_threshold)
            && CheckFloat(connection, 821, "gate attack", (float)m_attack)
            && CheckFloat(connection, 823, "gate release", (float)m_release)
            && CheckBool(connection, 827, "gate filt in", m_filtIn)
            && CheckFloat(connection, 829, "gate HPF normalised frequency", (float)m_HpfFreqW0)
            && CheckFloat(connection, 831, "gate LPF normalised frequency", (float)m_LpfFreqW0)
            && CheckUInt(connection, 833, "gate sidechain write group", m_groupToWriteTo)
            && CheckUInt(connection, 835, "gate sidechain read group", m_groupToReadFrom)
            && CheckBool(connection, 841, "gate duckMode", m_channelDuckMode));
        }
        #endregion //Methods
    }
}
