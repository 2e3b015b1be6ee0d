/*
 * Models several stereo reverb blocks and one short delay by storing their settings and passing
 * each change on to the connections. ReverbHallProcess holds the hall settings and receives every
 * message code as a get/set pair, so its six subclasses differ only in those codes, their output
 * start slot, init message code and initial ER type. ReverbPlateProcess follows the same pattern
 * with fixed plate codes. In every block, setters store and send one value under m_lock, Init
 * resets the defaults without sending, ResendMessages packs one init message and Check runs the
 * get checks as a short-circuiting chain.
 */
using Utils;
using PRIRORA;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    //**************************************************************************
    // REVERB HALL PROCESS (BASE CLASS) --------------------------------------
    //**************************************************************************
    public abstract class ReverbHallProcess : StereoProcessBlock, IInOutProcess
    {
        // fields
        bool m_InState;

        /// <summary>
        /// A double, sent with SendDoubleMessage and AddDouble; the plate block keeps its mix as a
        /// float instead.
        /// </summary>
        double m_Mix;

        /// <summary>
        /// Unsigned, so a negative delay cannot be stored. It travels through SendUIntMessage,
        /// AddUInt and CheckUInt.
        /// </summary>
        uint m_PreDelay;

        double m_ErMix;
        /// <summary>
        /// Starts from the enum value given to the constructor, but the ErType setter accepts any
        /// int without checking it against ReverbHallERType.
        /// </summary>
        int m_ErType;
        float m_ErSize;
        float m_ErDensity;
        float m_ErLength;
        float m_ErCurve;

		float m_SizeMul;
		float m_Decay;

        /// <summary>
        /// Init does not reset these four damping values. They are 0 after construction and
        /// afterwards keep the last value set, including across a later call to Init.
        /// </summary>
        float m_ErLowDamp;
        float m_ErHighDamp;
        float m_VerbLowDamp;
        float m_VerbHighDamp;

        // message codes refactored to structure
        protected struct GetSetMessageCodes
        {
            /// <summary>
            /// Check uses the Get code to query a value; the property setters send with the Set
            /// code.
            /// </summary>
            public int Get;
            public int Set;

            /// <summary>
            /// A plain value pair, copied into each readonly field below, so one instance can be
            /// reused for several blocks.
            /// </summary>
            public GetSetMessageCodes(int get, int set)
            {
                Get = get;
                Set = set;
            }
        }

        // initial message
        private readonly int m_initMessage;

        // initial ER type
        private readonly int m_initErType;
       
        // message codes
        private readonly GetSetMessageCodes m_UsedMessageCodes;
        private readonly GetSetMessageCodes m_InStateMessageCodes;
        /// <summary>
        /// The input-route Set code reaches the base constructor straight from the parameter, and
        /// this class reads only the Get half of this pair in Check.
        /// </summary>
        private readonly GetSetMessageCodes m_InputRouteMessageCodes;
        private readonly GetSetMessageCodes m_MixMessageCodes;
        private readonly GetSetMessageCodes m_PreDelayMessageCodes;
        private readonly GetSetMessageCodes m_ErMixMessageCodes;
        private readonly GetSetMessageCodes m_ErTypeMessageCodes;
        private readonly GetSetMessageCodes m_ErSizeMessageCodes;
        private readonly GetSetMessageCodes m_ErDensityMessageCodes;
        private readonly GetSetMessageCodes m_ErLengthMessageCodes;
        private readonly GetSetMessageCodes m_ErCurveMessageCodes;
        private readonly GetSetMessageCodes m_SizeMulMessageCodes;
        private readonly GetSetMessageCodes m_DecayMessageCodes;
        private readonly GetSetMessageCodes m_ErLowDampMessageCodes;
        private readonly GetSetMessageCodes m_ErHighDampMessageCodes;
        private readonly GetSetMessageCodes m_VerbLowDampMessageCodes;
        private readonly GetSetMessageCodes m_VerbHighDampMessageCodes;
        
        // constructors
        protected ReverbHallProcess(ISendsToConnections connections, int verbNum, int outputStartSlot, 
                                    int initMsgCode, 
                                    GetSetMessageCodes usedMsgCodes,
                                    GetSetMessageCodes inStateMsgCodes,
                                    GetSetMessageCodes inputRouteMsgCodes,
                                    GetSetMessageCodes mixMsgCodes,
                                    GetSetMessageCodes preDelayMsgCodes,
                                    GetSetMessageCodes erMixMsgCodes,
                                    GetSetMessageCodes erTypeMsgCodes,
                                    GetSetMessageCodes erSizeMsgCodes,
                                    GetSetMessageCodes erDensityMsgCodes,
                                    GetSetMessageCodes erLengthMsgCodes,
                                    GetSetMessageCodes erCurveMsgCodes,
                                    GetSetMessageCodes sizeMulMsgCodes,
                                    GetSetMessageCodes decayMsgCodes,
                                    GetSetMessageCodes erLowDampMsgCodes,
                                    GetSetMessageCodes erHighDampMsgCodes,
                                    GetSetMessageCodes verbLowDampMsgCodes,
                                    GetSetMessageCodes verbHighDampMsgCodes,
                                    ReverbHallERType initErType = 0)
            : base(connections, verbNum, inputRouteMsgCodes.Set, outputStartSlot)
        {
            // Every code is stored before Init or any setter can run. The base constructor has
            // already received the input-route Set code and the output start slot.
            m_initMessage = initMsgCode;
            m_UsedMessageCodes = usedMsgCodes;
            m_InStateMessageCodes = inStateMsgCodes;
            m_InputRouteMessageCodes = inputRouteMsgCodes;
            m_MixMessageCodes = mixMsgCodes;
            m_PreDelayMessageCodes = preDelayMsgCodes;
            m_ErMixMessageCodes = erMixMsgCodes;
            m_ErTypeMessageCodes = erTypeMsgCodes;
            m_ErSizeMessageCodes = erSizeMsgCodes;
            m_ErDensityMessageCodes = erDensityMsgCodes;
            m_ErLengthMessageCodes = erLengthMsgCodes;
            m_ErCurveMessageCodes = erCurveMsgCodes;
            m_SizeMulMessageCodes = sizeMulMsgCodes;
            m_DecayMessageCodes = decayMsgCodes;
            m_ErLowDampMessageCodes = erLowDampMsgCodes;
            m_ErHighDampMessageCodes = erHighDampMsgCodes;
            m_VerbLowDampMessageCodes = verbLowDampMsgCodes;
            m_VerbHighDampMessageCodes = verbHighDampMsgCodes;
            // Must come before the Init call, which copies it into m_ErType; when the argument is
            // left out, the enum value 0 is used.
            m_initErType = (int)initErType;
            // Fills the defaults only after every field above is assigned; nothing is sent until
            // ResendMessages is called.
            Init();
        }
        
        // public methods
        public bool InState
        {
            // Each setter below uses the same pattern: store the value, then send it with the
            // pair's Set code, all under m_lock. No range checks are made, so a Decay of -5 is
            // stored and sent as given.
            set { lock (m_lock) { m_InState = value; SendBoolMessage(m_InStateMessageCodes.Set, m_InState); } }
        }
        public double Mix
        {
            set { lock (m_lock) { m_Mix = value; SendDoubleMessage(m_MixMessageCodes.Set, m_Mix); } }
        }
        public uint PreDelay
        {
            // Sent with SendUIntMessage to match the uint field; a caller holding an int must
            // convert it first.
            set { lock (m_lock) { m_PreDelay = value; SendUIntMessage(m_PreDelayMessageCodes.Set, m_PreDelay); } }
        }
        public double ErMix
        {
            set { lock (m_lock) { m_ErMix = value; SendDoubleMessage(m_ErMixMessageCodes.Set, m_ErMix); } }
        }
        public int ErType
        {
            // The value is stored as given; the constructor's initial type is not enforced after
            // this.
            set { lock (m_lock) { m_ErType = value; SendIntMessage(m_ErTypeMessageCodes.Set, m_ErType); } }
        }
        public float ErSize
        {
            set { lock (m_lock) { m_ErSize = value; SendFloatMessage(m_ErSizeMessageCodes.Set, m_ErSize); } }
        }
        public float ErDensity
        {
            set { lock (m_lock) { m_ErDensity = value; SendFloatMessage(m_ErDensityMessageCodes.Set, m_ErDensity); } }
        }
        public float ErLength
        {
            set { lock (m_lock) { m_ErLength = value; SendFloatMessage(m_ErLengthMessageCodes.Set, m_ErLength); } }
        }
        public float ErCurve
        {
            set { lock (m_lock) { m_ErCurve = value; SendFloatMessage(m_ErCurveMessageCodes.Set, m_ErCurve); } }
        }
        public float SizeMul
        {
			set { lock (m_lock) { m_SizeMul = value; SendFloatMessage(m_SizeMulMessageCodes.Set, m_SizeMul); } }
        }
        public float Decay
        {
			set { lock (m_lock) { m_Decay = value; SendFloatMessage(m_DecayMessageCodes.Set, m_Decay); } }
        }
        public float ErLowDamp
        {
            set { lock (m_lock) { m_ErLowDamp = value; SendFloatMessage(m_ErLowDampMessageCodes.Set, m_ErLowDamp); } }
        }
        public float ErHighDamp
        {
            set { lock (m_lock) { m_ErHighDamp = value; SendFloatMessage(m_ErHighDampMessageCodes.Set, m_ErHighDamp); } }
        }
        public float VerbLowDamp
        {
            set { lock (m_lock) { m_VerbLowDamp = value; SendFloatMessage(m_VerbLowDampMessageCodes.Set, m_VerbLowDamp); } }
        }
        public float VerbHighDamp
        {
            set { lock (m_lock) { m_VerbHighDamp = value; SendFloatMessage(m_VerbHighDampMessageCodes.Set, m_VerbHighDamp); } }
        }

        /// <summary>
        /// Sealed, so the call from the constructor always runs this body and no subclass can
        /// supply other defaults. Only the ER type differs between subclasses, through
        /// m_initErType.
        /// </summary>
        public sealed override void Init()
        {
            m_inputRoute[(int)LinkChannels.LEFT] = FixedRoutes.SILENCE;
            m_inputRoute[(int)LinkChannels.RIGHT] = FixedRoutes.SILENCE;
            m_InState = false;
            m_Mix = 0.300; //default;
            m_PreDelay = 0;
            m_ErMix = 0.500; //default;
            // Resets to the type the subclass chose at construction, not to 0. For example, the
            // cathedral returns to Delay here.
            m_ErType = m_initErType;
            m_ErSize = 1.0f;
            m_ErDensity = 1.000001f;
            m_ErLength = 1.0f;
            m_ErCurve = 1.0f;
            m_SizeMul = 1.0f;
            m_Decay = 1732.0f;
        }
        // ResendMessages():
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
			// Writes 19 values: the block number, used flag and two routes, then the 15 settings.
			// ErMix is written before PreDelay here, while the fields and Check put PreDelay
			// first, so the wire order is set by this method alone.
			lock (m_lock)
			{
                // The code comes from the subclass, for example 3900 for the original hall. The
                // second argument is 128.
                TxMessage theMessage = TxMessage.Allocate(m_initMessage, 128);
				theMessage.AddInt(Num);
				theMessage.AddBool(m_used);
				theMessage.AddInt(m_inputRoute[(int)LinkChannels.LEFT]);
                theMessage.AddInt(m_inputRoute[(int)LinkChannels.RIGHT]);
				theMessage.AddBool(m_InState);
                theMessage.AddDouble(m_Mix);
                theMessage.AddDouble(m_ErMix);
                theMessage.AddUInt(m_PreDelay);
				theMessage.AddInt(m_ErType);
                theMessage.AddFloat(m_ErSize);
				theMessage.AddFloat(m_ErDensity);
                theMessage.AddFloat(m_ErLength);
				theMessage.AddFloat(m_ErCurve);
                theMessage.AddFloat(m_SizeMul);
				theMessage.AddFloat(m_Decay);
                theMessage.AddFloat(m_ErLowDamp);
                theMessage.AddFloat(m_ErHighDamp);
                theMessage.AddFloat(m_VerbLowDamp);
                theMessage.AddFloat(m_VerbHighDamp);

				connectionsForResend.SendMessage(theMessage, false);
			}
        }

		/// <summary>
		/// The routes come first, then used, in-state and the settings in field order, each with
		/// the pair's Get code. Every label reads Hall Reverb whatever the subclass, so only the
		/// get codes tell the six variants apart in a failure.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, m_InputRouteMessageCodes.Get, "Hall Reverb inputL", (int)LinkChannels.LEFT, (int)LinkChannels.LEFT, m_inputRoute[(int)LinkChannels.LEFT]) &&
                   CheckSIntIntInt(connection, m_InputRouteMessageCodes.Get, "Hall Reverb inputR", (int)LinkChannels.RIGHT, (int)LinkChannels.RIGHT, m_inputRoute[(int)LinkChannels.RIGHT]) &&
				   CheckBool(connection, m_UsedMessageCodes.Get, "Hall Reverb used", m_used) &&
				   CheckBool(connection, m_InStateMessageCodes.Get, "Hall Reverb inState", m_InState) &&
				   CheckDouble(connection, m_MixMessageCodes.Get, "Hall Reverb mix", m_Mix) &&
				   CheckUInt(connection, m_PreDelayMessageCodes.Get, "Hall Reverb preDelay", m_PreDelay) &&
				   CheckDouble(connection, m_ErMixMessageCodes.Get, "Hall Reverb erMix", m_ErMix) &&
				   CheckInt(connection, m_ErTypeMessageCodes.Get, "Hall Reverb erType", m_ErType) &&
				   CheckFloat(connection, m_ErSizeMessageCodes.Get, "Hall Reverb erSize", m_ErSize) &&
				   CheckFloat(connection, m_ErDensityMessageCodes.Get, "Hall Reverb erDensity", m_ErDensity) &&
				   CheckFloat(connection, m_ErLengthMessageCodes.Get, "Hall Reverb erLength", m_ErLength) &&
				   CheckFloat(connection, m_ErCurveMessageCodes.Get, "Hall Reverb erCurve", m_ErCurve) &&
				   CheckFloat(connection, m_SizeMulMessageCodes.Get, "Hall Reverb sizeMul", m_SizeMul) &&
				   CheckFloat(connection, m_DecayMessageCodes.Get, "Hall Reverb decay", m_Decay) &&
				   CheckFloat(connection, m_ErLowDampMessageCodes.Get, "Hall Reverb ER low damp", m_ErLowDamp) &&
				   CheckFloat(connection, m_ErHighDampMessageCodes.Get, "Hall Reverb ER high damp", m_ErHighDamp) &&
				   CheckFloat(connection, m_VerbLowDampMessageCodes.Get, "Hall Reverb verb low damp", m_VerbLowDamp) &&
				   CheckFloat(connection, m_VerbHighDampMessageCodes.Get, "Hall Reverb verb high damp", m_VerbHighDamp);
		}
    }

    //**************************************************************************
    // STEREO REVERB HALL MAIN -------------------------------------------
    //**************************************************************************
    public class ReverbHallOriginalProcess : ReverbHallProcess
    {
        /// <summary>
        /// Adds no state or behaviour. It only fixes the original hall's start slot, init code
        /// 3900, its ORIG get/set pairs and the initial ER type HERa, so all logic lives in the
        /// base class.
        /// </summary>
        public ReverbHallOriginalProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_HALL_ORIGINAL_START_SLOT, 3900,
            new GetSetMessageCodes(SubdMessageCodes.ORIG_USED_GET, SubdMessageCodes.ORIG_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_IN_STATE_GET, SubdMessageCodes.ORIG_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_INPUT_ROUTE_GET, SubdMessageCodes.ORIG_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_MIX_GET, SubdMessageCodes.ORIG_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_PRE_DELAY_GET, SubdMessageCodes.ORIG_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_MIX_GET, SubdMessageCodes.ORIG_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_TYPE_GET, SubdMessageCodes.ORIG_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_SIZE_GET, SubdMessageCodes.ORIG_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_DENSITY_GET, SubdMessageCodes.ORIG_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_LENGTH_GET, SubdMessageCodes.ORIG_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_CURVE_GET, SubdMessageCodes.ORIG_ER_CURVE_SET), 
            new GetSetMessageCodes(SubdMessageCodes.ORIG_SIZE_MUL_GET, SubdMessageCodes.ORIG_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.ORIG_DECAY_GET, SubdMessageCodes.ORIG_DECAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_LOW_DAMP_GET, SubdMessageCodes.ORIG_ER_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_ER_HIGH_DAMP_GET, SubdMessageCodes.ORIG_ER_HIGH_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_VERB_LOW_DAMP_GET, SubdMessageCodes.ORIG_VERB_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ORIG_VERB_HIGH_DAMP_GET, SubdMessageCodes.ORIG_VERB_HIGH_DAMP_SET),
            ReverbHallERType.HERa)
        {
        }
    }

    /// <summary>
    /// Same shape as the original hall, with cathedral codes, init code 5900 and an initial ER type
    /// of Delay rather than an HER type.
    /// </summary>
    public class ReverbHallCathedralProcess : ReverbHallProcess
    {
        public ReverbHallCathedralProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_CATHEDRAL_START_SLOT, 5900,
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_USED_GET, SubdMessageCodes.CATHEDRAL_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_IN_STATE_GET, SubdMessageCodes.CATHEDRAL_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_INPUT_ROUTE_GET, SubdMessageCodes.CATHEDRAL_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_MIX_GET, SubdMessageCodes.CATHEDRAL_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_PRE_DELAY_GET, SubdMessageCodes.CATHEDRAL_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_MIX_GET, SubdMessageCodes.CATHEDRAL_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_TYPE_GET, SubdMessageCodes.CATHEDRAL_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_SIZE_GET, SubdMessageCodes.CATHEDRAL_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_DENSITY_GET, SubdMessageCodes.CATHEDRAL_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_LENGTH_GET, SubdMessageCodes.CATHEDRAL_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_CURVE_GET, SubdMessageCodes.CATHEDRAL_ER_CURVE_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_SIZE_MUL_GET, SubdMessageCodes.CATHEDRAL_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_DECAY_GET, SubdMessageCodes.CATHEDRAL_DECAY_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_LOW_DAMP_GET, SubdMessageCodes.CATHEDRAL_ER_LOW_DAMP_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_ER_HIGH_DAMP_GET, SubdMessageCodes.CATHEDRAL_ER_HIGH_DAMP_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_VERB_LOW_DAMP_GET, SubdMessageCodes.CATHEDRAL_VERB_LOW_DAMP_SET), 
            new GetSetMessageCodes(SubdMessageCodes.CATHEDRAL_VERB_HIGH_DAMP_GET, SubdMessageCodes.CATHEDRAL_VERB_HIGH_DAMP_SET),
            ReverbHallERType.Delay)
        {
        }
    }

    /// <summary>
    /// Uses the stadium codes, init code 5800 and initial ER type RevLong3, which Init restores on
    /// every reset.
    /// </summary>
    public class ReverbHallStadiumProcess : ReverbHallProcess
    {
        public ReverbHallStadiumProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_STADIUM_START_SLOT, 5800,
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_USED_GET, SubdMessageCodes.STADIUM_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_IN_STATE_GET, SubdMessageCodes.STADIUM_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_INPUT_ROUTE_GET, SubdMessageCodes.STADIUM_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_MIX_GET, SubdMessageCodes.STADIUM_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_PRE_DELAY_GET, SubdMessageCodes.STADIUM_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_MIX_GET, SubdMessageCodes.STADIUM_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_TYPE_GET, SubdMessageCodes.STADIUM_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_SIZE_GET, SubdMessageCodes.STADIUM_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_DENSITY_GET, SubdMessageCodes.STADIUM_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_LENGTH_GET, SubdMessageCodes.STADIUM_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_CURVE_GET, SubdMessageCodes.STADIUM_ER_CURVE_SET), 
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_SIZE_MUL_GET, SubdMessageCodes.STADIUM_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_DECAY_GET, SubdMessageCodes.STADIUM_DECAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_LOW_DAMP_GET, SubdMessageCodes.STADIUM_ER_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_ER_HIGH_DAMP_GET, SubdMessageCodes.STADIUM_ER_HIGH_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_VERB_LOW_DAMP_GET, SubdMessageCodes.STADIUM_VERB_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.STADIUM_VERB_HIGH_DAMP_GET, SubdMessageCodes.STADIUM_VERB_HIGH_DAMP_SET),
            ReverbHallERType.RevLong3)
        {
        }
    }

    /// <summary>
    /// Uses the ambient codes, init code 6100 and initial ER type HERd.
    /// </summary>
    public class ReverbHallAmbientProcess : ReverbHallProcess
    {
        public ReverbHallAmbientProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_AMBIENT_START_SLOT, 6100,
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_USED_GET, SubdMessageCodes.AMBIENT_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_IN_STATE_GET, SubdMessageCodes.AMBIENT_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_INPUT_ROUTE_GET, SubdMessageCodes.AMBIENT_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_MIX_GET, SubdMessageCodes.AMBIENT_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_PRE_DELAY_GET, SubdMessageCodes.AMBIENT_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_MIX_GET, SubdMessageCodes.AMBIENT_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_TYPE_GET, SubdMessageCodes.AMBIENT_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_SIZE_GET, SubdMessageCodes.AMBIENT_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_DENSITY_GET, SubdMessageCodes.AMBIENT_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_LENGTH_GET, SubdMessageCodes.AMBIENT_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_CURVE_GET, SubdMessageCodes.AMBIENT_ER_CURVE_SET), 
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_SIZE_MUL_GET, SubdMessageCodes.AMBIENT_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_DECAY_GET, SubdMessageCodes.AMBIENT_DECAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_LOW_DAMP_GET, SubdMessageCodes.AMBIENT_ER_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_ER_HIGH_DAMP_GET, SubdMessageCodes.AMBIENT_ER_HIGH_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_VERB_LOW_DAMP_GET, SubdMessageCodes.AMBIENT_VERB_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.AMBIENT_VERB_HIGH_DAMP_GET, SubdMessageCodes.AMBIENT_VERB_HIGH_DAMP_SET),
            ReverbHallERType.HERd)
        {
        }
    }

    /// <summary>
    /// Uses the tight codes, init code 6000 and initial ER type HERc.
    /// </summary>
    public class ReverbHallTightProcess : ReverbHallProcess
    {
        public ReverbHallTightProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_TIGHT_START_SLOT, 6000,
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_USED_GET, SubdMessageCodes.TIGHT_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_IN_STATE_GET, SubdMessageCodes.TIGHT_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_INPUT_ROUTE_GET, SubdMessageCodes.TIGHT_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_MIX_GET, SubdMessageCodes.TIGHT_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_PRE_DELAY_GET, SubdMessageCodes.TIGHT_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_MIX_GET, SubdMessageCodes.TIGHT_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_TYPE_GET, SubdMessageCodes.TIGHT_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_SIZE_GET, SubdMessageCodes.TIGHT_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_DENSITY_GET, SubdMessageCodes.TIGHT_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_LENGTH_GET, SubdMessageCodes.TIGHT_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_CURVE_GET, SubdMessageCodes.TIGHT_ER_CURVE_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_SIZE_MUL_GET, SubdMessageCodes.TIGHT_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_DECAY_GET, SubdMessageCodes.TIGHT_DECAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_LOW_DAMP_GET, SubdMessageCodes.TIGHT_ER_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_ER_HIGH_DAMP_GET, SubdMessageCodes.TIGHT_ER_HIGH_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_VERB_LOW_DAMP_GET, SubdMessageCodes.TIGHT_VERB_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.TIGHT_VERB_HIGH_DAMP_GET, SubdMessageCodes.TIGHT_VERB_HIGH_DAMP_SET),
            ReverbHallERType.HERc)
        {
        }
    }

    /// <summary>
    /// Uses the room codes and init code 5700, and shares the initial ER type HERa with the
    /// original hall.
    /// </summary>
    public class ReverbHallRecordingRoomProcess : ReverbHallProcess
    {
        public ReverbHallRecordingRoomProcess(ISendsToConnections connections, int num)
            : base(connections, num, FixedRoutes.REVERB_RECORDING_ROOM_START_SLOT, 5700,
            new GetSetMessageCodes(SubdMessageCodes.ROOM_USED_GET, SubdMessageCodes.ROOM_USED_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_IN_STATE_GET, SubdMessageCodes.ROOM_IN_STATE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_INPUT_ROUTE_GET, SubdMessageCodes.ROOM_INPUT_ROUTE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_MIX_GET, SubdMessageCodes.ROOM_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_PRE_DELAY_GET, SubdMessageCodes.ROOM_PRE_DELAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_MIX_GET, SubdMessageCodes.ROOM_ER_MIX_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_TYPE_GET, SubdMessageCodes.ROOM_ER_TYPE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_SIZE_GET, SubdMessageCodes.ROOM_ER_SIZE_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_DENSITY_GET, SubdMessageCodes.ROOM_ER_DENSITY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_LENGTH_GET, SubdMessageCodes.ROOM_ER_LENGTH_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_CURVE_GET, SubdMessageCodes.ROOM_ER_CURVE_SET), 
            new GetSetMessageCodes(SubdMessageCodes.ROOM_SIZE_MUL_GET, SubdMessageCodes.ROOM_SIZE_MUL_SET), 
            new GetSetMessageCodes(SubdMessageCodes.ROOM_DECAY_GET, SubdMessageCodes.ROOM_DECAY_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_LOW_DAMP_GET, SubdMessageCodes.ROOM_ER_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_ER_HIGH_DAMP_GET, SubdMessageCodes.ROOM_ER_HIGH_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_VERB_LOW_DAMP_GET, SubdMessageCodes.ROOM_VERB_LOW_DAMP_SET),
            new GetSetMessageCodes(SubdMessageCodes.ROOM_VERB_HIGH_DAMP_GET, SubdMessageCodes.ROOM_VERB_HIGH_DAMP_SET),
            ReverbHallERType.HERa)
        {
        }
    }

    #region // REVERB PLATE
    //**************************************************************************
    // REVERB PLATE PROCESS ---------------------------------------------
    //**************************************************************************
    public sealed class ReverbPlateProcess : StereoProcessBlock, IInOutProcess
    {
        // fields and properties
        bool m_InState;

        /// <summary>
        /// A float, unlike the hall's double mix, so it goes through SendFloatMessage, AddFloat and
        /// CheckFloat.
        /// </summary>
        float m_Mix;
        float m_ErVerbMix;

        float m_SizeMul;
        float m_Decay;
        float m_Diffusion;
        float m_LowDamp;
        float m_HighDamp;
        float m_CoeffLP;

        /// <summary>
        /// Uses fixed plate codes rather than constructor pairs, so only one plate variant can
        /// exist without changing this class.
        /// </summary>
        public ReverbPlateProcess(ISendsToConnections connections, int verbNum)
            : base(connections, verbNum, SubdMessageCodes.PLATE_INPUT_ROUTE_SET, FixedRoutes.REVERB_PLATE_START_SLOT)
        {
            Init();
        }
        
        // public methods
        public bool InState
        {
            // Like every plate setter, stores and sends under m_lock so that ResendMessages never
            // runs between the two steps.
            set
            {
                lock (m_lock)
                {
                    m_InState = value;
                    SendBoolMessage(SubdMessageCodes.PLATE_IN_STATE_SET, m_InState);
                }
            }
        }
        public float Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_Mix = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_MIX_SET, m_Mix);
                }
            }
        }
        public float ErVerbMix
        {
            set
            {
                lock (m_lock)
                {
                    m_ErVerbMix = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_ER_VERB_MIX_SET, m_ErVerbMix);
                }
            }
        }
        public float SizeMul
        {
            set
            {
                lock (m_lock)
                {
                    m_SizeMul = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_SIZE_MUL_SET, m_SizeMul);
                }
            }
        }
        public float Decay
        {
            set
            {
                lock (m_lock)
                {
                    m_Decay = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_DECAY_SET, m_Decay);
                }
            }
        }
        public float Diffusion
        {
            set
            {
                lock (m_lock)
                {
                    m_Diffusion = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_DIFFUSION_SET, m_Diffusion);
                }
            }
        }
        public float LowDamp
        {
            set
            {
                lock (m_lock)
                {
                    m_LowDamp = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_LOW_DAMP_SET, m_LowDamp);
                }
            }
        }
        public float HighDamp
        {
            set
            {
                lock (m_lock)
                {
                    m_HighDamp = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_HIGH_DAMP_SET, m_HighDamp);
                }
            }
        }
        public float CoeffLP
        {
            set
            {
                lock (m_lock)
                {
                    m_CoeffLP = value;
                    SendFloatMessage(SubdMessageCodes.PLATE_COEFF_LP_SET, m_CoeffLP);
                }
            }
        }

        /// <summary>
        /// Unlike the hall Init, this one resets every setting, including both damping values, each
        /// time it runs. It sends nothing and leaves m_used alone.
        /// </summary>
        public override void Init()
        {
            m_inputRoute[(int)LinkChannels.LEFT] = FixedRoutes.SILENCE;
            m_inputRoute[(int)LinkChannels.RIGHT] = FixedRoutes.SILENCE;
            m_InState = false;
            m_Mix = 0.3f;						// default	
            m_ErVerbMix = 0.5f;						// default
            m_SizeMul = 1.0f;						// default
            m_Decay = 1732.0f;						// default
            m_Diffusion = 0.8f;						// default
            m_LowDamp = 0.0f;						// default
            m_HighDamp = 0.0f;						// default
            m_CoeffLP = 0.469992f;						// default
        }

		// ResendMessages():
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
			// Writes 13 values: the block number, used flag and two routes, then the nine settings
			// in field order.
			lock (m_lock)
			{
				// !!! update if you change number of params sent in messages
				TxMessage theMessage = TxMessage.Allocate(SubdMessageCodes.PLATE_INIT, 128);
				theMessage.AddInt(Num);
				theMessage.AddBool(m_used);
				theMessage.AddInt(m_inputRoute[(int)LinkChannels.LEFT]);
				theMessage.AddInt(m_inputRoute[(int)LinkChannels.RIGHT]);

				theMessage.AddBool(m_InState);
                theMessage.AddFloat(m_Mix);
                theMessage.AddFloat(m_ErVerbMix);
                theMessage.AddFloat(m_SizeMul);
                theMessage.AddFloat(m_Decay);
                theMessage.AddFloat(m_Diffusion);
				theMessage.AddFloat(m_LowDamp);
				theMessage.AddFloat(m_HighDamp);
				theMessage.AddFloat(m_CoeffLP);

				connectionsForResend.SendMessage(theMessage, false);
			}
        }

		/// <summary>
		/// Same short-circuit chain as the hall Check. The ErVerbMix value is labelled erMix in
		/// failure output.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, SubdMessageCodes.PLATE_INPUT_ROUTE_GET, "Plate Reverb inputL", (int)LinkChannels.LEFT, (int)LinkChannels.LEFT, m_inputRoute[(int)LinkChannels.LEFT]) &&
                   CheckSIntIntInt(connection, SubdMessageCodes.PLATE_INPUT_ROUTE_GET, "Plate Reverb inputR", (int)LinkChannels.RIGHT, (int)LinkChannels.RIGHT, m_inputRoute[(int)LinkChannels.RIGHT]) &&
				   CheckBool(connection, SubdMessageCodes.PLATE_USED_GET, "Plate Reverb used", m_used) && 
				   CheckBool(connection, SubdMessageCodes.PLATE_IN_STATE_GET, "Plate Reverb inState", m_InState) &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_MIX_GET, "Plate Reverb mix", m_Mix)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_ER_VERB_MIX_GET, "Plate Reverb erMix", m_ErVerbMix)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_SIZE_MUL_GET, "Plate Reverb sizeMul", m_SizeMul)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_DECAY_GET, "Plate Reverb decay", m_Decay)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_DIFFUSION_GET, "Plate Reverb diffusion", m_Diffusion)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_LOW_DAMP_GET, "Plate Reverb low damp", m_LowDamp)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_HIGH_DAMP_GET, "Plate Reverb high damp", m_HighDamp)  &&
				   CheckFloat(connection, SubdMessageCodes.PLATE_COEFF_LP_GET, "Plate Reverb coeffLP", m_CoeffLP);

		}
    }
    #endregion

    #region // SIMPLE DELAY
    //**************************************************************************
    // SHORT CLASS
    //**************************************************************************
    public class ShortSimpleDelayProcess : SimpleDelayProcess
	{
        /// <summary>
        /// Passes the short delay's start slot, one init code and eleven get/set pairs to
        /// SimpleDelayProcess. The pairs use the SIMPLE_DELAY codes, with no short-specific prefix.
        /// </summary>
        public ShortSimpleDelayProcess(ISendsToConnections connections, int delayNum) 
			:base(
                connections,
                delayNum,
                FixedRoutes.SHORT_SIMPLE_DELAY_START_SLOT,
                SubdMessageCodes.SIMPLE_DELAY_INIT,
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_USED_GET, SubdMessageCodes.SIMPLE_DELAY_USED_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_INPUT_ROUTE_GET, SubdMessageCodes.SIMPLE_DELAY_INPUT_ROUTE_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_MULT_GET, SubdMessageCodes.SIMPLE_DELAY_MULT_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_SWITCH_GET, SubdMessageCodes.SIMPLE_DELAY_SWITCH_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_TIME_GET, SubdMessageCodes.SIMPLE_DELAY_TIME_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_FEEDBACK_GET, SubdMessageCodes.SIMPLE_DELAY_FEEDBACK_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_CROSS_FEED_GET, SubdMessageCodes.SIMPLE_DELAY_CROSS_FEED_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_MIX_GET, SubdMessageCodes.SIMPLE_DELAY_MIX_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_GAIN_GET, SubdMessageCodes.SIMPLE_DELAY_GAIN_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_LOW_CUT_GET, SubdMessageCodes.SIMPLE_DELAY_LOW_CUT_SET),
                new GetSetMessageCodes(SubdMessageCodes.SIMPLE_DELAY_HIGH_CUT_GET, SubdMessageCodes.SIMPLE_DELAY_HIGH_CUT_SET)) { }
        
        /// <summary>
        /// Declared const, so the values 1.0 and 1250.0 are compiled into any code that reads them;
        /// after changing them, those callers must be rebuilt.
        /// </summary>
        public const float MinDelayTimeMs = 1.0f;
        public const float MaxDelayTimeMs = 1250.0f;
    }
    #endregion 
}
