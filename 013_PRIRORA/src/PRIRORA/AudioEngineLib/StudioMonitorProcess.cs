
/*
 * Holds the state of one studio monitor output: five input routes, solo and talkback levels,
 * talkback dim, output level, three switches and a split-stereo mode. Each setter writes its field
 * under m_lock and sends one message with an even ID. ResendMessages replays everything in one
 * message, and Check compares each value with the engine's reply under the next odd ID. Each
 * monitor has a single output slot, picked by its number.
 */
namespace PRIRORA.AudioEngineLib
{
    public class StudioMonitorProcess : ProcessBlock
    {
        /// <summary>
        /// These five labels name the indices of m_inputRoutes and match MONITOR_INPUTS, so
        /// SetInputRoute accepts 0 to 4.
        /// </summary>
        public enum InputLabels { InputMon1, InputMon2, InputSolo1, InputSolo2, InputTalkback };
        public enum OutputLabels { Output };
        private const int MONITOR_INPUTS = 5;
        /// <summary>
        /// The mode is sent as an int: Off is 0, Left is 1 and Right is 2.
        /// </summary>
        private enum SplitStereo { Off, Left, Right };

        private const int MSG_ID_BASE = 7500;
        private const int NUM_OUTPUTS = 1;
        private const int NUM_INPUTS = MONITOR_INPUTS;

        private float m_soloLevel;
        private float m_talkbackLevel;
        private float m_talkbackDim;
        private float m_outputLevel;
        private bool m_soloOn;
        private bool m_talkbackOn;
        private bool m_monoSum;
        private SplitStereo m_splitStereo;
        private readonly int[] m_inputRoutes = new int[MONITOR_INPUTS];

        public StudioMonitorProcess(ISendsToConnections connections, int monitorNum) : base(connections, monitorNum) { Init(); }

        /******************************************************************************************************/
        /*                  ProcessBlock Methods Method                                                       */
        /******************************************************************************************************/

        public sealed override void Init()
        {
            for(int i = 0; i < m_inputRoutes.Length; ++i)
                m_inputRoutes[i] = FixedRoutes.SILENCE;

            m_soloLevel = 0;
            m_talkbackLevel = 0;
            m_talkbackDim = 0;
            m_outputLevel = 0;
            m_soloOn = false;
            m_talkbackOn = false;
            m_monoSum = false;
            m_splitStereo = SplitStereo.Off;
        }
        public override int NumOutputs { get { return NUM_OUTPUTS; } }
        public override int NumInputs { get { return NUM_INPUTS; } }
        /// <summary>
        /// The output argument is not used, because the block has one output. Monitor 2, for
        /// example, maps to STUDIO_MONITOR_START_SLOT + 2.
        /// </summary>
        public override int GetOutputSlot(int output) { return FixedRoutes.STUDIO_MONITOR_START_SLOT + m_num; }

        /******************************************************************************************************/
        /*                  Message Methods                                                                   */
        /******************************************************************************************************/
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // The order is the monitor number, five routes, four floats, three bools and then
                // the split mode. The receiver reads the fields in this order.
                TxMessage msg = TxMessage.Allocate(MSG_ID_BASE, 128);
                msg.AddInt(Num);

                // The routes go out as five separate ints in index order, with no length in front
                // of them.
                foreach (int route in m_inputRoutes)
                    msg.AddInt(route);

                msg.AddFloat(m_soloLevel);
                msg.AddFloat(m_talkbackLevel);
                msg.AddFloat(m_talkbackDim);
                msg.AddFloat(m_outputLevel);

                msg.AddBool(m_soloOn);
                msg.AddBool(m_talkbackOn);
                msg.AddBool(m_monoSum);
                msg.AddInt((int)m_splitStereo);

