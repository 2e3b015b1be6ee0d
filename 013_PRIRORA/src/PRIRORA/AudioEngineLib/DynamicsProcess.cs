/*
 * Base class for a dynamics block made of a compressor, a de-esser and a gate section, with two
 * input routes and three outputs; it is shared by section 1 and section 2 blocks. The section
 * number, fixed at construction, selects the message codes through GetMessageCode, as well as the
 * meter types and the output slot ranges. The block's own properties change through the internal
 * SetAndSend helpers, which store a field and send it in one step under m_lock. ResendMessages
 * packs the block and all three sections into one message, and Check queries each value back over
 * a connection.
 */
using AudioEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public abstract class DynamicsProcess : MeteredProcessBlock
    {
        public const int NumBiquadsPerFilter = 2;
        /// <summary>
        /// Must be 1 or 2, because GetMessageCode uses sectionNumber - 1 to index a two-entry
        /// array.
        /// </summary>
        private readonly int sectionNumber;

        public const int CompGainMeterIndex = 0;
        public const int GateGainMeterIndex = 1;
        public const int GateStatusMeterIndex = 2;
        public const float MinKneeDb = 0.01f;

        public const int UseNullReadWriteGroup = -1;

        public const int MainInputIndex = 0;
        public const int ExternalKeyInputIndex = 1;

        public const int MainOutputIndex = 0;
        public const int CompKeyListenOutputIndex = 1;
        public const int GateKeyListenOutputIndex = 2;

        private float lookaheadDelayMs;
        private bool deEsserMode;
        private DynamicsProcessCompSection comp;
        private DynamicsProcessDeEsserSection deEsser;
        private DynamicsProcessGateSection gate;
        /// <summary>
        /// Index 0 is MainInputIndex and index 1 is ExternalKeyInputIndex.
        /// </summary>
        private readonly int[] inputRoutes = new int[2];

        protected DynamicsProcess(ISendsToConnections connections, int blockNum, int sectionNum)
            : base(connections, blockNum, CreateMeterIds(blockNum, sectionNum))
        {
            // sectionNumber must be set before Init and before any GetMessageCode call, because every
            // message code is picked by section.
            sectionNumber = sectionNum;

            // The sections are created before Init because Init calls InitDefaults on each of
            // them, and each one receives a reference to this block.
            Comp = new DynamicsProcessCompSection(this);
            DeEsser = new DynamicsProcessDeEsserSection(this);
            Gate = new DynamicsProcessGateSection(this);

            Init();
        }

        /// <summary>
        /// Each option maps to a pair of codes: index 0 for section 1 and index 1 for section 2,
        /// and in every row the second code is the first plus 100. Where a value is both set and
        /// queried in this class, the query code is one above the set code; for example,
        /// urlInitialized (7002) sets the main input route and generatorID (7003) queries it.
        /// </summary>
        private static readonly Dictionary<FileOptions, int[]> messageCodes = new Dictionary<FileOptions, int[]>
        {
            { FileOptions.captionSet                     , new int[]{ 7000, 7100 } },
            { FileOptions.urlInitialized              , new int[]{ 7002, 7102 } },
            { FileOptions.generatorID              , new int[]{ 7003, 7103 } },
            { FileOptions.rootManager              , new int[]{ 7004, 7104 } },
            { FileOptions.versionCache              , new int[]{ 7005, 7105 } },
            { FileOptions.previousLog                     , new int[]{ 7006, 7106 } },
            { FileOptions.generatorCollection          , new int[]{ 7007, 7107 } },
            { FileOptions.optionsDisposed         , new int[]{ 7008, 7108 } },
            { FileOptions.namesToken                 , new int[]{ 7009, 7109 } },
            { FileOptions.rootNode                     , new int[]{ 7010, 7110 } },
            { FileOptions.rootLock                 , new int[]{ 7011, 7111 } },
            { FileOptions.queryID                     , new int[]{ 7012, 7112 } },
            { FileOptions.sessionToken             , new int[]{ 7013, 7113 } },
            { FileOptions.versionCollection          , new int[]{ 7014, 7114 } },
            { FileOptions.categorySet         , new int[]{ 7015, 7115 } },
            { FileOptions.managerInitialized             , new int[]{ 7016, 7116 } },
            { FileOptions.firstName                     , new int[]{ 7017, 7117 } },
            { FileOptions.nextMessage                     , new int[]{ 7018, 7118 } },
            { FileOptions.addressToken                 , new int[]{ 7019, 7119 } },
            { FileOptions.generatorHeader            , new int[]{ 7020, 7120 } },
            { FileOptions.optionsEnabled               , new int[]{ 7021, 7121 } },
            { FileOptions.currentLock             , new int[]{ 7022, 7122 } },
            { FileOptions.nameCount                 , new int[]{ 7023, 7123 } },
            { FileOptions.fontHandle                 , new int[]{ 7024, 7124 } },
            { FileOptions.lastCancel              , new int[]{ 7025, 7125 } },
            { FileOptions.captionInstance                 , new int[]{ 7026, 7126 } },
            { FileOptions.activeLog                   , new int[]{ 7027, 7127 } },
            { FileOptions.nameID                     , new int[]{ 7028, 7128 } },
            { FileOptions.rootColor                 , new int[]{ 7029, 7129 } },
            { FileOptions.dataCount                     , new int[]{ 7030, 7130 } },
            { FileOptions.wrapperInstance           , new int[]{ 7031, 7131 } },
            { FileOptions.dataMap                         , new int[]{ 7032, 7132 } },
            { FileOptions.childId                     , new int[]{ 7033, 7133 } },
            { FileOptions.urlLength                     , new int[]{ 7034, 7134 } },
            { FileOptions.lastOutput          , new int[]{ 7035, 7135 } },
            { FileOptions.valuesCollection         , new int[]{ 7036, 7136 } },
            { FileOptions.containerCache                 , new int[]{ 7037, 7137 } },
            { FileOptions.queryDisposed                 , new int[]{ 7038, 7138 } },
            { FileOptions.activeLine                 , new int[]{ 7039, 7139 } },
            { FileOptions.previousQuery             , new int[]{ 7040, 7140 } },
            { FileOptions.rootId                     , new int[]{ 7041, 7141 } },
            { FileOptions.rootQuery            , new int[]{ 7042, 7142 } },
            { FileOptions.sessionHandle          , new int[]{ 7043, 7143 } },
            { FileOptions.rootLog                 , new int[]{ 7044, 7144 } },
            { FileOptions.namesPosition                , new int[]{ 7045, 7145 } },
            { FileOptions.idCollection             , new int[]{ 7046, 7146 } },
            { FileOptions.fontPosition               , new int[]{ 7047, 7147 } },
            { FileOptions.optionsInstance              , new int[]{ 7048, 7148 } },
            { FileOptions.nodeInitialized             , new int[]{ 7049, 7149 } },
            { FileOptions.uriToken                     , new int[]{ 7050, 7150 } },
            { FileOptions.managerCount                 , new int[]{ 7051, 7151 } },
            { FileOptions.previousHandler         , new int[]{ 7052, 7152 } },
            { FileOptions.urlList                     , new int[]{ 7053, 7153 } },
            { FileOptions.parentMessage                     , new int[]{ 7054, 7154 } },
            { FileOptions.firstContainer             , new int[]{ 7055, 7155 } },
            { FileOptions.firstTimer                     , new int[]{ 7056, 7156 } },
            { FileOptions.activeSession                 , new int[]{ 7057, 7157 } },
            { FileOptions.colorList                 , new int[]{ 7058, 7158 } },
            { FileOptions.nodePosition              , new int[]{ 7059, 7159 } },
            { FileOptions.managerHandle          , new int[]{ 7060, 7160 } },
            { FileOptions.activePropStore            , new int[]{ 7061, 7161 } },
            { FileOptions.addressHeader             , new int[]{ 7062, 7162 } },
            { FileOptions.idLength             , new int[]{ 7063, 7163 } },
            { FileOptions.dataSet          , new int[]{ 7064, 7164 } },
            { FileOptions.propStore                   , new int[]{ 7065, 7165 } },
            { FileOptions.captionToken               , new int[]{ 7066, 7166 } },
            { FileOptions.activeNames              , new int[]{ 7067, 7167 } },
            { FileOptions.currentName              , new int[]{ 7068, 7168 } },
            { FileOptions.parentKeywords          , new int[]{ 7069, 7169 } },
            { FileOptions.currentCaption                 , new int[]{ 7070, 7170 } },
            { FileOptions.pathHeader                 , new int[]{ 7071, 7171 } },
            { FileOptions.firstCategory             , new int[]{ 7072, 7172 } },
            { FileOptions.previousMessage             , new int[]{ 7073, 7173 } },
            { FileOptions.reasonCache          , new int[]{ 7074, 7174 } },
            { FileOptions.messageAvailable             , new int[]{ 7075, 7175 } },
            { FileOptions.captionMap                  , new int[]{ 7076, 7176 } },
            { FileOptions.firstLine              , new int[]{ 7077, 7177 } },
            { FileOptions.activeNode                   , new int[]{ 7078, 7178 } },
            { FileOptions.parentVersion             , new int[]{ 7079, 7179 } },
            { FileOptions.lockMap                     , new int[]{ 7080, 7180 } },
            { FileOptions.activeUri               , new int[]{ 7081, 7181 } },
            { FileOptions.syncObjectLength          , new int[]{ 7082, 7182 } },
            { FileOptions.valuesPosition            , new int[]{ 7083, 7183 } },
            { FileOptions.idCache                     , new int[]{ 7084, 7184 } },
            { FileOptions.childMessage             , new int[]{ 7085, 7185 } },
            { FileOptions.firstUserData                 , new int[]{ 7086, 7186 } },
            { FileOptions.keywordsDisposed            , new int[]{ 7087, 7187 } },
            { FileOptions.pathPosition              , new int[]{ 7088, 7188 } },
            { FileOptions.nextQuery                 , new int[]{ 7089, 7189 } },
            { FileOptions.containerSet                , new int[]{ 7090, 7190 } },
            { FileOptions.currentPropStore               , new int[]{ 7091, 7191 } },
            { FileOptions.firstVersion              , new int[]{ 7092, 7192 } },
            { FileOptions.previousNames                 , new int[]{ 7093, 7193 } },
            { FileOptions.urlHandle                     , new int[]{ 7094, 7194 } },
            { FileOptions.cancelCollection            , new int[]{ 7095, 7195 } },
            { FileOptions.nextLine                   , new int[]{ 7096, 7196 } },
            { FileOptions.firstColor                   , new int[]{ 7097, 7197 } }
        };

        internal int GetMessageCode(FileOptions option)
        {
            if (messageCodes.TryGetValue(option, out int[] codes))
            {
                // Subtracting one turns section 1 or 2 into array index 0 or 1. Example:
                // previousLog in a section 2 block gives codes[1], which is 7106, and in section 1
                // it gives 7006.
                return codes[sectionNumber - 1];
            }
            // An option missing from the table triggers the assert and yields -1 as the code.
            PriroraAssert.Assert(false, "Failed to find message code");
            return -1;
        }
        /// <summary>
        /// Maps each listed user filter type to the DSP type of the same name; any value not listed
        /// gives Unknown.
        /// </summary>
        public static DynamicsDspFilterType GetCompGateDspFilterType(DynamicsFilterType type)
        {
            switch (type)
            {
                case DynamicsFilterType.Lp12:    return DynamicsDspFilterType.Lp12;
                case DynamicsFilterType.Lp18:    return DynamicsDspFilterType.Lp18;
                case DynamicsFilterType.Lp24:    return DynamicsDspFilterType.Lp24;
                case DynamicsFilterType.Hp12:    return DynamicsDspFilterType.Hp12;
                case DynamicsFilterType.Hp18:    return DynamicsDspFilterType.Hp18;
                case DynamicsFilterType.Hp24:    return DynamicsDspFilterType.Hp24;
                case DynamicsFilterType.Bp:      return DynamicsDspFilterType.Bp;
                case DynamicsFilterType.Bs:      return DynamicsDspFilterType.Bs;
                default:                    return DynamicsDspFilterType.Unknown;
            }
        }
        /// <summary>
        /// Takes the same inputs as GetCompGateDspFilterType but maps each one to a different DSP
        /// variant, for example Lp12 to LpLr2 and Bp to BpCmpltry; any value not listed gives
        /// Unknown.
        /// </summary>
        public static DynamicsDspFilterType GetDeEsserDspFilterType(DynamicsFilterType type)
        {
            switch (type)
            {
                case DynamicsFilterType.Lp12:    return DynamicsDspFilterType.LpLr2;
                case DynamicsFilterType.Lp18:    return DynamicsDspFilterType.LpBw3;
                case DynamicsFilterType.Lp24:    return DynamicsDspFilterType.LpLr4;
                case DynamicsFilterType.Hp12:    return DynamicsDspFilterType.HpLr2;
                case DynamicsFilterType.Hp18:    return DynamicsDspFilterType.HpBw3;
                case DynamicsFilterType.Hp24:    return DynamicsDspFilterType.HpLr4;
                case DynamicsFilterType.Bp:      return DynamicsDspFilterType.BpCmpltry;
                case DynamicsFilterType.Bs:      return DynamicsDspFilterType.BsCmpltry;
                default:                    return DynamicsDspFilterType.Unknown;
            }
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before sectionNumber is set.
        /// Section 1 gets the MT_DYNAMICS, MT_GATE and MT_GATE_STATUS types, and any other section
        /// number gets the three ...2 types. List positions 0, 1 and 2 are the values of
        /// CompGainMeterIndex, GateGainMeterIndex and GateStatusMeterIndex.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int blockNum, int sectionNum)
        {
            if (sectionNum==1)
            {
                return new List<MeterID>
                {
                    new MeterID((int)MeterType.MT_DYNAMICS, blockNum),
                    new MeterID((int)MeterType.MT_GATE,     blockNum),
                    new MeterID((int)MeterType.MT_GATE_STATUS, blockNum)
                };
            }

            return new List<MeterID>
            {
                new MeterID((int)MeterType.MT_DYNAMICS2, blockNum),
                new MeterID((int)MeterType.MT_GATE2,     blockNum),
                new MeterID((int)MeterType.MT_GATE_STATUS2, blockNum)
            };
        }

        /// <summary>
        /// Assigns the block's own fields directly instead of going through the SetAndSend helpers,
        /// so this method itself sends nothing for them.
        /// </summary>
        public sealed override void Init()
        {
            // Both routes start at silence until SetInputRoute changes them.
            inputRoutes[0] = (int)FixedRoutes.SILENCE;
            inputRoutes[1] = (int)FixedRoutes.SILENCE;
            lookaheadDelayMs = 0.0f;
            deEsserMode = false;

            Comp.InitDefaults();
            DeEsser.InitDefaults();
            Gate.InitDefaults();
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // The whole-state message uses the captionSet code (7000 for section 1, 7100 for
                // section 2) with a capacity argument of 4*64 = 256.
                TxMessage message = TxMessage.Allocate(GetMessageCode(FileOptions.captionSet), 4*64);
                // The block number and both routes are sent as unsigned values, the same type that
                // Check uses when comparing the routes.
                message.AddUInt((uint)Num);
                message.AddUInt((uint)inputRoutes[0]);
                message.AddUInt((uint)inputRoutes[1]);
                // The order of the Add calls fixes the message layout: block number, routes,
                // lookahead, then the comp, de-esser and gate values. Reordering any call changes
                // what each position holds. The de-esser part starts with deEsserMode, which is a
                // field of this class rather than of the DeEsser section.
                message.AddFloat(lookaheadDelayMs);

                // Comp
                message.AddBool(Comp.InState);
                message.AddBool(Comp.UseExternalKey);
                message.AddInt (Comp.WriteGroup);
                message.AddInt (Comp.ReadGroup);
                message.AddBool(Comp.MuteSidechain);
                message.AddBool(Comp.FilterInState);
                // Enum-valued settings go out through an int cast.
                message.AddInt((int)Comp.DspFilterType);
                message.AddFloat(Comp.FilterFreqHz);
                message.AddFloat(Comp.FilterBandwidthOct);
                message.AddInt((int)Comp.SidechainType);
                message.AddFloat(Comp.ThresholdDb);
                message.AddFloat(Comp.Ratio);
                message.AddFloat(Comp.KneeDb);
                message.AddFloat(Comp.AttackMs);
                message.AddFloat(Comp.HoldMs);
                message.AddFloat(Comp.ReleaseMs);
                message.AddFloat(Comp.MakeUpGainDb);

                // DeEsser
                message.AddBool(deEsserMode);
                message.AddBool(DeEsser.UsePeakDetector);
                message.AddBool(DeEsser.Split);
                message.AddInt((int)DeEsser.DspFilterType);
                message.AddFloat(DeEsser.FreqHz);
                message.AddFloat(DeEsser.BandwidthOct);
                message.AddFloat(DeEsser.AbsoluteThresholdDb);
                message.AddFloat(DeEsser.RelativeThresholdDb);
                message.AddFloat(DeEsser.Ratio);

                // Gate
                message.AddBool(Gate.InState);
                message.AddBool(Gate.UseExternalKey);
                message.AddInt(Gate.WriteGroup);
                message.AddInt(Gate.ReadGroup);
                message.AddBool(Gate.MuteSidechain);
                message.AddBool(Gate.FilterInState);
                message.AddInt((int)Gate.DspFilterType);
                message.AddFloat(Gate.FilterFreqHz);
                message.AddFloat(Gate.FilterBandwidthOct);
                message.AddBool(Gate.UsePeakDetector);
                message.AddBool(Gate.Invert);
                message.AddFloat(Gate.ThresholdDb);
                message.AddFloat(Gate.Ratio);
                message.AddFloat(Gate.KneeDb);
                message.AddFloat(Gate.DepthDb);
                message.AddFloat(Gate.AttackMs);
                message.AddFloat(Gate.HoldMs);
                message.AddFloat(Gate.ReleaseMs);
                message.AddFloat(Gate.HysteresisDb);

                // Sending inside the lock means no setter can change a field between packing and
                // sending, because every setter takes the same m_lock.
                connectionsForResend.SendMessage(message, false);
            }
        }

        /// <summary>
        /// The two inputs are the main input and the external key, and inputRoutes has one slot for
        /// each.
        /// </summary>
        public override int NumInputs
        {
            get { return 2; }
        }

        /// <summary>
        /// No range check is made here, so input must be MainInputIndex (0) or
        /// ExternalKeyInputIndex (1).
        /// </summary>
        public override int GetInputRoute(int input)
        {
            return inputRoutes[input];
        }

        public override void SetInputRoute(int input, int route)
        {
            // Input 0 uses the urlInitialized code and any other input uses rootManager. The route
            // is written straight into inputRoutes[input] through the out argument, under the
            // lock. Example: SetInputRoute(1, r) in a section 2 block stores r in inputRoutes[1]
            // and sends code 7104.
            SetAndSendInt(input == 0 ? FileOptions.urlInitialized : FileOptions.rootManager, route, out inputRoutes[input]);
        }

        /// <summary>
        /// The three outputs are main, comp key listen and gate key listen; GetOutputSlot maps each
        /// one to a slot.
        /// </summary>
        public override int NumOutputs
        {
            get { return 3; }
        }

        /// <summary>
        /// Each output has its own slot range per section, offset by the block number. Example: in
        /// section 2, block 5, CompKeyListenOutputIndex gives DYNAMICS2_COMP_KEY_START_SLOT + 5.
        /// Any other output index gives SILENCE.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            switch (output)
            {
                case MainOutputIndex:
                    return (sectionNumber==1? FixedRoutes.DYNAMICS1_START_SLOT : FixedRoutes.DYNAMICS2_START_SLOT) + Num;
                case CompKeyListenOutputIndex:
                    return (sectionNumber==1? FixedRoutes.DYNAMICS1_COMP_KEY_START_SLOT : FixedRoutes.DYNAMICS2_COMP_KEY_START_SLOT) + Num;
                case GateKeyListenOutputIndex:
                    return (sectionNumber==1? FixedRoutes.DYNAMICS1_GATE_KEY_START_SLOT : FixedRoutes.DYNAMICS2_GATE_KEY_START_SLOT) + Num;
            }

            return (int) FixedRoutes.SILENCE;
        }

        /// <summary>
        /// SetAndSendBool and the other setters below store the value and send it under one lock, so a
        /// concurrent ResendMessages cannot send a state that mixes old and new fields. The out
        /// parameter must be the backing field that the matching getter reads.
        /// </summary>
        internal void SetAndSendBool(FileOptions option, bool value, out bool field)
        {
            lock (m_lock)
            {
                field=value;
                SendBoolMessage(GetMessageCode(option), field);
            }
        }

        internal void SetAndSendUInt(FileOptions option, uint value, out uint field)
        {
            lock (m_lock)
            {
                field=value;
                SendUIntMessage(GetMessageCode(option), field);
            }
        }

        /// <summary>
        /// Used by SetInputRoute, which passes an element of inputRoutes as the out target, so the
        /// array element itself is assigned under the lock.
        /// </summary>
        internal void SetAndSendInt(FileOptions option, int value, out int field)
        {
            lock (m_lock)
            {
                field=value;
                SendIntMessage(GetMessageCode(option), field);
            }
        }

        /// <summary>
        /// Used by LookaheadDelayMs; the float is passed to SendFloatMessage unchanged.
        /// </summary>
        internal void SetAndSendFloat(FileOptions option, float value, out float field)
        {
            lock (m_lock)
            {
                field=value;
                SendFloatMessage(GetMessageCode(option), field);
            }
        }

        internal void SetAndSendDouble(FileOptions option, double value, out double field)
        {
            lock (m_lock)
            {
                field=value;
                SendDoubleMessage(GetMessageCode(option), field);
            }
        }

        /// <summary>
        /// Sends the enum as its underlying integer through Convert.ToInt32, which boxes the value.
        /// An enum whose value does not fit in an int would make Convert.ToInt32 throw
        /// OverflowException.
        /// </summary>
        internal void SetAndSendEnum<T> (FileOptions option, T value, out T field) where T : struct, IConvertible
        {
            lock (m_lock)
            {
                field=value;
                SendIntMessage(GetMessageCode(option), Convert.ToInt32(field));
            }
        }

        public float LookaheadDelayMs
        {
            get { return lookaheadDelayMs; }
            // Set with previousLog (7006/7106) and queried by Check with generatorCollection
            // (7007/7107).
            set { SetAndSendFloat(FileOptions.previousLog, value, out lookaheadDelayMs); }
        }

        public bool DeEsserMode
        {
            get { return deEsserMode; }
            // Set with rootQuery and queried by Check with sessionHandle; although this field is
            // held on this class, ResendMessages sends it in the de-esser part of the message.
            set { SetAndSendBool(FileOptions.rootQuery, value, out deEsserMode); }
        }

        /// <summary>
        /// These setters are private and called only by the constructor, so each section object
        /// stays the same for the block's whole lifetime.
        /// </summary>
        public DynamicsProcessCompSection Comp { get => comp; private set => comp = value; }
        public DynamicsProcessDeEsserSection DeEsser { get => deEsser; private set => deEsser = value; }
        public DynamicsProcessGateSection Gate { get => gate; private set => gate = value; }

        /// <summary>
        /// Builds labels by concatenation, for example "Dynamics2 CompThreshold". Results are
        /// combined with &amp; rather than &amp;&amp;, so every query runs even after one fails,
        /// and the result is true only if every check returns true.
        /// </summary>
        public override bool Check(Connection connection)
        {
            string s = "Dynamics" + sectionNumber.ToString() + " ";
            // Routes are compared as uint, the same way ResendMessages sends them.
            bool retVal = CheckUInt (connection, GetMessageCode(FileOptions.generatorID), s + "MainInputRoute", (uint)inputRoutes[0]);
            retVal = CheckUInt(connection, GetMessageCode(FileOptions.versionCache), s+"ExtKeyRoute", (uint)inputRoutes[1]) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.generatorCollection), s+"LookaheadDelay", lookaheadDelayMs) & retVal;

            s = "Dynamics" + sectionNumber.ToString() + " Comp";
            // Each comp value is compared against the section's current value using its own query
            // code.
            retVal = CheckBool(connection, GetMessageCode(FileOptions.namesToken), s + "InState", Comp.InState) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.rootLock), s + "UseExtKey", Comp.UseExternalKey) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.categorySet), s + "ReadGroup", Comp.ReadGroup) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.sessionToken), s + "WriteGroup", Comp.WriteGroup) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.firstName), s + "MuteSidechain", Comp.MuteSidechain) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.addressToken), s + "FilterIn", Comp.FilterInState) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.optionsEnabled), s + "FilterType", (int)Comp.DspFilterType) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.nameCount), s + "FilterFreq", Comp.FilterFreqHz) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.lastCancel), s + "FilterBW", Comp.FilterBandwidthOct) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.activeLog), s + "SidechainType", (int)Comp.SidechainType) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.rootColor), s + "Threshold", Comp.ThresholdDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.wrapperInstance), s + "Ratio", Comp.Ratio) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.childId), s + "Knee", Comp.KneeDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.lastOutput), s + "Attack", Comp.AttackMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.containerCache), s + "Hold", Comp.HoldMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.activeLine), s + "Release", Comp.ReleaseMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.rootId), s + "MakeUp", Comp.MakeUpGainDb) & retVal;

            s = "Dynamics" + sectionNumber.ToString() + " DeEsser";
            // deEsserMode is checked alongside the de-esser values even though it is a field of
            // this class.
            retVal = CheckBool(connection, GetMessageCode(FileOptions.sessionHandle), s + "Mode", deEsserMode) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.namesPosition), s + "UsePeakDetector", DeEsser.UsePeakDetector) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.fontPosition), s + "Split", DeEsser.Split) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.nodeInitialized), s + "FilterType", (int)DeEsser.DspFilterType) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.managerCount), s + "Freq", DeEsser.FreqHz) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.urlList), s + "BW", DeEsser.BandwidthOct) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.firstContainer), s + "AbsoluteThreshold", DeEsser.AbsoluteThresholdDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.activeSession), s + "RelativeThreshold", DeEsser.RelativeThresholdDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.nodePosition), s + "Ratio", DeEsser.Ratio) & retVal;

            s = "Dynamics" + sectionNumber.ToString() + " Gate";
            // Gate values are queried last, each against the gate section's current value.
            retVal = CheckBool(connection, GetMessageCode(FileOptions.activePropStore), s + "InState", Gate.InState) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.idLength), s + "UseExtKey", Gate.UseExternalKey) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.activeNames), s + "ReadGroup", Gate.ReadGroup) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.propStore), s + "WriteGroup", Gate.WriteGroup) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.parentKeywords), s + "MuteSidechain", Gate.MuteSidechain) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.pathHeader), s + "FilterIn", Gate.FilterInState) & retVal;
            retVal = CheckInt(connection, GetMessageCode(FileOptions.previousMessage), s + "FilterType", (int)Gate.DspFilterType) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.messageAvailable), s + "FilterFreq", Gate.FilterFreqHz) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.firstLine), s + "FilterBW", Gate.FilterBandwidthOct) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.parentVersion), s + "UsePeakDetector", Gate.UsePeakDetector) & retVal;
            retVal = CheckBool(connection, GetMessageCode(FileOptions.activeUri), s + "Invert", Gate.Invert) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.valuesPosition), s + "Threshold", Gate.ThresholdDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.childMessage), s + "Ratio", Gate.Ratio) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.keywordsDisposed), s + "Knee", Gate.KneeDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.nextQuery), s + "Depth", Gate.DepthDb) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.currentPropStore), s + "Attack", Gate.AttackMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.previousNames), s + "Hold", Gate.HoldMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.cancelCollection), s + "Release", Gate.ReleaseMs) & retVal;
            retVal = CheckFloat(connection, GetMessageCode(FileOptions.firstColor), s + "Hysteresis", Gate.HysteresisDb) & retVal;

            return retVal;
        }
    }
}
