namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Class for COMP processing: a/k/a Dynamics plug-in, full-featured compressor w/ sidechain access
    /// </summary>
    public class CompProcess : DynProcessBlock, IInOutProcess, IFormattableProcess
    {
        /// <summary>
        /// No real rate equals this sentinel, so the engine's first real rate differs from it and
        /// forces the filter coefficients to be recomputed.
        /// </summary>
        public const double INIT_SAMPLE_RATE = 99999;	// unrealistic sample-rate that ensures filter coeff recompute

        /// <summary>
        /// The numbers passed to the base are command IDs and slots handled by DynProcessBlock; the
        /// last argument, 1, is also consumed there.
        /// </summary>
        public CompProcess(ISendsToConnections connections, int compNum)
            : base(connections, compNum, 704, 706, 726,
                        728, 730, 742,
                        FixedRoutes.COMP_START_SLOT, FixedRoutes.COMP_KEY_START_SLOT, 1)
        {
            Init();
        }

        /// <summary>
        /// Write and read groups default to this block's own number, so by default the block reads
        /// back what it writes itself.
        /// </summary>
        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
			m_sidechainRoute = FixedRoutes.SILENCE;
			
            m_inState = false;             // send-side InState variable
            m_peakMode = false;
            m_enableWarmth = false;
            m_sampleRate = INIT_SAMPLE_RATE;
            m_threshold = 0.0;
            m_ratio = 0.0;
            m_attack = 0.0;
            m_release = 0.0;
            m_makeupGain = 0.0;

            m_filtIn = false;
            m_HpfFreqW0 = 1.0;
            m_LpfFreqW0 = 1.0;
            m_writeGroup = (uint) Num;
            m_readGroup = (uint) Num;
            m_knee = 0.0;
        }

        /// <summary>
        /// The order below is the engine's wire layout. The sample rate is the only double, hold is
        /// an int, and the groups are uints; reordering or retyping breaks parsing.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage message = TxMessage.Allocate(700, 128);
                message.AddInt(Num);
                message.AddBool(m_inState);
                message.AddInt(m_inputRoute);
				// The route sent is the computed sidechain feed, not the raw m_sidechainRoute
				// field, and Check compares against the same value.
				message.AddInt(GetSidechainFeedRoute());
                message.AddBool(m_peakMode);
                message.AddBool(m_enableWarmth);
                message.AddDouble(m_sampleRate);
                message.AddFloat((float)m_threshold);
                message.AddFloat((float)m_ratio);
                message.AddFloat((float)m_attack);
                message.AddFloat((float)m_release);
				message.AddInt(m_holdSamples);
                message.AddFloat((float)m_makeupGain);
                message.AddBool(m_filtIn);
                message.AddFloat((float)m_HpfFreqW0);
                message.AddFloat((float)m_LpfFreqW0);
                message.AddUInt(m_writeGroup);
                message.AddUInt(m_readGroup);
                message.AddFloat((float)m_knee);
                connectionsForResend.SendMessage(message, false);
            }
        }

        // public properties
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(702, m_inState);
                }
            }
        }

        public bool PeakMode
		{
			set
			{
				lock (m_lock)
				{
					m_peakMode = value;
					SendBoolMessage(710, m_peakMode);
				}
			}
		}

		public bool EnableWarmth
		{
			set
			{
				lock (m_lock)
				{
					m_enableWarmth = value;
					SendBoolMessage(740, m_enableWarmth);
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
                    SendFloatMessage(712, (float)m_threshold);
                }
            }
        }

        public double Ratio
        {
            set
            {
                lock (m_lock)
                {
                    m_ratio = value;
                    SendFloatMessage(714, (float)m_ratio);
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
                    SendFloatMessage(716, (float)m_attack);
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
                    SendFloatMessage(718, (float)m_release);
                }
            }
        }

        /// <summary>
        /// A value in samples, sent as an int with no conversion.
        /// </summary>
        public int HoldSamples
        {
            set
            {
                lock (m_lock)
                {
                    m_holdSamples = value;
                    SendIntMessage(720, m_holdSamples);
                }
            }
        }

        public double MakeupGain
        {
            set
            {
                lock (m_lock)
                {
                    m_makeupGain = value;
                    SendFloatMessage(724, (float)m_makeupGain);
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
                    SendUIntMessage(732, m_writeGroup);
                }
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(734, m_readGroup);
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
                    SendFloatMessage(736, (float)m_knee);
                }
            }
        }

        /// <summary>
        /// Every comparison is chained through cond, so after the first failure the remaining
        /// queries are not sent. Knee is resent but not checked here.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool cond = true;

			cond = cond && CheckInt(connection, 705, "comp input route", m_inputRoute);
			cond = cond && CheckInt(connection, 707, "comp sidechain input route", GetSidechainFeedRoute());
			cond = cond && CheckBool(connection, 703, "comp inState", m_inState);
			// The stored rate stays equal to the sentinel until something outside this class
			// updates it, so that sentinel is what the engine is expected to report.
			cond = cond && CheckDouble(connection, 743, "comp sample rate", m_sampleRate);

			cond = cond && CheckBool(connection, 711, "comp peakMode", m_peakMode);
			cond = cond && CheckBool(connection, 741, "comp enableWarmth", m_enableWarmth);
			cond = cond && CheckFloat(connection, 713, "comp threshold", (float)m_threshold);
			cond = cond && CheckFloat(connection, 715, "comp ratio", (float)m_ratio);
			cond = cond && CheckFloat(connection, 717, "comp attack", (float)m_attack);
			cond = cond && CheckFloat(connection, 719, "comp release", (float)m_release);
			cond = cond && CheckInt(connection, 721, "comp holdSamples", m_holdSamples);
			cond = cond && CheckFloat(connection, 725, "comp gain", (float)m_makeupGain);
			cond = cond && CheckBool(connection, 727, "comp filt in", m_filtIn);
			cond = cond && CheckFloat(connection, 729, "comp HPF freqW0", (float)m_HpfFreqW0);
			cond = cond && CheckFloat(connection, 731, "comp LPF freqW0", (float)m_LpfFreqW0);
			cond = cond && CheckUInt(connection, 733, "comp sidechain write group", m_writeGroup);
			cond = cond && CheckUInt(connection, 735, "comp sidechain read group", m_readGroup);

            return cond;
        }

        #region - private member variables

        private bool m_inState;         // send-side InState variable

        // GUI values of properties
        private bool m_peakMode;
        private bool m_enableWarmth;
        private double m_threshold;
        private double m_ratio;
        private double m_attack;
        private double m_release;
        private int m_holdSamples;
        private double m_makeupGain;
        private uint m_writeGroup;
        private uint m_readGroup;
        private double m_knee;
        #endregion
    }
}