                connectionsForResend.SendMessage(msg, false);
            }
        }
        
        /// <summary>
        /// The input index is not range-checked. An index outside 0 to 4 throws
        /// IndexOutOfRangeException before the message is sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoutes[input] = route;
                SendIntIntMessage(MSG_ID_BASE + 2, input, m_inputRoutes[input]);
            }
        }

        public float SoloLevel
        {
            get { return m_soloLevel; }
            set
            {
                lock (m_lock)
                {
                    m_soloLevel = value;
                    // The level properties send under +4, +6, +8 and +10, and the switches under
                    // +12, +14 and +16. Each is checked one ID higher.
                    SendFloatMessage(MSG_ID_BASE + 4, m_soloLevel);
                }
            }
        }

        public float TalkbackLevel
        {
            get { return m_talkbackLevel; }
            set
            {
                lock (m_lock)
                {
                    m_talkbackLevel = value;
                    SendFloatMessage(MSG_ID_BASE + 6, m_talkbackLevel); 
                }
            }
        }

        public float TalkbackDim
        {
            get { return m_talkbackDim; }
            set
            {
                lock (m_lock)
                {
                    m_talkbackDim = value;
                    SendFloatMessage(MSG_ID_BASE + 8, m_talkbackDim);
                }
            }
        }

        public float OutputLevel
        {
            get { return m_outputLevel; }
            set
            {
                lock (m_lock)
                {
                    m_outputLevel = value;
                    SendFloatMessage(MSG_ID_BASE + 10, m_outputLevel);
                }
            }
        }

        public bool SoloOn
        {
            get { return m_soloOn; }
            set
            {
                lock (m_lock)
                {
                    m_soloOn = value;
                    SendBoolMessage(MSG_ID_BASE + 12, m_soloOn);
                }
            }
        }

        public bool TalkbackOn
        {
            get { return m_talkbackOn; }
            set
            {
                lock (m_lock)
                {
                    m_talkbackOn = value;
                    SendBoolMessage(MSG_ID_BASE + 14, m_talkbackOn);
                }
            }
        }

        public bool MonoSum
        {
            get { return m_monoSum; }
            set
            {
                lock (m_lock)
                {
                    m_monoSum = value;
                    SendBoolMessage(MSG_ID_BASE + 16, m_monoSum); 
                }
            }
        }

        public void SetSplitStereo(bool enableSplit, bool splitLeft)
        {
            lock( m_lock )
            {
                // When split is disabled the result is Off, whatever splitLeft says. (true, true)
                // gives Left, sent as 1, and (true, false) gives Right, sent as 2.
                m_splitStereo = enableSplit ? (splitLeft ? SplitStereo.Left : SplitStereo.Right) : SplitStereo.Off;
                SendIntMessage(MSG_ID_BASE + 18, (int)m_splitStereo);
            }
        }

        /******************************************************************************************************/
        /*                  Test Methods                                                                      */
        /******************************************************************************************************/
        public override bool Check(Connection connection)
        {
            // The result starts true and each check is called before `&& ok`, so every comparison
            // runs and any mismatch makes the result false.
            bool ok = true;

            // All five routes are checked under the same ID, +3, with the input index passed
            // alongside the expected route, so each comparison stays with its own input.
            for (int i = 0; i < m_inputRoutes.Length; i++)
                ok = CheckSIntIntInt(connection, MSG_ID_BASE + 3, "studio monitor input route", i, i, m_inputRoutes[i]) && ok;

            ok = CheckFloat(connection, MSG_ID_BASE + 5, "studio monitor solo level", m_soloLevel) && ok;
            ok = CheckFloat(connection, MSG_ID_BASE + 7, "studio monitor tb level", m_talkbackLevel) && ok;
            ok = CheckFloat(connection, MSG_ID_BASE + 9, "studio monitor tb dim", m_talkbackDim) && ok;
            ok = CheckFloat(connection, MSG_ID_BASE + 11, "studio monitor op level", m_outputLevel) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 13, "studio monitor solo on", m_soloOn) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 15, "studio monitor solo on", m_talkbackOn) && ok;
            ok = CheckBool(connection, MSG_ID_BASE + 17, "studio monitor solo on", m_monoSum) && ok;
            ok = CheckInt(connection, MSG_ID_BASE + 19, "studio monitor solo on", (int)m_splitStereo) && ok;

            return ok;
        }
    }
}
