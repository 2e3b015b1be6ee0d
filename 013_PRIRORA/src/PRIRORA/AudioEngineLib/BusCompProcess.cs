/*
 * Keeps the host copy of one bus compressor block and sends each change to the connections as a
 * 17xx message. The block has a main input and a side-chain input, but the engine receives only
 * one side-chain feed: the external route when UseExternalKey is set, otherwise the main route.
 * SetInputRoute, UseExternalKey and ResendMessages all send that chosen feed, so changing the main
 * route can emit two messages. Every coefficient is stored as a double but sent and checked as a
 * float, so Check compares the same rounded value that went out.
 */
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public sealed class BusCompProcess: MeteredProcessBlock, IInOutProcess, IFormattableProcess
    {
        /// <summary>
        /// Init copies these defaults into the fields. They go out as floats, so any precision
        /// beyond float is lost on the wire.
        /// </summary>
        private const double DefaultRatioOffsetCoeff = 3.401295E6d;
        private const double DefaultRatioGainCoeff = 0.3422d;
        private const double DefaultThresholdCoeff = 20.2377d;
        private const double DefaultMakeUpCoeff = 1.0d;
        private const double DefaultAttackCoeff = 0.005d;
        private const double DefaultReleaseCoeff = 0.005d;
        private const double DefaultFastAttRel = 0.0005d;
        private const double DefaultSlowAttRel = 0.00001d;
        private bool m_inState;
        private int m_mainInputRoute;
        /// <summary>
        /// Kept even while the external key is off, so turning UseExternalKey on later can send
        /// this route without it being set again.
        /// </summary>
        private int m_sidechainRoute;
        /// <summary>
        /// Fixed at 1706 in the constructor. The second int of each message carries 0 for the main
        /// route and 1 for the side-chain feed.
        /// </summary>
        private readonly int m_inputRouteMessageCode;
        private readonly int m_mainOutputStartSlot;
        private readonly int m_keyOutputStartSlot;
        private uint m_writeGroup;
        private uint m_readGroup;
        private double m_inputGain;
        private double m_mix;
        private double m_ratioOffsetCoeff;
        private double m_ratioGainCoeff;
        private double m_thresholdCoeff;
        private double m_makeUpCoeff;
        private double m_autoRelease;
        private double m_attackCoeff;
        private double m_releaseCoeff;
        private double m_fastAttack;
        private double m_fastRelease;
        private double m_slowAttRel;
        private bool m_useExternalKey;
        private double m_scHpfFreqHz;

        /// <summary>
        /// The meter ID pairs 4 with the compressor number. The route code and the two output slot
        /// bases are set once here and never change.
        /// </summary>
        public BusCompProcess(ISendsToConnections connections, int compNum)
            : base(connections, compNum, new MeterID(4, compNum))
        {
            m_inputRouteMessageCode = 1706;
            m_mainOutputStartSlot = FixedRoutes.BUS_COMP_START_SLOT;
            m_keyOutputStartSlot = FixedRoutes.BUS_COMP_SC_START_SLOT;
            Init();
        }

        public override void Init()
        {
            m_mainInputRoute = FixedRoutes.SILENCE;
            m_sidechainRoute = FixedRoutes.SILENCE;
            // The in state starts true here, while mix starts at 0.0 and both routes start at
            // silence.
            m_inState = true;
            m_inputGain = 1.0;
            m_mix = 0.0;
            m_writeGroup = (uint) Num;
            m_readGroup = (uint) Num;
            m_ratioOffsetCoeff = DefaultRatioOffsetCoeff;
            m_ratioGainCoeff = DefaultRatioGainCoeff;
            m_thresholdCoeff = DefaultThresholdCoeff;
            m_makeUpCoeff = DefaultMakeUpCoeff;
            m_autoRelease = 0.0;
            m_attackCoeff = DefaultAttackCoeff;
            m_releaseCoeff = DefaultReleaseCoeff;
            // Fast attack and fast release share one default; their setters can move them apart
            // later.
            m_fastAttack = DefaultFastAttRel;
            m_fastRelease = DefaultFastAttRel;
            m_slowAttRel = DefaultSlowAttRel;
            m_useExternalKey = false;
            m_scHpfFreqHz = 20.0;
        }

        /// <summary>
        /// Layout order: number, main route, side-chain feed, write group, read group, used, in
        /// state, then thirteen floats from input gain to side-chain HPF frequency.
        /// GetSidechainFeedRoute resolves the feed, so the raw side-chain route and the key flag
        /// are not sent themselves.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(1700, 128);
                msg.AddInt(Num);
                msg.AddInt(m_mainInputRoute);
                msg.AddInt(GetSidechainFeedRoute());
                msg.AddUInt(m_writeGroup);
                msg.AddUInt(m_readGroup);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddFloat((float) m_inputGain);
                msg.AddFloat((float) m_mix);
                msg.AddFloat((float) m_ratioOffsetCoeff);
                msg.AddFloat((float) m_ratioGainCoeff);
                msg.AddFloat((float) m_thresholdCoeff);
                msg.AddFloat((float) m_makeUpCoeff);
                msg.AddFloat((float) m_autoRelease);
                msg.AddFloat((float) m_attackCoeff);
                msg.AddFloat((float) m_releaseCoeff);
                msg.AddFloat((float) m_fastAttack);
                msg.AddFloat((float) m_fastRelease);
                msg.AddFloat((float) m_slowAttRel);
                msg.AddFloat((float) m_scHpfFreqHz);
                connectionsForResend.SendMessage(msg, false);
            } // lock
        }

        public override int NumInputs
        {
            get { return 2; }
        }

        public override int NumOutputs
        {
            get { return 2; }
        }

        /// <summary>
        /// With the external key off, SetInputRoute(0, 7) sends (1706, 0, 7) and then (1706, 1, 7),
        /// because the main route also feeds the side chain. SetInputRoute(1, 9) stores 9 and sends
        /// nothing. Any index other than 0 or 1 is ignored.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                if (input == 0)
                {
                    m_mainInputRoute = route;
                    SendIntIntMessage(m_inputRouteMessageCode, 0, m_mainInputRoute);
                    if (!m_useExternalKey)
                        SendSidechainRoute();
                }
                else if (input == 1)
                {
                    m_sidechainRoute = route;
                    if (m_useExternalKey)
                        SendSidechainRoute();
                } // if
            } // lock
        }

        /// <summary>
        /// Returns the raw stored routes, not the feed the engine receives; any other index gives
        /// silence.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            int value = FixedRoutes.SILENCE;
            lock (m_lock)
            {
                if (input == 0)
                    value = m_mainInputRoute;
                else if (input == 1)
                    value = m_sidechainRoute;
            }
            return value;
        }

        /// <summary>
        /// Output 0 maps to the main slot range and every other index maps to the key range. With
        /// Num 2, output 1 gives BUS_COMP_SC_START_SLOT + 2.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return (output == 0 ? m_mainOutputStartSlot : m_keyOutputStartSlot) + Num;
        }

        /// <summary>
        /// Takes no lock of its own; SetInputRoute, UseExternalKey and ResendMessages call it while
        /// holding m_lock.
        /// </summary>
        private int GetSidechainFeedRoute()
        {
            return m_useExternalKey ? m_sidechainRoute : m_mainInputRoute;
        }

        /// <summary>
        /// Always sends under side-chain index 1, whichever route was chosen.
        /// </summary>
        private void SendSidechainRoute()
        {
            SendIntIntMessage(m_inputRouteMessageCode, 1, GetSidechainFeedRoute());
        }

        /// <summary>
        /// Sent under 1702 and checked under 1703, the same one-above pairing the other settings
        /// follow.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(1702, m_inState);
                } // lock
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_writeGroup = value;
                    SendUIntMessage(1708, m_writeGroup);
                } // lock
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(1710, m_readGroup);
                } // lock
            }
        }

        /// <summary>
        /// Each coefficient setter narrows the double to float before sending, under a code one
        /// below its check code in Check.
        /// </summary>
        public double RatioOffsetCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_ratioOffsetCoeff = value;
                    SendFloatMessage(1712, (float) m_ratioOffsetCoeff);
                } // lock
            }
        }

        public double RatioGainCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_ratioGainCoeff = value;
                    SendFloatMessage(1714, (float) m_ratioGainCoeff);
                } // lock
            }
        }

        public double ThresholdCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_thresholdCoeff = value;
                    SendFloatMessage(1716, (float) m_thresholdCoeff);
                } // lock
            }
        }

        public double InputGain
        {
            set
            {
                lock (m_lock)
                {
                    m_inputGain = value;
                    SendFloatMessage(1732, (float) m_inputGain);
                } // lock
            }
        }

        public double Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_mix = value;
                    SendFloatMessage(1734, (float) m_mix);
                } // lock
            }
        }

        public double MakeUpCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_makeUpCoeff = value;
                    SendFloatMessage(1718, (float) m_makeUpCoeff);
                } // lock
            }
        }

        public double AutoRelease
        {
            set
            {
                lock (m_lock)
                {
                    m_autoRelease = value;
                    SendFloatMessage(1720, (float) m_autoRelease);
                } // lock
            }
        }

        public double AttackCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_attackCoeff = value;
                    SendFloatMessage(1722, (float) m_attackCoeff);
                } // lock
            }
        }

        public double ReleaseCoeff
        {
            set
            {
                lock (m_lock)
                {
                    m_releaseCoeff = value;
                    SendFloatMessage(1724, (float) m_releaseCoeff);
                } // lock
            }
        }

        public double FastAttack
        {
            set
            {
                lock (m_lock)
                {
                    m_fastAttack = value;
                    SendFloatMessage(1726, (float) m_fastAttack);
                } // lock
            }
        }

        public double FastRelease
        {
            set
            {
                lock (m_lock)
                {
                    m_fastRelease = value;
                    SendFloatMessage(1728, (float) m_fastRelease);
                } // lock
            }
        }

        public double SlowAttRel
        {
            set
            {
                lock (m_lock)
                {
                    m_slowAttRel = value;
                    SendFloatMessage(1730, (float) m_slowAttRel);
                } // lock
            }
        }

        /// <summary>
        /// The flag itself is never sent. Turning it on after SetInputRoute(1, 9) sends (1706, 1,
        /// 9), and turning it off sends the main route under index 1 again.
        /// </summary>
        public bool UseExternalKey
        {
            set
            {
                lock (m_lock)
                {
                    m_useExternalKey = value;
                    SendSidechainRoute();
                } // lock
            }
        }

        /// <summary>
        /// The only setting with a getter; it returns the stored double, not the float that was
        /// sent.
        /// </summary>
        public double ScHpfFreqHz
        {
            get { return m_scHpfFreqHz; }
            set 
            {
                lock (m_lock)
                {
                    m_scHpfFreqHz = value;
                    SendFloatMessage(1736, (float) m_scHpfFreqHz);
                } // lock
            }
        } // ScHpfFreqHz

        /// <summary>
        /// Stops at the first mismatch. The groups are cast to int for comparison. The side-chain
        /// check uses the resolved feed, so it matches what SetInputRoute and UseExternalKey sent.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return 
                CheckSIntIntInt(connection, 1707, "bus comp mainInputRoute", 0, 0, m_mainInputRoute) &&
                CheckSIntIntInt(connection, 1707, "bus comp side-chain route", 1, 1, GetSidechainFeedRoute()) &&
                CheckInt(connection, 1709, "bus comp scWriteGroup", (int) m_writeGroup) &&
                CheckInt(connection, 1711, "bus comp scReadGroup", (int) m_readGroup) &&
                CheckBool(connection, 1705, "bus comp used", m_used) &&
                CheckBool(connection, 1703, "bus comp inState", m_inState) &&
                CheckFloat(connection, 1713, "bus comp ratioOffsetCoeff", (float) m_ratioOffsetCoeff) &&
                CheckFloat(connection, 1715, "bus comp ratioGainCoeff", (float) m_ratioGainCoeff) &&
                CheckFloat(connection, 1717, "bus comp thresholdCoeff", (float) m_thresholdCoeff) &&
                CheckFloat(connection, 1719, "bus comp makeUpCoeff", (float) m_makeUpCoeff) &&
                CheckFloat(connection, 1721, "bus comp autoRelease", (float) m_autoRelease) &&
                CheckFloat(connection, 1723, "bus comp attackCoeff", (float) m_attackCoeff) &&
                CheckFloat(connection, 1725, "bus comp releaseCoeff", (float) m_releaseCoeff) &&
                CheckFloat(connection, 1727, "bus comp fastAttack", (float) m_fastAttack) &&
                CheckFloat(connection, 1729, "bus comp fastRelease", (float) m_fastRelease) &&
                CheckFloat(connection, 1735, "bus comp mix", (float) m_mix) &&
                CheckFloat(connection, 1733, "bus comp inputGain", (float) m_inputGain) &&
                CheckFloat(connection, 1737, "bus comp scHpfFreq", (float) m_scHpfFreqHz) &&
                CheckFloat(connection, 1731, "bus comp slowAttRel", (float) m_slowAttRel);
        } // Check
    } // BusCompProcess
} // PRIRORA.AudioEngineLib
