/*
 * Three parameter sections of a DynamicsProcess: the Comp, DeEsser and Gate sections. Each holds a
 * reference to its owner and a set of private fields. Every setter hands a FileOptions code, the
 * new value and the backing field as an out argument to one of the owner's SetAndSend methods, so
 * that call is what writes the field; the getters return the field directly. The constructors only
 * store the owner, so the fields keep their C# defaults until InitDefaults runs. InitDefaults
 * assigns the fields directly and makes no SetAndSend call.
 */
using AudioEngine;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Comp section: its side-chain, filter, threshold and timing values all go through the owner's
    /// SetAndSend methods, each with its own FileOptions code.
    /// </summary>
    public class DynamicsProcessCompSection : IInOutProcess
    {
        private readonly DynamicsProcess dynamicsProcess;

        /// <summary>
        /// Sets the defaults without sending them. WriteGroup and ReadGroup both default to the
        /// owner's Num, so dynamicsProcess must already be set when this runs; the constructor
        /// makes sure of that.
        /// </summary>
        internal void InitDefaults()
        {
            inState = false;
            useExternalKey = false;
            sideChainInput = dynamicsProcess.Num;
            sideChainInOutFaderGroup = sideChainInput;
            muteSideChain = false;
            filterInState = false;
            dspFilterType = DynamicsDspFilterType.Lp12;
            filterFreqHz = 1000.0f;
            filterBandwidthOct = 1.0f;
            sidechainType = DynamicsCompSidechainType.FeedForwardRms;
            thresholdDb = 0.0f;
            ratio = 1.0f;
            kneeDb = 3.0f;
            attackMs = 10.0f;
            holdMs = 0.0f;
            releaseMs = 100.0f;
            makeUpGainDb = 0.0f;
        }

        public DynamicsProcessCompSection(DynamicsProcess dynamicsProcess)
        {
            this.dynamicsProcess = dynamicsProcess;
        }

        /// <summary>
        /// Passing inState as out makes SetAndSendBool responsible for writing it; the getter reads
        /// it back with no lock.
        /// </summary>
        public bool InState { get => inState; set => dynamicsProcess.SetAndSendBool(FileOptions.optionsDisposed, value, out inState); }

        public bool UseExternalKey { get => useExternalKey; set => dynamicsProcess.SetAndSendBool(FileOptions.rootNode, value, out useExternalKey); }

        /// <summary>
        /// WriteGroup is stored in sideChainInput, and ReadGroup in sideChainInOutFaderGroup.
        /// </summary>
        public int WriteGroup
        {
            get => sideChainInput;
            set => dynamicsProcess.SetAndSendInt(FileOptions.queryID, value, out sideChainInput);
        }

        public int ReadGroup
        {
            get => sideChainInOutFaderGroup;
            set => dynamicsProcess.SetAndSendInt(FileOptions.versionCollection, value, out sideChainInOutFaderGroup);
        }

        public bool MuteSidechain { get => muteSideChain; set => dynamicsProcess.SetAndSendBool(FileOptions.managerInitialized, value, out muteSideChain); }

        public bool FilterInState { get => filterInState; set => dynamicsProcess.SetAndSendBool(FileOptions.nextMessage, value, out filterInState); }

        public DynamicsDspFilterType DspFilterType
        {
            get => dspFilterType;
            set => dynamicsProcess.SetAndSendEnum(FileOptions.generatorHeader, value, out dspFilterType);
        }

        public float FilterFreqHz { get => filterFreqHz; set => dynamicsProcess.SetAndSendFloat(FileOptions.currentLock, value, out filterFreqHz); }

        public float FilterBandwidthOct { get => filterBandwidthOct; set => dynamicsProcess.SetAndSendFloat(FileOptions.fontHandle, value, out filterBandwidthOct); }

        public DynamicsCompSidechainType SidechainType
        {
            get => sidechainType;
            set => dynamicsProcess.SetAndSendEnum(FileOptions.captionInstance, value, out sidechainType);
        }

        public float ThresholdDb { get => thresholdDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.nameID, value, out thresholdDb); }

        public float Ratio { get => ratio; set => dynamicsProcess.SetAndSendFloat(FileOptions.dataCount, value, out ratio); }

        /// <summary>
        /// Values below 0.01 are raised to 0.01 before the call, e.g. 0 or -3 both end up as 0.01,
        /// while 0.5 passes unchanged.
        /// </summary>
        public float KneeDb { get => kneeDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.dataMap, value < 0.01f ? 0.01f : value, out kneeDb); }

        public float AttackMs { get => attackMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.urlLength, value, out attackMs); }

        public float HoldMs { get => holdMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.valuesCollection, value, out holdMs); }

        public float ReleaseMs { get => releaseMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.queryDisposed, value, out releaseMs); }

        public float MakeUpGainDb { get => makeUpGainDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.previousQuery, value, out makeUpGainDb); }

        /// <summary>
        /// Private backing fields; within this class they are assigned only by InitDefaults and
        /// through the out arguments of the setters.
        /// </summary>
        bool inState;
        bool useExternalKey;
        int sideChainInput;
        int sideChainInOutFaderGroup;
        bool muteSideChain;
        bool filterInState;
        DynamicsDspFilterType dspFilterType;
        float filterFreqHz;
        float filterBandwidthOct;
        DynamicsCompSidechainType sidechainType;
        float thresholdDb;
        float ratio;
        float kneeDb;
        float attackMs;
        float holdMs;
        float releaseMs;
        float makeUpGainDb;
    }

    /// <summary>
    /// DeEsser section; unlike the other two it does not declare IInOutProcess and has no
    /// side-chain group settings.
    /// </summary>
    public class DynamicsProcessDeEsserSection
    {
        private readonly DynamicsProcess dynamicsProcess;

        /// <summary>
        /// Defaults only, nothing sent; usePeakDetector starts true and the filter type starts as
        /// HpLr2, unlike the Lp12 used by the other two sections.
        /// </summary>
        internal void InitDefaults()
        {
            inState = false;
            usePeakDetector = true;
            dspFilterType = DynamicsDspFilterType.HpLr2;
            freqHz = 1000.0f;
            bwOct = 1.0f;
            absoluteThresholdDb = -60.0f;
            relativeThresholdDb = 0.0f;
            ratio = 1.0f;
        }

        public DynamicsProcessDeEsserSection(DynamicsProcess dynamicsProcess)
        {
            this.dynamicsProcess = dynamicsProcess;
        }

        public bool UsePeakDetector { get => inState; set => dynamicsProcess.SetAndSendBool(FileOptions.rootLog, value, out inState); }

        public bool Split { get => usePeakDetector; set => dynamicsProcess.SetAndSendBool(FileOptions.idCollection, value, out usePeakDetector); }

        public DynamicsDspFilterType DspFilterType
        {
            get => dspFilterType;
            set => dynamicsProcess.SetAndSendEnum(FileOptions.optionsInstance, value, out dspFilterType);
        }

        public float FreqHz { get => freqHz; set => dynamicsProcess.SetAndSendFloat(FileOptions.uriToken, value, out freqHz); }

        public float BandwidthOct { get => bwOct; set => dynamicsProcess.SetAndSendFloat(FileOptions.previousHandler, value, out bwOct); }

        public float AbsoluteThresholdDb { get => absoluteThresholdDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.parentMessage, value, out absoluteThresholdDb); }

        public float RelativeThresholdDb { get => relativeThresholdDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.firstTimer, value, out relativeThresholdDb); }

        public float Ratio { get => ratio; set => dynamicsProcess.SetAndSendFloat(FileOptions.colorList, value, out ratio); }

        bool inState;
        bool usePeakDetector;
        DynamicsDspFilterType dspFilterType;
        float freqHz;
        float bwOct;
        float absoluteThresholdDb;
        float relativeThresholdDb;
        float ratio;
    }

    /// <summary>
    /// Gate section: the same side-chain and filter settings as the Comp section, plus
    /// peak-detector, invert, depth and hysteresis settings, each with its own FileOptions code.
    /// </summary>
    public class DynamicsProcessGateSection : IInOutProcess
    {
        private readonly DynamicsProcess dynamicsProcess;

        /// <summary>
        /// Uses the same side-chain defaults as the Comp section, keyed to the owner's Num; depthDb
        /// 0 and hysteresisDb 3 are the defaults found only here.
        /// </summary>
        internal void InitDefaults()
        {
            inState = false;
            useExternalKey = false;
            sideChainInput = dynamicsProcess.Num;
            sideChainInOutFaderGroup = sideChainInput;
            muteSideChain = false;
            filterInState = false;
            dspFilterType = DynamicsDspFilterType.Lp12;
            filterFreqHz = 1000.0f;
            filterBandwidthOct = 1.0f;
            usePeakDetector = false;
            invert = false;
            thresholdDb = 0.0f;
            ratio = 1.0f;
            kneeDb = 3.0f;
            attackMs = 10.0f;
            holdMs = 0.0f;
            releaseMs = 100.0f;
            hysteresisDb = 3.0f;
            depthDb = 0.0f;
        }

        public DynamicsProcessGateSection(DynamicsProcess dynamicsProcess)
        {
            this.dynamicsProcess = dynamicsProcess;
        }

        public bool InState { get => inState; set => dynamicsProcess.SetAndSendBool(FileOptions.managerHandle, value, out inState); }

        public bool UseExternalKey { get => useExternalKey; set => dynamicsProcess.SetAndSendBool(FileOptions.addressHeader, value, out useExternalKey); }

        public int WriteGroup
        {
            get => sideChainInput;
            set => dynamicsProcess.SetAndSendInt(FileOptions.dataSet, value, out sideChainInput);
        }

        public int ReadGroup
        {
            get => sideChainInOutFaderGroup;
            set => dynamicsProcess.SetAndSendInt(FileOptions.captionToken, value, out sideChainInOutFaderGroup);
        }

        public bool MuteSidechain { get => muteSideChain; set => dynamicsProcess.SetAndSendBool(FileOptions.currentName, value, out muteSideChain); }

        public bool FilterInState { get => filterInState; set => dynamicsProcess.SetAndSendBool(FileOptions.currentCaption, value, out filterInState); }

        public DynamicsDspFilterType DspFilterType
        {
            get => dspFilterType;
            set => dynamicsProcess.SetAndSendEnum(FileOptions.firstCategory, value, out dspFilterType);
        }

        public float FilterFreqHz { get => filterFreqHz; set => dynamicsProcess.SetAndSendFloat(FileOptions.reasonCache, value, out filterFreqHz); }

        public float FilterBandwidthOct { get => filterBandwidthOct; set => dynamicsProcess.SetAndSendFloat(FileOptions.captionMap, value, out filterBandwidthOct); }

        public bool UsePeakDetector { get => usePeakDetector; set => dynamicsProcess.SetAndSendBool(FileOptions.activeNode, value, out usePeakDetector); }

        public bool Invert { get => invert; set => dynamicsProcess.SetAndSendBool(FileOptions.lockMap, value, out invert); }

        public float ThresholdDb { get => thresholdDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.syncObjectLength, value, out thresholdDb); }

        public float Ratio { get => ratio; set => dynamicsProcess.SetAndSendFloat(FileOptions.idCache, value, out ratio); }

        /// <summary>
        /// Same 0.01 floor as the Comp knee: any smaller value is raised to 0.01 before the call.
        /// </summary>
        public float KneeDb { get => kneeDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.firstUserData, value < 0.01f ? 0.01f : value, out kneeDb); }

        public float DepthDb { get => depthDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.pathPosition, value, out depthDb); }

        public float AttackMs { get => attackMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.containerSet, value, out attackMs); }

        public float HoldMs { get => holdMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.firstVersion, value, out holdMs); }

        public float ReleaseMs { get => releaseMs; set => dynamicsProcess.SetAndSendFloat(FileOptions.urlHandle, value, out releaseMs); }

        public float HysteresisDb { get => hysteresisDb; set => dynamicsProcess.SetAndSendFloat(FileOptions.nextLine, value, out hysteresisDb); }
        /// <summary>
        /// Private backing fields; within this class they are assigned only by InitDefaults and
        /// through the setters' out arguments.
        /// </summary>
        bool inState;
        bool useExternalKey;
        int sideChainInput;
        int sideChainInOutFaderGroup;
        bool muteSideChain;
        bool filterInState;
        DynamicsDspFilterType dspFilterType;
        float filterFreqHz;
        float filterBandwidthOct;
        bool usePeakDetector;
        bool invert;
        float thresholdDb;
        float ratio;
        float kneeDb;
        float depthDb;
        float attackMs;
        float holdMs;
        float releaseMs;
        float hysteresisDb;
    }
}
