/*
 * Mirrors the settings of a six-leg monitoring process block in local fields and forwards each
 * change to the DSP. Every setter takes m_lock, updates its field and then sends one message
 * carrying just that setting, so the stored value and the sent value match. ResendMessages packs
 * the whole state into one message for a given connection, including settings held by the
 * FormatMonitoringProcess base. Check reads the DSP's values back and compares them with the local
 * copy. The constructor runs Init, which resets the local fields and then calls base.Init.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class MultiFormatMonitoringProcess : FormatMonitoringProcess
    {
        /// <summary>
        /// Fixes the length of every per-leg array and the value of both NumInputs and NumOutputs,
        /// so legs are indexed 0 to 5 and all the per-leg loops run six times.
        /// </summary>
        public const int MaxFormatSize = 6;

        // Folddown state
        private bool m_folddownState;

        // Bass management settings
        private float m_bassManCrossoverW0;
        private float m_bassManLevelGain;
        /// <summary>
        /// These hold the numeric order code sent to the DSP, not the BassManagementFilterOrder
        /// value; see the mapping in the BassManLpOrder and BassManHpOrder setters.
        /// </summary>
        private uint m_bassManLpOrder;
        private uint m_bassManHpOrder;
        private bool m_bassManState;

        // Per-leg input routes
        private readonly int[] m_inputRoute = new int[MaxFormatSize];

        // Leg indices for left, right and LFE
        private readonly uint[] m_leftRightLfeLegIndex = new uint[3];

        // Per-leg folddown gains
        private readonly float[] m_folddownToLGain = new float[MaxFormatSize];
        private readonly float[] m_folddownToRGain = new float[MaxFormatSize];

        // Per-leg mute state
        private readonly bool[] m_mute = new bool[MaxFormatSize];
		
		// Constructor
        public MultiFormatMonitoringProcess(ISendsToConnections connections, int blockNum) :
                        base(connections, blockNum, 6804,
                                                    6810,
                                                    6812,
                                                    6814,
                                                    6816,
                                                    6818)
        {
            // Init runs after the base constructor, so the fields hold their start values before
            // the object is handed out.
            Init();
        }

        // Implement ProcessBlock methods

        // Initialise ourselves for a new project
        public override void Init()
        {
            // Every leg starts routed from silence, with zero fold-down gain to both sides and
            // unmuted.
            for (int i = 0; i < MaxFormatSize; ++i)
            {
                m_inputRoute[i] = FixedRoutes.SILENCE;
                m_folddownToLGain[i] = 0;
                m_folddownToRGain[i] = 0;
                m_mute[i] = false;
            }
            // Order code 2 is the code the setters store for Butt12.
            m_bassManLpOrder = 2;
            m_bassManHpOrder = 2;
            // Legs 0, 1 and 2 are the default left, right and LFE legs.
            m_leftRightLfeLegIndex[0] = 0;
            m_leftRightLfeLegIndex[1] = 1;
            m_leftRightLfeLegIndex[2] = 2;
            m_folddownState = false;
            m_bassManCrossoverW0 = 0.5f;
            m_bassManLevelGain = 1;
            m_bassManState = false;
            base.Init();
        }

        // Resend our current settings to the given process
        // NOTE DSP must be locked before calling this method
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Construct a MultiFormatMonitoringProcessBlock message and send it to the specified connection
                TxMessage m = TxMessage.Allocate(6800,
                            41 +
                            m_leftRightLfeLegIndex.Length * 4 +
                            m_folddownToLGain.Length * 4 +
                            m_folddownToRGain.Length * 4 +
                            18 + 
                            m_mute.Length);

                // The size given to Allocate above is 41 + 3*4 + 6*4 + 6*4 + 18 + 6, which is 125
                // with MaxFormatSize at 6; the order of the Add calls below fixes the message
                // layout, so adding or moving a field means changing this order and that sum
                // together.
                m.AddUInt((uint)this.Num);
                m.AddBool(m_used);
                m.AddBool(InState);
                // Routes are sent as uint casts of the stored ints, one per leg.
                for (int i = 0; i < MaxFormatSize; ++i)
                {
                    m.AddUInt((uint)m_inputRoute[i]);
                }
                // These five settings belong to the base class and are read through its
                // properties.
                m.AddBool(InvertLeft);
                m.AddBool(MonoState);
                m.AddUInt((uint)MonoFrom);
                m.AddUInt((uint)MonoTo);
                m.AddBool(LeftRightReverse);

                foreach (uint leg in m_leftRightLfeLegIndex)
                {
                    m.AddUInt(leg);
                }
                foreach (float gain in m_folddownToLGain)
                {
                    m.AddFloat(gain);
                }
                foreach (float gain in m_folddownToRGain)
                {
                    m.AddFloat(gain);
                }
                // The scalar fold-down and bass-management settings follow the arrays, and the six
                // mute flags close the message.
                m.AddBool(m_folddownState);
                m.AddFloat(m_bassManCrossoverW0);
                m.AddFloat(m_bassManLevelGain);
                m.AddUInt(m_bassManLpOrder);
                m.AddUInt(m_bassManHpOrder);
                m.AddBool(m_bassManState);

                foreach (bool b in m_mute)
                {
                    m.AddBool(b);
                }

                connectionsForResend.SendMessage(m, false);
            }
        }

        // Return the number of output this Process Block has
        public override int NumOutputs
        {
            get { return MaxFormatSize; }
        }

        // Get the number of inputs this Process Block has
        public override int NumInputs
        {
            get { return MaxFormatSize; }
        }

        // Set the given input to route from the specified route
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                // input is not range-checked: a value outside 0 to 5 throws
                // IndexOutOfRangeException before anything is stored or sent.
                m_inputRoute[input] = route;
                SendIntIntMessage(6806, input, m_inputRoute[input]);
            }
        }
        
        // Return the route with which to drive a given input
        public override int GetInputRoute(int input)
        {
            int ret;

            lock (m_lock)
            {
                ret = m_inputRoute[input];
            }

            return ret;
        }

        // Given one of this Process Block's output numbers (relative to zero), return the route that that output is currently being sent to
        public override int GetOutputSlot(int output)
        {
            // Each block owns NumOutputs consecutive slots from the start slot; for example, block
            // Num 2 with output 3 gives MULTI_FORMAT_MONITOR_START_SLOT + 6*2 + 3, which is the
            // start slot plus 15.
            return FixedRoutes.MULTI_FORMAT_MONITOR_START_SLOT + (NumOutputs * Num) + output;
        }


        /// <summary>
        /// The three indices are stored as given, with no check against MaxFormatSize, and are sent
        /// together as one array message.
        /// </summary>
        public void SetLeftRightLfeLegIndices(uint left, uint right, uint lfe)
        {
            lock (m_lock)
            {
                m_leftRightLfeLegIndex[0] = left;
                m_leftRightLfeLegIndex[1] = right;
                m_leftRightLfeLegIndex[2] = lfe;

                SendUIntArrayMessage(6808, m_leftRightLfeLegIndex); 
            }
        }

        /// <summary>
        /// Copies the first six entries into the owned array instead of keeping the caller's array,
        /// so later changes to gains do not reach the stored state; extra entries are ignored, and
        /// a shorter array throws partway through, after some entries are already overwritten and
        /// before the message is sent.
        /// </summary>
        public void SetFolddownToLGain(float[] gains)
        {
            lock (m_lock)
            {
                for (int i = 0; i < MaxFormatSize; ++i)
                {
                    m_folddownToLGain[i] = gains[i];
                }

                SendFloatArrayMessage(6820, m_folddownToLGain);
            }
        }

        /// <summary>
        /// Follows the same copy rules as SetFolddownToLGain, for the right-side gains.
        /// </summary>
        public void SetFolddownToRGain(float[] gains)
        {
            lock (m_lock)
            {
                for (int i = 0; i < MaxFormatSize; ++i)
                {
                    m_folddownToRGain[i] = gains[i];
                }

                SendFloatArrayMessage(6822, m_folddownToRGain);
            }
        }

        /// <summary>
        /// This and the other fold-down and bass-management properties are write-only; the stored
        /// values are read back only by ResendMessages and Check.
        /// </summary>
        public bool FolddownState
        {
            set
            {
                lock (m_lock)
                {
                    m_folddownState = value;
                    SendBoolMessage(6824, m_folddownState);
                }
            }
        }

        public float BassManCrossoverW0
        {
            set
            {
                lock (m_lock)
                {
                    m_bassManCrossoverW0 = value;
                    SendFloatMessage(6826, m_bassManCrossoverW0);
                }
            }
        }
        
        public float BassManLevelGain
        {
            set
            {
                lock (m_lock)
                {
                    m_bassManLevelGain = value;
                    SendFloatMessage(6828, m_bassManLevelGain);
                }
            }
        }

        /// <summary>
        /// Maps the enum to the order code that is stored and sent: LR24 gives 3, Butt12 gives 2,
        /// and any other value gives 4.
        /// </summary>
        public BassManagementFilterOrder BassManLpOrder
        {
            set
            {
                lock (m_lock)
                {
                    switch (value)
                    {
                        case BassManagementFilterOrder.LR24:
                            m_bassManLpOrder = 3;
                            break;
                        case BassManagementFilterOrder.Butt12:
                            m_bassManLpOrder = 2;
                            break;
                        default:
                            m_bassManLpOrder = 4;
                            break;
                    }
                    SendUIntMessage(6830, m_bassManLpOrder);
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as BassManLpOrder but stores into its own field and sends its own
        /// message, so the low-pass and high-pass orders can differ.
        /// </summary>
        public BassManagementFilterOrder BassManHpOrder
        {
            set
            {
                lock (m_lock)
                {
                    switch (value)
                    {
                        case BassManagementFilterOrder.LR24:
                            m_bassManHpOrder = 3;
                            break;
                        case BassManagementFilterOrder.Butt12:
                            m_bassManHpOrder = 2;
                            break;
                        default:
                            m_bassManHpOrder = 4;
                            break;
                    }
                    SendUIntMessage(6832, m_bassManHpOrder);
                }

            }
        }

        public bool BassManState
        {
            set
            {
                lock (m_lock)
                {
                    m_bassManState = value;
                    SendBoolMessage(6834, m_bassManState);
                }
            }
        }

        /// <summary>
        /// leg is unchecked, like the input in SetInputRoute; only that leg's flag is sent,
        /// together with its index.
        /// </summary>
        public void SetMute(int leg, bool state)
        {
            lock (m_lock)
            {
                m_mute[leg] = state;
                SendIntBoolMessage(6836, leg, m_mute[leg]);
            }
        }


        // Check whether the DSP has the expected settings
        public override bool Check(Connection connection)
        {
            // Each check runs only while every earlier one passed, because of the && chain, so the
            // first mismatch stops further reads from the connection; the order here differs from
            // the resend layout and does not need to match it.
            bool allOk = CheckBool(connection, 6803, "Multi Format Monitor used", m_used);
            allOk = allOk && CheckBool(connection, 6805, "Multi Format Monitor inState", InState);
            for (int i = 0; i < MaxFormatSize; ++i)
            {
                // For each leg, the input route is checked before that leg's mute flag.
                allOk = allOk && CheckSIntIntInt(connection, 6807, "Multi Format Monitor leg " + i.ToString() + " inputRoute", i, i, m_inputRoute[i]);
                allOk = allOk && CheckSIntIntBool(connection, 6837, "Multi Format Monitor leg " + i.ToString() + " mute", i, i, m_mute[i]);
            }
            allOk = allOk && CheckUInt(connection, 6831, "Multi Format Monitor lpOrder", m_bassManLpOrder);
            allOk = allOk && CheckUInt(connection, 6833, "Multi Format Monitor hpOrder", m_bassManHpOrder);
            allOk = allOk && CheckBool(connection, 6825, "Multi Format Monitor folddownState", m_folddownState);
            allOk = allOk && CheckBool(connection, 6811, "Multi Format Monitor invertLeft", InvertLeft);
            allOk = allOk && CheckBool(connection, 6813, "Multi Format Monitor monoState", MonoState);
            allOk = allOk && CheckUInt(connection, 6815, "Multi Format Monitor monoFrom", (uint)MonoFrom);
            allOk = allOk && CheckUInt(connection, 6817, "Multi Format Monitor monoTo", (uint)MonoTo);
            allOk = allOk && CheckBool(connection, 6819, "Multi Format Monitor leftRightReverse", LeftRightReverse);
            allOk = allOk && CheckUIntArray(connection, 6809, "Multi Format Monitor leftRightLfeLegIndex", m_leftRightLfeLegIndex);
            allOk = allOk && CheckFloatArray(connection, 6821, "Multi Format Monitor folddownToL", m_folddownToLGain);
            allOk = allOk && CheckFloatArray(connection, 6823, "Multi Format Monitor folddownToR", m_folddownToRGain);
            allOk = allOk && CheckFloat(connection, 6827, "Multi Format Monitor crossoverW0", m_bassManCrossoverW0);
            allOk = allOk && CheckFloat(connection, 6829, "Multi Format Monitor levelGain", m_bassManLevelGain);
            allOk = allOk && CheckBool(connection, 6835, "Multi Format Monitor bassManState", m_bassManState);

            return allOk;
        }
    }
}
