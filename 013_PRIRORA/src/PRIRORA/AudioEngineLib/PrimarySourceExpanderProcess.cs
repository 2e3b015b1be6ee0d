/*
 * Holds the settings of one primary source expander block: a main input and an external key input,
 * threshold, depth, filter corner frequencies, time constant, detector mode, ducking settings and
 * the external key delay. Each property setter writes its field under m_lock and immediately sends
 * a single-value message with the matching TxMessageID, while getters read the field without the
 * lock. ResendMessages packs the full state into one STATE message. Check compares every stored
 * value with the connection and runs all fourteen comparisons before combining them. The block has
 * two inputs, three outputs (main plus expander and ducker sidechains) and four meters.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using static PRIRORA.AudioEngineLib.PrimarySourceExpanderRxMessageHandler;
using static PRIRORA.AudioEngineLib.PrimarySourceExpanderTxMessageHandler;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents a <see cref="ProcessBlock"/> for a Primary Source Expander
    /// </summary>
    public sealed class PrimarySourceExpanderProcess : MeteredProcessBlock, IInOutProcess
    {
        #region Fields
        /// <summary>
        /// Init sets this to false, so a new block is out of circuit until InState is set.
        /// </summary>
        private bool inState;
        private uint inputRoute;
        private uint extKeyInputRoute;
        private float thresholdDb;
        private PrimarySourceExpanderTimeConstant timeConst;
        private PrimarySourceExpanderDetectorMode detectMode;
        private float depthDb;
        private float lpfFreqHz;
        private float hpfFreqHz;
        private bool duckOn;
        private float duckGainDb;
        private bool useExtKey;
        private uint extKeyDelay;

        /// <summary>
        /// Matches the four MeterType values; CreateMeterIds uses it as the stride between blocks.
        /// </summary>
        private static int numMeters = 4;

        /// <summary>
        /// Each value is the meter's offset within the block's four IDs, as returned by
        /// GetMeterIndex.
        /// </summary>
        public enum MeterType
        {
            DuckerLevelLn,
            DuckerGainLn,
            ExpanderLevelLn,    // Don't change order of these 2
            ExpanderGain        // because AE uses partial/combined gui channel value
        }

        /// <summary>
        /// Exposed for callers as the largest external key delay value.
        /// </summary>
        public static int MaxExtKeyDelay => 8191;
        #endregion Fields

        #region Constructors
        public PrimarySourceExpanderProcess(ISendsToConnections connections, int blockNum) :
            base(connections, blockNum, CreateMeterIds(blockNum))
        {
            Init();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Input 0 is the main signal and input 1 the external key; SetInputRoute and GetInputRoute
        /// use the same split.
        /// </summary>
        public override int NumInputs => 2;
        public override int NumOutputs => 3;
        
        /// <summary>
        /// These three indices are the values GetOutputSlot recognises, each selecting its own slot
        /// range.
        /// </summary>
        public static int MainOutputIndex => 0;
        public static int ExpanderSidechainOutputIndex => 1;
        public static int DuckerSidechainOutputIndex => 2;

        /// <summary>
        /// Combined with CreateMeterIds, the global ID of a meter is 4 times the block number plus
        /// this index; ExpanderGain in block 2 is ID 11.
        /// </summary>
        public static int GetMeterIndex(MeterType type)
        {
            return (int)type;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Block n gets the post-fader sidechain detector IDs 4n to 4n+3, so block 3 gets 12 to 15.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int moduleNum)
        {
            return Enumerable.Range(numMeters * moduleNum, numMeters)
                .Select(e => new MeterID(MeterID.DetectorTypes.POST_FADER_SIDECHAIN_DETECTORS, e))
                .ToList();
        }

        /// <summary>
        /// Sets the defaults that a fresh block reports through ResendMessages. These are a 200 ms
        /// time constant, a lowpass detector, filters open from 20 Hz to 20 kHz, and zero
        /// threshold, depth and duck gain. Ducking and the external key are off, and both inputs
        /// are on silence.
        /// </summary>
        public override void Init()
        {
            inState = false;
            inputRoute = (uint)FixedRoutes.SILENCE;
            extKeyInputRoute = (uint)FixedRoutes.SILENCE;
            thresholdDb = 0.0f;
            timeConst = PrimarySourceExpanderTimeConstant.TC_200_MS;
            detectMode = PrimarySourceExpanderDetectorMode.LOWPASS_DETECTOR;
            depthDb = 0.0f;
            lpfFreqHz = 20000;
            hpfFreqHz = 20;
            duckOn = false;
            duckGainDb = 0.0f;
            useExtKey = false;
            extKeyDelay = 0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Booleans go first, then unsigned values, then floats. This order is the STATE
                // message layout and cannot change on one side alone.
                TxMessage msg = TxMessage.Allocate(TxMessageID.STATE, 128);
                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
                msg.AddBool(inState);
                msg.AddBool(duckOn);
                msg.AddBool(useExtKey);
                msg.AddUInt((uint)inputRoute);
                msg.AddUInt((uint)extKeyInputRoute);
                msg.AddUInt((uint)timeConst);
                msg.AddUInt((uint)detectMode);
                msg.AddUInt((uint)extKeyDelay);
                msg.AddFloat(thresholdDb);
                msg.AddFloat(depthDb);
                msg.AddFloat(lpfFreqHz);
                msg.AddFloat(hpfFreqHz);
                msg.AddFloat(duckGainDb);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// Input 0 sets the main route, while every other index, not just 1, sets the external key
        /// route; each sends under its own message ID.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                if (input == 0)
                {
                    inputRoute = (uint)route;
                    SendUIntMessage(TxMessageID.INPUT_ROUTE, inputRoute);
                }
                else
                {
                    extKeyInputRoute = (uint)route;
                    SendUIntMessage(TxMessageID.EXT_KEY_INPUT_ROUTE, extKeyInputRoute);
                }
            }
        }

        /// <summary>
        /// Mirrors SetInputRoute: index 0 reads the main route and any other index reads the
        /// external key route.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return (int)(input == 0 ? inputRoute : extKeyInputRoute);
            }
        }

        /// <summary>
        /// Each output type has its own slot range indexed by block number alone, so block 4's
        /// ducker sidechain is PSE_DUCK_SC_START_SLOT + 4. An unrecognised output index yields
        /// FixedRoutes.SILENCE instead of throwing.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            if (output == MainOutputIndex)
                return FixedRoutes.PSE_START_SLOT + Num;
            if (output == ExpanderSidechainOutputIndex)
                return FixedRoutes.PSE_XPDR_SC_START_SLOT + Num;
            if (output == DuckerSidechainOutputIndex)
                return FixedRoutes.PSE_DUCK_SC_START_SLOT + Num;
            return FixedRoutes.SILENCE;
        }

        public bool InState
        {
            // Read without m_lock, while the setter holds the lock across both the store and the
            // send, so two setters cannot interleave their field writes and messages.
            get { return inState; }
            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(TxMessageID.IN_STATE, value);
                }
            }
        }

        public float ThresholdDb
        {
            get { return thresholdDb; }
            set
            {
                lock (m_lock)
                {
                    thresholdDb = value;
                    SendFloatMessage(TxMessageID.THRESHOLD_DB, value);
                }
            }
        }

        public PrimarySourceExpanderTimeConstant TimeConst
        {
            get { return timeConst; }
            set
            {
                lock (m_lock)
                {
                    timeConst = value;
                    // The enum is sent as its underlying unsigned value, the same form
                    // ResendMessages and Check use.
                    SendUIntMessage(TxMessageID.TIME_CONST, (uint)value);
                }
            }
        }

        public PrimarySourceExpanderDetectorMode DetectMode
        {
            get { return detectMode; }
            set
            {
                lock (m_lock)
                {
                    detectMode = value;
                    SendUIntMessage(TxMessageID.DETECT_MODE, (uint)value);
                }
            }
        }

        public float DepthDb
        {
            get { return depthDb; }
            set
            {
                lock (m_lock)
                {
                    depthDb = value;
                    SendFloatMessage(TxMessageID.DEPTH_DB, value);
                }
            }
        }

        public float LpfFreqHz
        {
            get { return lpfFreqHz; }
            set
            {
                lock (m_lock)
                {
                    lpfFreqHz = value;
                    SendFloatMessage(TxMessageID.LPF_FREQ_HZ, value);
                }
            }
        }

        public float HpfFreqHz
        {
            get { return hpfFreqHz; }
            set
            {
                lock (m_lock)
                {
                    hpfFreqHz = value;
                    SendFloatMessage(TxMessageID.HPF_FREQ_HZ, value);
                }
            }
        }

        public bool DuckOn
        {
            get { return duckOn; }
            set
            {
                lock (m_lock)
                {
                    duckOn = value;
                    SendBoolMessage(TxMessageID.DUCK_ON, value);
                }
            }
        }

        public float DuckGainDb
        {
            get { return duckGainDb; }
            set
            {
                lock (m_lock)
                {
                    duckGainDb = value;
                    SendFloatMessage(TxMessageID.DUCK_GAIN_DB, value);
                }
            }
        }

        public bool UseExtKey
        {
            get { return useExtKey; }
            set
            {
                lock (m_lock)
                {
                    useExtKey = value;
                    SendBoolMessage(TxMessageID.USE_EXT_KEY, value);
                }
            }
        }

        public uint ExtKeyDelay
        {
            get { return extKeyDelay; }
            set
            {
                lock (m_lock)
                {
                    extKeyDelay = value;
                    SendUIntMessage(TxMessageID.EXT_KEY_DELAY, value);
                }
            }
        }

        /// <summary>
        /// Each comparison is stored in its own variable before the final AND, so every check runs
        /// even after one fails, unlike a short-circuiting chain.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool status1 = CheckBool(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.USED, "PSE used", m_used);
            bool status2 = CheckBool(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.IN_STATE, "PSE inState", inState);
            bool status3 = CheckBool(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.DUCK_ON, "PSE duckOn", duckOn);
            bool status4 = CheckBool(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.USE_EXT_KEY, "PSE useExtKey", useExtKey);
            // Routes are compared as unsigned values, matching how they are stored and sent.
            bool status5 = CheckUInt(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.INPUT_ROUTE, "PSE inputRoute", inputRoute);
            bool status6 = CheckUInt(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.EXT_KEY_INPUT_ROUTE, "PSE extKeyInputRoute", extKeyInputRoute);
            bool status7 = CheckUInt(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.TIME_CONST, "PSE timeConst", (uint)timeConst);
            bool status8 = CheckUInt(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.DETECT_MODE, "PSE detectMode", (uint)detectMode);
            bool status9 = CheckUInt(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.EXT_KEY_DELAY, "PSE extKeyDelay", extKeyDelay);
            bool status10 = CheckFloat(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.THRESHOLD_DB, "PSE thresholdDb", thresholdDb);
            bool status11 = CheckFloat(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.DEPTH_DB, "PSE depthDb", depthDb);
            bool status12 = CheckFloat(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.LPF_FREQ_HZ, "PSE lpfFreqHz", lpfFreqHz);
            bool status13 = CheckFloat(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.HPF_FREQ_HZ, "PSE hpfFreqHz", hpfFreqHz);
            bool status14 = CheckFloat(connection, (int)PrimarySourceExpanderRxMessageHandler.RxMessageID.DUCK_GAIN_DB, "PSE duckGainDb", duckGainDb);
            
            return status1 && status2 && status3 && status4 &&
                   status5 && status6 && status7 && status8 && status9 &&
                   status10 && status11 && status12 && status13 && status14;
        }
        #endregion Methods
    }
}
