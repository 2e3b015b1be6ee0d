/*
 * Models the DSP engine side as one instance created by Init. The constructor builds one
 * connection per DSP: Main always, plus Backup when redundant DSPs are supported. It also builds
 * the feature handlers chosen by Options flags, 3136 core inputs and outputs, per-connector memory
 * and MIDI controllers, and one ProcessStore per processing type sized from the DspContract. Each
 * AudioEngineConnectionManager runs a loop that connects with the stored IP addresses, handshakes,
 * checks the hardware against the model, may update DSP code, then replays all cached state
 * through ResendAllMessages. IP addresses persist to XML through IpAddressFileMemento, while
 * permission granters and SetActiveDsp control connecting and which DSP is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using AudioEngine;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.AudioEngineLib.Misc;
using PRIRORA.Blacklight;
using PRIRORA.CmdInterp;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IODevice.Memory.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.IO;
using PRIRORA.UtilsLib;

using FixedProcessingResource = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspContract.FixedProcessingResource;
using EffectsResource = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspContract.EffectsResource;
using FixedProcessingType = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspContract.FixedProcessingType;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Holds all engine-side state. Every readonly field is set in the constructor and keeps that
    /// value, including fields left null because an Options flag was off. Other code reaches the
    /// object through Instance after Init has run.
    /// </summary>
    public class AudioEngine
    {
    /// <summary>
    /// Remote MADI connectors occupy indices 0 to 47 (first index 0, count 48), the same range
    /// RemoteMadiConnectorIndices yields; the FX-loop connector follows at index 48.
    /// </summary>
    private const int FirstRemoteMadiConnectorIndex=0;
    private const int NumRemoteMadiConnectors=48;
    /// <summary>
    /// The FX-loop connector, its lock status and its redundancy status all use index 48, the slot
    /// just after the remote connectors. The FxLoop index properties further down yield the same
    /// literal 48, so a change here must be mirrored there.
    /// </summary>
    private const int FirstFxLoopMadiConnectorIndex=48;
    private const int FirstFxLoopLockStatusIndex=48;
    private const int FirstFxLoopRedundancyStatusIndex=48;
    /// <summary>
    /// 48 remote connectors plus the single FX-loop connector give 49. This sizes
    /// ioMemoryControllers, midiControllers and the MADI redundancy control, and feeds
    /// NumRoutableCoreIOs.
    /// </summary>
    private const int NumMadiConnectors=49;
    /// <summary>
    /// MADI ports are numbered from 0 for the lock-status handler and the redundancy control, while
    /// Blacklight port redundancy starts at 1.
    /// </summary>
    private const int FirstMadiPortIndex=0;
    private const int FirstBlacklightPortIndex=1;
    public const int MaxIOSlotsPerMadiConnector=64;
    /// <summary>
    /// Worked value: 49 connectors x 64 slots = 3136. This is the number of IOCoreInput and
    /// RoutedCoreOutput objects the constructor creates, each tagged with its position 0..3135.
    /// </summary>
    private const int NumRoutableCoreIOs=NumMadiConnectors*MaxIOSlotsPerMadiConnector;
    /// <summary>
    /// Argument names for console commands. ProgramIoDevice reads arguments back through the same
    /// constants it declared them with, so declaration and lookup always match.
    /// </summary>
    private const string CardIndexArgName="card index";
    private const string LocalArgName="loca;";
    /// <summary>
    /// Shared by the SETMADIRED declaration and SetMadiRedundancy's lookup.
    /// </summary>
    private const string StateArgName="state";
    private const string StateArgDescription="True or false";
    /// <summary>
    /// Address table keyed by DSP rank, then by network rank. The constructor seeds it from its
    /// default arguments and LoadIpAddresses replaces whole rank entries from the file.
    /// SetIpAddrStrings edits and saves it, and each reconnection loop reads it before every
    /// connect attempt.
    /// </summary>
    private readonly Dictionary<RedundancyRank,Dictionary<NetworkRank,string>> dspIpAddrStrings;
    /// <summary>
    /// Holds either one connection (Main) or two (Main and Backup), depending on
    /// SupportsRedundantDsp. Nearly every handler and controller built in the constructor is given
    /// this object, so it must exist before them.
    /// </summary>
    private readonly DspConnections dspConnections;
    /// <summary>
    /// Allocated once in the constructor and reused: SendPowerStatusRequest sends this same
    /// instance from the reconnection loop on each pass that ends connected.
    /// </summary>
    private readonly TxMessage powerStatusRequestMessage;
    /// <summary>
    /// Load monitor shared by the SH and RES test commands; both pass it the connection the user
    /// selected.
    /// </summary>
    private readonly DspLoadMonitor loadMonitor;
    /// <summary>
    /// blacklightStatusMonitor and ioStatusMonitor exist only for the live family, and
    /// blacklightDeviceMonitor for live or broadcast; otherwise they are null.
    /// ResetDeviceStatusIfNoDspConnected checks each one for null before resetting it.
    /// </summary>
    private readonly External051CardFirmwareController blacklightStatusMonitor;
    private readonly Internal051CardFirmwareUpdater ioStatusMonitor;
    private readonly External151CardFirmwareController blacklightDeviceMonitor;
    /// <summary>
    /// Created for every system, before the family branch, because IOFirmwareUpdater takes it.
    /// </summary>
    private readonly ClockControl clockControl;
    /// <summary>
    /// The lock-status and redundancy handlers are created only when the matching Options flag is
    /// set and stay null otherwise. ResendAllMessages tests the redundancy controls for null before
    /// using them.
    /// </summary>
    private readonly MadiPortsLockStatusPushHandler madiPortsLockStatus;
    private readonly BlacklightPortsLockStatusPushHandler blacklightPortsLockStatus;
    private readonly MadiPortsRedundancyControl madiPortsRedundancyControl;
    private readonly BlacklightPortsRedundancyControl blacklightPortsRedundancyControl;
    /// <summary>
    /// Declared as the base type because its concrete class depends on the product family: one
    /// handler class for live, another for broadcast, null for neither. The firmware controllers
    /// built from it share this one instance.
    /// </summary>
    private readonly BlacklightStatusPushHandler blacklightStatusPushHandler;
    private readonly LiveDanteExpansionMacAddressPushHandler liveDanteExpansionAnnouncer;
    /// <summary>
    /// Built after the controller loop, from the complete ioMemoryControllers array.
    /// </summary>
    private readonly IOMemoryPushManager memoryControllersRegistration;
    /// <summary>
    /// Optional handlers: each is null unless its Options flag is on. ResendAllMessages checks the
    /// controllers among them for null.
    /// </summary>
    private readonly MidiDataPushHandler midiFromMadiHandler;
    private readonly DanteSampleRatePushHandler danteSampleRatePushHandler;
    private readonly DanteBrooklynSrcController danteBrooklynSrcController;
    private readonly DanteHcSrcStateController danteHcSrcStateController;
    private readonly DanteHcSyncStateController danteHcSyncStateController;
    private readonly DspPsuStatusMessageHandler dspPsuStatusMessageHandler;
    /// <summary>
    /// Live family only; null on other systems, like liveDanteExpansionAnnouncer.
    /// </summary>
    private readonly IOFirmwareUpdater ioFirmwareUpdater;
    private readonly PhysicalPortModeHardwareController physicalPortModeHardwareController;
    /// <summary>
    /// Created after the stores because the constructor sizes them from the auto BPM store count
    /// and the signal detector rack maximum.
    /// </summary>
    private readonly AutoBpmDataPushReceiver autoBpmDataPushReceiver;
    private readonly SignalDetectorRxMessageHandler signalDetectorRxMessageHandler;
    /// <summary>
    /// One ProcessStore per processing type. Each gets the same send destination and a capacity
    /// taken from the DspContract for the startup model and sample rate. Core console types use
    /// fixed-processing counts, the rest use effects-rack maxima. This class never recomputes the
    /// capacities after construction.
    /// </summary>
    private readonly ProcessStore<SampleMeter> sampleMeters;
    private readonly ProcessStore<AdderProcess> adders;
    private readonly ProcessStore<FaderProcess> faders;
    private readonly ProcessStore<EqProcess> eqs;
    private readonly ProcessStore<AllPassProcess> allPasses;
    private readonly ProcessStore<CompProcess> comps;
    private readonly ProcessStore<GateProcess> gates;
    private readonly ProcessStore<LongDelayProcess> longDelays;
    private readonly ProcessStore<BusProcess> buses;
    private readonly ProcessStore<Dynamics1Process> dynamics1;
    private readonly ProcessStore<Dynamics2Process> dynamics2;
    private readonly ProcessStore<AutoFaderProcess> autoFaders;
    private readonly ProcessStore<AutoMixMemberProcess> autoMixMembers;
    private readonly ProcessStore<AutoMixGroupProcess> autoMixGroups;
    private readonly ProcessStore<MonitorSectionProcess> monitorSections;
    private readonly ProcessStore<StudioMonitorProcess> studioMonitors;
    private readonly ProcessStore<FftOverlayProcess> fftOverlays;
    private readonly ProcessStore<FunctionGeneratorProcess> functionGenerators;
    private readonly ProcessStore<FunctionGeneratorPlusProcess> functionGeneratorPluses;
    private readonly ProcessStore<GraphicProcess> graphics;
    private readonly ProcessStore<ReverbProcess> reverbs;
    private readonly ProcessStore<DeEsserProcess> deEssers;
    private readonly ProcessStore<Parametric10EqProcess> parametric10Eqs;
    private readonly ProcessStore<Parametric6EqProcess> parametric6Eqs;
    private readonly ProcessStore<BusCompProcess> busComps;
    private readonly ProcessStore<ShortSimpleDelayProcess> shortSimpleDelays;
    private readonly ProcessStore<LongSimpleDelayProcess> longSimpleDelays;
    private readonly ProcessStore<Multi6TapDelayProcess> multi6TapDelays;
    private readonly ProcessStore<Multi4TapDelayProcess> multi4TapDelays;
    private readonly ProcessStore<Multi2TapDelayProcess> multi2TapDelays;
    private readonly ProcessStore<DynamicEq4Process> dynamicEq4s;
    private readonly ProcessStore<DynamicEq2Process> dynamicEq2s;
    private readonly ProcessStore<DynamicEq1Process> dynamicEq1s;
    private readonly ProcessStore<ChorusVocalProcess> chorusesVocal;
    private readonly ProcessStore<ChorusGuitarProcess> chorusesGuitar;
    private readonly ProcessStore<ChorusStereoProcess> chorusesStereo;
    private readonly ProcessStore<ChorusBandSplitProcess> chorusesBandSplit;
    private readonly ProcessStore<DeNoiserProcess> deNoisers;
    private readonly ProcessStore<PhaserClassicProcess> phasersClassic;
    private readonly ProcessStore<FlangerClassicProcess> flangersClassic;
    private readonly ProcessStore<FlangerEnvelopeProcess> flangersEnvelope;
    private readonly ProcessStore<FlangerBandsplitProcess> flangersBandsplit;
    private readonly ProcessStore<FlangerPanningProcess> flangersPanning;
    private readonly ProcessStore<ListenMicCompProcess> listenMicComps;
    private readonly ProcessStore<PitchShifterProcess> pitchShifters;
    private readonly ProcessStore<VhdProcess> vhds;
    private readonly ProcessStore<TransientShaperProcess> transientShapers;
    private readonly ProcessStore<EnhancerProcess> enhancers;
    private readonly ProcessStore<RtaProcess> rtas;
    private readonly ProcessStore<FftAnalyserProcess> fftAnalysers;
    private readonly ProcessStore<ReverbGatedProcess> reverbsGated;
    private readonly ProcessStore<ReverbHallOriginalProcess> reverbsHallOriginal;
    private readonly ProcessStore<ReverbHallRecordingRoomProcess> reverbsHallRecordingRoom;
    private readonly ProcessStore<ReverbHallStadiumProcess> reverbsHallStadium;
    private readonly ProcessStore<ReverbHallCathedralProcess> reverbsHallCathedral;
    private readonly ProcessStore<ReverbHallTightProcess> reverbsHallTight;
    private readonly ProcessStore<ReverbHallAmbientProcess> reverbsHallAmbient;
    private readonly ProcessStore<ReverbPlateProcess> reverbsPlate;
    private readonly ProcessStore<SplMeterProcess> splMeters;
    private readonly ProcessStore<AutoGainProcess> autoGains;
    private readonly ProcessStore<DrawEQProcess> drawEqs;
    private readonly ProcessStore<MultiBandCompProcess> multiBandComps;
    private readonly ProcessStore<RackGateProcess> rackGates;
    private readonly ProcessStore<ReverbDegenProcess> reverbsDegen;
    private readonly ProcessStore<LissajousPhaseScopeProcess> lissajousPhaseScopes;
    private readonly ProcessStore<JellyfishPhaseScopeProcess> jellyfishPhaseScopes;
    private readonly ProcessStore<AmpCabProcess> ampCabs;
    private readonly ProcessStore<BassAmpProcess> bassAmps;
    private readonly ProcessStore<TapeEchoProcess> tapeEchos;
    private readonly ProcessStore<MEq8Process> mEq8s;
    private readonly ProcessStore<MEq16Process> mEq16s;
    private readonly ProcessStore<MEq24Process> mEq24s;
    private readonly ProcessStore<PingPongDelayProcess> pingPongDelays;
    private readonly ProcessStore<StereoMonitoringProcess> stereoMonitorings;
    private readonly ProcessStore<MultiFormatMonitoringProcess> multiFormatMonitorings;
    private readonly ProcessStore<AutoBpmProcess> autoBpms;
    private readonly ProcessStore<BlitsGeneratorProcess> blitsGenerators;
    private readonly ProcessStore<StereoIdentGeneratorProcess> stereoIdentGenerators;
    private readonly ProcessStore<UpMixerProcess> upMixers;
    private readonly ProcessStore<DownMixerProcess> downMixers;
    private readonly ProcessStore<ShortBasicDelayProcess> shortBasicDelays;
    private readonly ProcessStore<LongBasicDelayProcess> longBasicDelays;
    private readonly ProcessStore<LoudnessMeterProcess> loudnessMeters;
    private readonly ProcessStore<TruePeakMeterProcess> truePeakMeters;
    private readonly ProcessStore<SummerProcess> summers;
    private readonly ProcessStore<SubSynthProcess> subSynths;
    private readonly ProcessStore<AmbisonicsEncoderProcess> ambisonicsEncoders;
    private readonly ProcessStore<AmbisonicsDecoderProcess> ambisonicsDecoders;
    private readonly ProcessStore<AmbisonicsDecoder2Process> ambisonicsDecoders2;
    private readonly ProcessStore<AutoPanProcess> autoPans;
    private readonly ProcessStore<TfAnalyserProcess> tfAnalysers;
    private readonly ProcessStore<AmbisonicsTranscoderProcess> ambisonicsTranscoders;
    private readonly ProcessStore<SignalDetectorProcess> signalDetectors;
    private readonly ProcessStore<BbcPpmProcess> bbcPpms;
    private readonly ProcessStore<BinauralRendererProcess> binauralRenderers;
    private readonly ProcessStore<MatrixMixerProcess> matrixMixers;
    private readonly ProcessStore<BlitzerProcess> blitzers;
    private readonly ProcessStore<PrimarySourceExpanderProcess> primarySourceExpanders;
    private readonly ProcessStore<LtRtDownMixerProcess> ltRtDownMixers;
    private readonly ProcessStore<LtRtDecoderProcess> ltRtDecoders;
    /// <summary>
    /// Copied from the constructor argument. StartReconnectionThreads starts threads only when both
    /// this and ProcessUtil.ConnectToDsp are true.
    /// </summary>
    private readonly bool shouldConnectToDsp;
    /// <summary>
    /// A field initializer, so it is computed before the constructor body runs and is ready for the
    /// Blacklight lock-status and redundancy handlers. Its value is twice the maximum
    /// BlacklightPort regularity.
    /// </summary>
    private readonly int numBlacklightPorts=AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort)*2;
    /// <summary>
    /// One manager per DSP rank that has a connection, filled in the constructor. A missing key
    /// means that rank has no DSP on this system, which GetPerConnectionManager reports as null.
    /// </summary>
    private readonly Dictionary<RedundancyRank, AudioEngineConnectionManager> connectionManagers=new Dictionary<RedundancyRank, AudioEngineConnectionManager>();
    /// <summary>
    /// Indexed by connector 0..48. GetIOMemoryController and GetMidiController return null for an
    /// index at or above the length.
    /// </summary>
    private readonly EngineIOMemoryController[] ioMemoryControllers=new EngineIOMemoryController[NumMadiConnectors];
    private readonly MidiDataController[] midiControllers=new MidiDataController[NumMadiConnectors];
    /// <summary>
    /// List position equals the index passed to each object's constructor. GetIndexedInputs and
    /// GetIndexedOutputs rely on this when copying ranges by position.
    /// </summary>
    private readonly List<IOCoreInput> coreInputs=new List<IOCoreInput>();
    private readonly List<RoutedCoreOutput> coreOutputs=new List<RoutedCoreOutput>();
    /// <summary>
    /// Order matters. Addresses are loaded first, and dspConnections is built before every object
    /// that takes it. clockControl comes before IOFirmwareUpdater, and the connection managers come
    /// before SetActiveDsp, which fails without a manager. The stores come before the receivers
    /// sized from them, and commands are registered last.
    /// </summary>
    public AudioEngine(bool connectToDsp,Model modelForInit,ISystemSampleRateProvider sampleRateProvider,string monitorFile,Dictionary<DspHardwareVariant,string> hwVarToAppFile,string defaultMainDspPrimaryIpAddr,string defaultMainDspSecondaryIpAddr,string defaultBackupDspPrimaryIpAddr,string defaultBackupDspSecondaryIpAddr){
    shouldConnectToDsp=connectToDsp;
    // Defaults from the arguments; Init passes empty strings when its caller gives none. An empty
    // pair stops the reconnection loop from attempting that DSP at all.
    dspIpAddrStrings=new Dictionary<RedundancyRank,Dictionary<NetworkRank,string>>{{RedundancyRank.Main,MakeIpAddrStrings(defaultMainDspPrimaryIpAddr,defaultMainDspSecondaryIpAddr)},{RedundancyRank.Backup,MakeIpAddrStrings(defaultBackupDspPrimaryIpAddr,defaultBackupDspSecondaryIpAddr)}};
    // Overwrites the seeded entry for any rank present in the file, or writes the seeded defaults
    // to a new file when none exists.
    LoadIpAddresses();
    // With redundancy the two connections get the Main and Backup ranks. Otherwise there is a
    // single Main connection, and GetSelectedConnection handles the Backup lookup returning null.
    dspConnections=Options.Options.SupportsRedundantDsp?new DspConnections(new Connection("T-Engine 1 OCP",RedundancyRank.Main),new Connection("T-Engine 2 OCP",RedundancyRank.Backup)):new DspConnections(new Connection("OCP",RedundancyRank.Main));
    // Fixed message arguments with nothing added to the payload; built here once so every later
    // power status request reuses it.
    powerStatusRequestMessage=TxMessage.Allocate(12,128);
    loadMonitor=new DspLoadMonitor(dspConnections);
    if (Options.Options.SupportsMadiLockStatus)
    madiPortsLockStatus=new MadiPortsLockStatusPushHandler(dspConnections,FirstMadiPortIndex);
    if (Options.Options.SupportsBlacklightLockStatus)
    blacklightPortsLockStatus=new BlacklightPortsLockStatusPushHandler(dspConnections,numBlacklightPorts);
    if (Options.Options.SupportsRedundantMadi)
    madiPortsRedundancyControl=new MadiPortsRedundancyControl(dspConnections,NumMadiConnectors,FirstMadiPortIndex);
    if (Options.Options.SupportsRedundantBlacklight)
    blacklightPortsRedundancyControl=new BlacklightPortsRedundancyControl(dspConnections,FirstBlacklightPortIndex,numBlacklightPorts);
    clockControl=new ClockControl(dspConnections,sampleRateProvider);
    // Live is tested before broadcast. If neither flag is set, every field assigned in these
    // branches stays null.
    if (Options.Options.IsLiveFamily){
    blacklightStatusPushHandler=new BackstageDanteStatusPushHandler(dspConnections);
    liveDanteExpansionAnnouncer=new LiveDanteExpansionMacAddressPushHandler(dspConnections);
    // Both firmware controllers are built on the status push handler created just above, so that
    // handler must be assigned first.
    blacklightStatusMonitor=new External051CardFirmwareController(blacklightStatusPushHandler);
    ioStatusMonitor=new Internal051CardFirmwareUpdater(dspConnections);
    blacklightDeviceMonitor=new External151CardFirmwareController(blacklightStatusPushHandler);
    ioFirmwareUpdater=new IOFirmwareUpdater(dspConnections,clockControl);
    physicalPortModeHardwareController=new PhysicalPortModeHardwareController(dspConnections);
    }else if (Options.Options.IsBroadcastFamily){
    blacklightStatusPushHandler=new BlacklightPortsStatusPushHandler(dspConnections);
    blacklightDeviceMonitor=new External151CardFirmwareController(blacklightStatusPushHandler);
    }
    ISendsToConnections destination;
    DspContract dspContract;
    FixedProcessingResource fixedProcessing;
    EffectsResource effects;
    SampleRate sampleRate;
    // Creates 3136 inputs and 3136 outputs with indices 0 to 3135, in list order, so index and
    // position agree.
    for (int index=0;index<NumRoutableCoreIOs;index++){
    coreInputs.Add(new IOCoreInput(index));
    coreOutputs.Add(new RoutedCoreOutput(dspConnections,index));
    }
    // Creates one memory controller and one MIDI controller per connector, stored at the
    // connector's index, so the push handlers built next see complete arrays.
    for (int index=0;index<NumMadiConnectors;index++){
    EngineIOMemoryController memoryController=new EngineIOMemoryController(dspConnections,index);
    ioMemoryControllers[index]=memoryController;
    MidiDataController midiController=new MidiDataController(dspConnections,index);
    midiControllers[index]=midiController;
    }
    memoryControllersRegistration=new IOMemoryPushManager(dspConnections,ioMemoryControllers);
    // The MIDI push handler receives the same midiControllers array that GetMidiController and
    // SendMidiMessage use.
    if (Options.Options.SupportsMidiFromMadiConnectors)
    midiFromMadiHandler=new MidiDataPushHandler(dspConnections,midiControllers);
    if (Options.Options.HasDanteBrooklynOnSoundCard){
    danteSampleRatePushHandler=new DanteSampleRatePushHandler(dspConnections);
    danteBrooklynSrcController=new DanteBrooklynSrcController(dspConnections);
    }
    if (Options.Options.CanConfigureDanteHcClockingOverBlacklight){
    danteHcSyncStateController=new DanteHcSyncStateController(dspConnections);
    danteHcSrcStateController=new DanteHcSrcStateController(dspConnections);
    }
    if (Options.Options.SupportsDspPsuStatusMessages)
    dspPsuStatusMessageHandler=new DspPsuStatusMessageHandler(dspConnections);
    // The instance is not stored, and nothing in this class refers to it again.
    new DspSoundcardBootErrorMessageHandler(dspConnections);
    // Iterates only ranks that have a connection, so a non-redundant system gets a single Main
    // manager. Each manager's constructor registers its message handlers on its own connection.
    foreach (RedundancyRank redundancyRank in dspConnections.RedundancyRanksWithConnections){
    Connection dspConnection=dspConnections.GetConnection(redundancyRank);
    AudioEngineConnectionManager connectionManager=new AudioEngineConnectionManager(this,dspConnection,monitorFile,hwVarToAppFile);
    connectionManagers.Add(redundancyRank,connectionManager);
    }
    // If SoleConnection is non-null, the stores send straight to that one connection. Otherwise
    // the DspConnections object itself becomes the ISendsToConnections destination.
    destination=dspConnections.SoleConnection??dspConnections as ISendsToConnections;
    // When ProcessUtil.ConnectToDsp is false, the maximum-numbers contract is used, so the stores
    // get their largest capacities regardless of the model.
    dspContract=GetDspContract(modelForInit);
    fixedProcessing=dspContract.FixedProcessing;
    effects=dspContract.Effects;
    // The sample rate at construction time. Every capacity below is looked up for this rate only.
    sampleRate=sampleRateProvider.CurrentSampleRate;
    // Fixed-processing types: counts come from the contract's FixedProcessing table at the current
    // sample rate.
    sampleMeters=new ProcessStore<SampleMeter>(destination,fixedProcessing.GetNum(FixedProcessingType.SampleMeter,sampleRate));
    adders=new ProcessStore<AdderProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Adder,sampleRate));
    faders=new ProcessStore<FaderProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Fader,sampleRate));
    eqs=new ProcessStore<EqProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Eq,sampleRate));
    comps=new ProcessStore<CompProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Comp,sampleRate));
    gates=new ProcessStore<GateProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Gate,sampleRate));
    longDelays=new ProcessStore<LongDelayProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.LongDelay,sampleRate));
    buses=new ProcessStore<BusProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.Bus,sampleRate));
    dynamics1=new ProcessStore<Dynamics1Process>(destination,fixedProcessing.GetNum(FixedProcessingType.Dynamics1,sampleRate));
    dynamics2=new ProcessStore<Dynamics2Process>(destination,fixedProcessing.GetNum(FixedProcessingType.Dynamics2,sampleRate));
    autoFaders=new ProcessStore<AutoFaderProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.AutoFader,sampleRate));
    autoMixMembers=new ProcessStore<AutoMixMemberProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.AutoMixMember,sampleRate));
    autoMixGroups=new ProcessStore<AutoMixGroupProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.AutoMixGroup,sampleRate));
    monitorSections=new ProcessStore<MonitorSectionProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.MonitorSection,sampleRate));
    studioMonitors=new ProcessStore<StudioMonitorProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.StudioMonitor,sampleRate));
    fftOverlays=new ProcessStore<FftOverlayProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.FFTOverlay,sampleRate));
    // All-pass capacity comes from fixed processing on live DSPs and from the effects rack on
    // broadcast DSPs. When neither option holds, the field is left null.
    if (Options.Options.UsesLiveDsp)
    allPasses=new ProcessStore<AllPassProcess>(destination,fixedProcessing.GetNum(FixedProcessingType.AllPass,sampleRate));
    else if (Options.Options.UsesBroadcastDsp)
    allPasses=new ProcessStore<AllPassProcess>(destination,effects.GetMaxNum(EffectsRackType.AllPass,sampleRate));
    // Effects-rack types: each capacity is the rack maximum for its EffectsRackType at this sample
    // rate.
    functionGenerators=new ProcessStore<FunctionGeneratorProcess>(destination,effects.GetMaxNum(EffectsRackType.FunctionGenerator,sampleRate));
    functionGeneratorPluses=new ProcessStore<FunctionGeneratorPlusProcess>(destination,effects.GetMaxNum(EffectsRackType.FunctionGeneratorPlus,sampleRate));
    graphics=new ProcessStore<GraphicProcess>(destination,effects.GetMaxNum(EffectsRackType.Graphic,sampleRate));
    reverbs=new ProcessStore<ReverbProcess>(destination,effects.GetMaxNum(EffectsRackType.Reverb,sampleRate));
    deEssers=new ProcessStore<DeEsserProcess>(destination,effects.GetMaxNum(EffectsRackType.DeEsser,sampleRate));
    parametric10Eqs=new ProcessStore<Parametric10EqProcess>(destination,effects.GetMaxNum(EffectsRackType.Parametric10Eq,sampleRate));
    parametric6Eqs=new ProcessStore<Parametric6EqProcess>(destination,effects.GetMaxNum(EffectsRackType.Parametric6Eq,sampleRate));
    busComps=new ProcessStore<BusCompProcess>(destination,effects.GetMaxNum(EffectsRackType.BusComp,sampleRate));
    shortSimpleDelays=new ProcessStore<ShortSimpleDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.SimpleShortDelay,sampleRate));
    longSimpleDelays=new ProcessStore<LongSimpleDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.SimpleLongDelay,sampleRate));
    multi6TapDelays=new ProcessStore<Multi6TapDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.SixTapMultiTapDelay,sampleRate));
    multi4TapDelays=new ProcessStore<Multi4TapDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.FourTapMultiTapDelay,sampleRate));
    multi2TapDelays=new ProcessStore<Multi2TapDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.TwoTapMultiTapDelay,sampleRate));
    dynamicEq4s=new ProcessStore<DynamicEq4Process>(destination,effects.GetMaxNum(EffectsRackType.DynamicEqFourBand,sampleRate));
    dynamicEq2s=new ProcessStore<DynamicEq2Process>(destination,effects.GetMaxNum(EffectsRackType.DynamicEqTwoBand,sampleRate));
    dynamicEq1s=new ProcessStore<DynamicEq1Process>(destination,effects.GetMaxNum(EffectsRackType.DynamicEqOneBand,sampleRate));
    chorusesVocal=new ProcessStore<ChorusVocalProcess>(destination,effects.GetMaxNum(EffectsRackType.VocalChorus,sampleRate));
    chorusesGuitar=new ProcessStore<ChorusGuitarProcess>(destination,effects.GetMaxNum(EffectsRackType.GuitarChorus,sampleRate));
    chorusesStereo=new ProcessStore<ChorusStereoProcess>(destination,effects.GetMaxNum(EffectsRackType.StereoChorus,sampleRate));
    chorusesBandSplit=new ProcessStore<ChorusBandSplitProcess>(destination,effects.GetMaxNum(EffectsRackType.BandSplitChorus,sampleRate));
    deNoisers=new ProcessStore<DeNoiserProcess>(destination,effects.GetMaxNum(EffectsRackType.DeNoiser,sampleRate));
    phasersClassic=new ProcessStore<PhaserClassicProcess>(destination,effects.GetMaxNum(EffectsRackType.PhaserClassic,sampleRate));
    flangersClassic=new ProcessStore<FlangerClassicProcess>(destination,effects.GetMaxNum(EffectsRackType.ClassicFlanger,sampleRate));
    flangersEnvelope=new ProcessStore<FlangerEnvelopeProcess>(destination,effects.GetMaxNum(EffectsRackType.EnvelopeFlanger,sampleRate));
    flangersBandsplit=new ProcessStore<FlangerBandsplitProcess>(destination,effects.GetMaxNum(EffectsRackType.BandSplitFlanger,sampleRate));
    flangersPanning=new ProcessStore<FlangerPanningProcess>(destination,effects.GetMaxNum(EffectsRackType.PanningFlanger,sampleRate));
    listenMicComps=new ProcessStore<ListenMicCompProcess>(destination,effects.GetMaxNum(EffectsRackType.ListenMicComp,sampleRate));
    pitchShifters=new ProcessStore<PitchShifterProcess>(destination,effects.GetMaxNum(EffectsRackType.PitchShifter,sampleRate));
    vhds=new ProcessStore<VhdProcess>(destination,effects.GetMaxNum(EffectsRackType.VHDSaturate,sampleRate));
    transientShapers=new ProcessStore<TransientShaperProcess>(destination,effects.GetMaxNum(EffectsRackType.Transient,sampleRate));
    enhancers=new ProcessStore<EnhancerProcess>(destination,effects.GetMaxNum(EffectsRackType.Enhancer,sampleRate));
    rtas=new ProcessStore<RtaProcess>(destination,effects.GetMaxNum(EffectsRackType.RTA,sampleRate));
    fftAnalysers=new ProcessStore<FftAnalyserProcess>(destination,effects.GetMaxNum(EffectsRackType.FFTAnalyser,sampleRate));
    reverbsGated=new ProcessStore<ReverbGatedProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInGatedReverb,sampleRate));
    reverbsHallOriginal=new ProcessStore<ReverbHallOriginalProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbOriginal,sampleRate));
    reverbsHallRecordingRoom=new ProcessStore<ReverbHallRecordingRoomProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbRecordingRoom,sampleRate));
    reverbsHallStadium=new ProcessStore<ReverbHallStadiumProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbStadium,sampleRate));
    reverbsHallCathedral=new ProcessStore<ReverbHallCathedralProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbCathedral,sampleRate));
    reverbsHallTight=new ProcessStore<ReverbHallTightProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbTight,sampleRate));
    reverbsHallAmbient=new ProcessStore<ReverbHallAmbientProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInHallReverbAmbient,sampleRate));
    reverbsPlate=new ProcessStore<ReverbPlateProcess>(destination,effects.GetMaxNum(EffectsRackType.BuiltInPlateReverb,sampleRate));
    splMeters=new ProcessStore<SplMeterProcess>(destination,effects.GetMaxNum(EffectsRackType.SplMeter,sampleRate));
    // One store serves three rack types, so its capacity is their sum. For example, maxima of 2, 1
    // and 3 give 6 slots.
    autoGains=new ProcessStore<AutoGainProcess>(destination,effects.GetMaxNum(EffectsRackType.ExternalAutoGain,sampleRate)+effects.GetMaxNum(EffectsRackType.ExternalTtlAutoGain,sampleRate)+effects.GetMaxNum(EffectsRackType.InternalAutoGain,sampleRate));
    drawEqs=new ProcessStore<DrawEQProcess>(destination,effects.GetMaxNum(EffectsRackType.DrawEq,sampleRate));
    multiBandComps=new ProcessStore<MultiBandCompProcess>(destination,effects.GetMaxNum(EffectsRackType.MultiBandCompressor,sampleRate));
    rackGates=new ProcessStore<RackGateProcess>(destination,effects.GetMaxNum(EffectsRackType.RackGate,sampleRate));
    reverbsDegen=new ProcessStore<ReverbDegenProcess>(destination,effects.GetMaxNum(EffectsRackType.DegenVerb,sampleRate));
    lissajousPhaseScopes=new ProcessStore<LissajousPhaseScopeProcess>(destination,effects.GetMaxNum(EffectsRackType.LissajousPhaseScope,sampleRate));
    jellyfishPhaseScopes=new ProcessStore<JellyfishPhaseScopeProcess>(destination,effects.GetMaxNum(EffectsRackType.JellyfishPhaseScope,sampleRate));
    ampCabs=new ProcessStore<AmpCabProcess>(destination,effects.GetMaxNum(EffectsRackType.AmpCabinet,sampleRate));
    bassAmps=new ProcessStore<BassAmpProcess>(destination,effects.GetMaxNum(EffectsRackType.BassAmp,sampleRate));
    tapeEchos=new ProcessStore<TapeEchoProcess>(destination,effects.GetMaxNum(EffectsRackType.TapeEcho,sampleRate));
    mEq8s=new ProcessStore<MEq8Process>(destination,effects.GetMaxNum(EffectsRackType.MEq8,sampleRate));
    mEq16s=new ProcessStore<MEq16Process>(destination,effects.GetMaxNum(EffectsRackType.MEq16,sampleRate));
    mEq24s=new ProcessStore<MEq24Process>(destination,effects.GetMaxNum(EffectsRackType.MEq24,sampleRate));
    pingPongDelays=new ProcessStore<PingPongDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.PingPongDelay,sampleRate));
    stereoMonitorings=new ProcessStore<StereoMonitoringProcess>(destination,effects.GetMaxNum(EffectsRackType.StereoMonitoring,sampleRate));
    multiFormatMonitorings=new ProcessStore<MultiFormatMonitoringProcess>(destination,effects.GetMaxNum(EffectsRackType.MultiFormatMonitoring,sampleRate));
    autoBpms=new ProcessStore<AutoBpmProcess>(destination,effects.GetMaxNum(EffectsRackType.AutoBpm,sampleRate));
    blitsGenerators=new ProcessStore<BlitsGeneratorProcess>(destination,effects.GetMaxNum(EffectsRackType.BlitsGenerator,sampleRate));
    stereoIdentGenerators=new ProcessStore<StereoIdentGeneratorProcess>(destination,effects.GetMaxNum(EffectsRackType.StereoIdentGenerator,sampleRate));
    upMixers=new ProcessStore<UpMixerProcess>(destination,effects.GetMaxNum(EffectsRackType.UpMixer,sampleRate));
    // Both down-mixer rack types share one store sized to the sum of their maxima.
    downMixers=new ProcessStore<DownMixerProcess>(destination,effects.GetMaxNum(EffectsRackType.DownMixer,sampleRate)+effects.GetMaxNum(EffectsRackType.DownMixer51,sampleRate));
    shortBasicDelays=new ProcessStore<ShortBasicDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.ShortBasicDelay,sampleRate));
    longBasicDelays=new ProcessStore<LongBasicDelayProcess>(destination,effects.GetMaxNum(EffectsRackType.LongBasicDelay,sampleRate));
    loudnessMeters=new ProcessStore<LoudnessMeterProcess>(destination,effects.GetMaxNum(EffectsRackType.LoudnessMeter,sampleRate));
    truePeakMeters=new ProcessStore<TruePeakMeterProcess>(destination,effects.GetMaxNum(EffectsRackType.TruePeakMeter,sampleRate));
    summers=new ProcessStore<SummerProcess>(destination,effects.GetMaxNum(EffectsRackType.Summer,sampleRate));
    subSynths=new ProcessStore<SubSynthProcess>(destination,effects.GetMaxNum(EffectsRackType.SubSynth,sampleRate));
    ambisonicsEncoders=new ProcessStore<AmbisonicsEncoderProcess>(destination,effects.GetMaxNum(EffectsRackType.AmbisonicsEncoder,sampleRate));
    ambisonicsDecoders=new ProcessStore<AmbisonicsDecoderProcess>(destination,effects.GetMaxNum(EffectsRackType.AmbisonicsDecoder,sampleRate));
    ambisonicsDecoders2=new ProcessStore<AmbisonicsDecoder2Process>(destination,effects.GetMaxNum(EffectsRackType.AmbisonicsDecoderNew,sampleRate));
    autoPans=new ProcessStore<AutoPanProcess>(destination,effects.GetMaxNum(EffectsRackType.AutoPan,sampleRate));
    tfAnalysers=new ProcessStore<TfAnalyserProcess>(destination,effects.GetMaxNum(EffectsRackType.TransferFunctionAnalyser,sampleRate));
    ambisonicsTranscoders=new ProcessStore<AmbisonicsTranscoderProcess>(destination,effects.GetMaxNum(EffectsRackType.AmbisonicsTranscoder,sampleRate));
    signalDetectors=new ProcessStore<SignalDetectorProcess>(destination,effects.GetMaxNum(EffectsRackType.SignalDetector,sampleRate));
    bbcPpms=new ProcessStore<BbcPpmProcess>(destination,effects.GetMaxNum(EffectsRackType.BbcPpm,sampleRate));
    // The three binaural renderer rack types share one store whose capacity is their summed
    // maxima.
    binauralRenderers=new ProcessStore<BinauralRendererProcess>(destination,effects.GetMaxNum(EffectsRackType.BinauralRenderer,sampleRate)+effects.GetMaxNum(EffectsRackType.BinauralRendererStereo,sampleRate)+effects.GetMaxNum(EffectsRackType.BinauralRendererLR,sampleRate));
    // Both matrix mixer formats share one store, sized to the sum of the two maxima.
    matrixMixers=new ProcessStore<MatrixMixerProcess>(destination,effects.GetMaxNum(EffectsRackType.MatrixMixer51,sampleRate)+effects.GetMaxNum(EffectsRackType.MatrixMixer72,sampleRate));
    blitzers=new ProcessStore<BlitzerProcess>(destination,effects.GetMaxNum(EffectsRackType.Blitzer,sampleRate));
    primarySourceExpanders=new ProcessStore<PrimarySourceExpanderProcess>(destination,effects.GetMaxNum(EffectsRackType.PrimarySourceExpander,sampleRate));
    ltRtDownMixers=new ProcessStore<LtRtDownMixerProcess>(destination,effects.GetMaxNum(EffectsRackType.LtRtDownMixer,sampleRate));
    ltRtDecoders=new ProcessStore<LtRtDecoderProcess>(destination,effects.GetMaxNum(EffectsRackType.LtRtDecoder,sampleRate));
    // Sized from the auto BPM store's total count, so it must follow that store's creation.
    autoBpmDataPushReceiver=new AutoBpmDataPushReceiver(dspConnections,autoBpms.GetTotalCount());
    // Uses the same rack maximum as the signalDetectors store, keeping the receiver's size in step
    // with the store.
    signalDetectorRxMessageHandler=new SignalDetectorRxMessageHandler(dspConnections,effects.GetMaxNum(EffectsRackType.SignalDetector,sampleRate));
    // These handlers are not stored. Each receives a store through its public property, a fixed
    // numeric argument and the connections.
    new RunningStateMessageHandler<BlitsGeneratorProcess>(BlitsGenerators, 7821, dspConnections);
    new RunningStateMessageHandler<LoudnessMeterProcess>(LoudnessMeters, 8415, dspConnections);
    // Makes Main active at start. This must follow the manager loop, because SetActiveDsp returns
    // false when the rank has no manager.
    SetActiveDsp(RedundancyRank.Main);
    // Registered last so every handler the commands use already exists.
    RegisterCommands();
    }
    /// <summary>
    /// Shared switches for most DSP commands. GetSelectedConnection checks them by Name: -m selects
    /// Main, -b selects Backup, and neither selects the active DSP where that default is allowed.
    /// </summary>
    private static readonly SwitchArgument mainDspArgument=new SwitchArgument('m',"main",
    "Access Main DSP "+"(rather"+" than whichever is Active)",
    new object[0]);
    private static readonly SwitchArgument backupDspArgument=new SwitchArgument('b',"backup",
    "Access Backup DSP "+"(rather"+" than whichever is Active)",
    new object[0]);
    /// <summary>
    /// Static, and shared with the nested connection manager and memento classes, which write to it
    /// as AudioEngine.trace or trace.
    /// </summary>
    private static readonly SeverityTraceSource trace=new SeverityTraceSource("AudioEngine",SourceLevels.Information);
    /// <summary>
    /// Yields 0 to 47, the same range given by FirstRemoteMadiConnectorIndex and
    /// NumRemoteMadiConnectors.
    /// </summary>
    public static readonly IEnumerable<int> RemoteMadiConnectorIndices=Enumerable.Range(0,48);
    /// <summary>
    /// Adds the status, addressing, image-saving, reboot and blaster commands to the level
    /// RegisterCommands passes in.
    /// </summary>
    private void AddConfigurationCommands(CmdLevel cmdLevel)
    {
    cmdLevel.AddCmd(new Cmd("STATUS","Show DSP engine connection status",ShowStatus,mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("SHOWIP","Show DSP engine IP address(es)",ShowIpAddresses,mainDspArgument,backupDspArgument));
    // SETIP takes the address plus optional DSP and network selectors. SetIpAddress decides which
    // selectors are required on this system.
    cmdLevel.AddCmd(new Cmd ("SETIP","Set DSP engine IP address",SetIpAddress,new MandatoryArgument("ipaddr","The DSP computer IP address"),mainDspArgument,backupDspArgument,
    new SwitchArgument('p',"primary","set address for primary network connection to DSP rather than secondary",new object[0]),
    new SwitchArgument('s',"secondary","set address for secondary network connection to DSP rather than primary",new object[0])));
    cmdLevel.AddCmd(new Cmd("SAVEMON","Save monitor image",SaveMonitorImage,mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("SAVEAPP","Save application image",SaveApplicationImage,mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("REBOOT","Reboot DSP engine",RebootDspCommand,mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("ENUMBLAST","Enumerate the USB Blaster cables",EnumerateBlasters));
    // The blaster commands take one or two true|false arguments plus the DSP selectors. Their
    // handlers parse the values by the argument names given here.
    cmdLevel.AddCmd(new Cmd("SETINTBLBLAST","Set the enabled state of the internal 051 blacklight card Blasters",SetInternalBlacklightBlasters,
    new MandatoryArgument("card 0 enabled","true|false"),
    new MandatoryArgument("card 1 enabled","true|false"),
    mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("SETEXTBLBLAST","Set the enabled state of the external 051 blacklight card Blasters",SetExternalBlacklightBlasters,
    new MandatoryArgument("card 0 enabled","true|false"),
    new MandatoryArgument("card 1 enabled","true|false"),
    mainDspArgument,backupDspArgument));
    cmdLevel.AddCmd(new Cmd("SETSOUNDCARDBLAST","Set the enabled state of the 020 card Blaster",SetSoundCardBlaster,
    new MandatoryArgument("enabled","true|false"),
    mainDspArgument,backupDspArgument));
    }
    /// <summary>
    /// Resolves the selection twice from the same arguments, once for the connection and once for
    /// its manager. If either is null, nothing is printed beyond the selection messages.
    /// </summary>
    private void ShowStatus(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);
    AudioEngineConnectionManager connectionManager=GetSelectedConnectionManager(args);

    if((connection!=null)&&(connectionManager!=null)){
    System.Console.WriteLine("Connection permitted = "+connectionManager.GetConnectionPermitted());
    System.Console.WriteLine("Connection status = "+connectionManager.Connected);
    if (Options.Options.SupportsRedundantNetworksForDsp){
    // Per-network lines are printed only on systems with redundant DSP networks. The suffix is
    // added when NetworkConnectionPendingSync is true for that network.
    System.Console.WriteLine("  primary network connection status = {0}{1}",connection.NetworkConnectionUp(NetworkRank.Primary),connection.NetworkConnectionPendingSync(NetworkRank.Primary)?" (waiting for Tx/Rx sync)":string.Empty);
    System.Console.WriteLine("  secondary network connection status = {0}{1}",connection.NetworkConnectionUp(NetworkRank.Secondary),connection.NetworkConnectionPendingSync(NetworkRank.Secondary)?" (waiting for Tx/Rx sync)":string.Empty);
    }
    System.Console.WriteLine("DSP software version = "+connectionManager.DspSoftwareVersion);
    // IsDefined keeps ToDescription from being given a value outside the enum; a fixed text is
    // printed instead.
    System.Console.WriteLine("DSP Hardware Variant = "+
    (Enum.IsDefined(typeof(DspHardwareVariant),connectionManager.CurrentDspHardwareVariant)?
    EnumExtensions.ToDescription(connectionManager.CurrentDspHardwareVariant):"Not defined!"));
    System.Console.WriteLine("Sound card firmware version = "+connectionManager.DspSoundCardFirmwareUpdater.CurrentVersion);
    System.Console.WriteLine("Sound card hardware variant = "+connectionManager.DspSoundCardFirmwareUpdater.HardwareVariant);
    System.Console.WriteLine("Tx message protocol = "+connection.ProtocolVersionToSend);
    // Shows Active when this connection is dspConnections' active one, otherwise Dormant.
    System.Console.WriteLine("Redundancy Status = "+connection.DspRedundancyRank+", "+(dspConnections.ConnectionIsActiveConnection(connection)?"Active":"Dormant"));
    }
    }
    /// <summary>
    /// Prints the stored addresses for the selected DSP's rank, which are not necessarily the
    /// addresses of the live connection.
    /// </summary>
    private void ShowIpAddresses(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {
    string primaryIpAddr,secondaryIpAddr;
    GetIpAddrStrings(connection.DspRedundancyRank,out primaryIpAddr,out secondaryIpAddr);
    System.Console.Write("{0} IP Address(es) = \"{1}\", \"{2}\"",connection.DisplayName,primaryIpAddr,secondaryIpAddr);
    }
    }
    /// <summary>
    /// On redundant-DSP systems defaultToActive is false, so -m or -b is mandatory. On single-DSP
    /// systems the active connection is used when neither is given.
    /// </summary>
    private void SetIpAddress(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args,!Options.Options.SupportsRedundantDsp);
    if (connection!=null){
    bool primaryIsPresent=args.ArgumentIsPresent("primary");
    bool secondaryIsPresent=args.ArgumentIsPresent("secondary");
    // With redundant networks, one of -p or -s is required; without them, primary is implied.
    if (Options.Options.SupportsRedundantNetworksForDsp&&!primaryIsPresent&&!secondaryIsPresent){
    System.Console.WriteLine("Error: must specify whether Primary or Secondary IP address is to be set");
    return;
    }
    // Secondary wins when -s is present, even if -p is also given.
    NetworkRank networkRank=args.ArgumentIsPresent("secondary")?NetworkRank.Secondary:NetworkRank.Primary;
    string ipAddrString;
    if(args.GetValueForArgument("ipaddr",out ipAddrString))
    {
    // On systems without redundant networks a non-empty secondary address is refused, but an empty
    // one is still written through.
    if (networkRank==NetworkRank.Secondary&&!Options.Options.SupportsRedundantNetworksForDsp&&!string.IsNullOrEmpty(ipAddrString)){
    System.Console.WriteLine("Error: This system doesn't support secondary DSP connections so IP address can't be set.");
    return;
    }
    // Passes null for the network not being set, which SetIpAddrStrings treats as "leave
    // unchanged".
    SetIpAddrStrings(connection.DspRedundancyRank,networkRank==NetworkRank.Primary?ipAddrString:null,networkRank==NetworkRank.Secondary?ipAddrString:null);
    }
    else
    {
    System.Console.WriteLine("Error: an IP address must be specified.");
    }
    }
    }
    /// <summary>
    /// SAVEMON and SAVEAPP hand the work to the chosen manager's DspSoftwareUpdater. The
    /// application image uses the hardware variant last reported by that DSP, or TypeH when none
    /// was reported.
    /// </summary>
    private void SaveMonitorImage(UserArgumentValues args)
    {
    AudioEngineConnectionManager connectionManager=GetSelectedConnectionManager(args);

    if(connectionManager != null)
    {connectionManager.DspSoftwareUpdater.UpdateDspMonitor();}
    }
    private void SaveApplicationImage(UserArgumentValues args)
    {
    AudioEngineConnectionManager connectionManager=GetSelectedConnectionManager(args);

    if(connectionManager != null)
    {connectionManager.DspSoftwareUpdater.UpdateDspCode(connectionManager.CurrentDspHardwareVariant);}
    }
    /// <summary>
    /// Reboots just the selected connection, unlike RebootDspComputers, which sends to the whole
    /// DspConnections.
    /// </summary>
    private void RebootDspCommand(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {
    RebootDsp(connection);
    }
    }
    /// <summary>
    /// For each cable, prints its name line and then one line starting "    Devices:" with the
    /// device names appended, space-separated. For example, devices a and b give "    Devices: a
    /// b".
    /// </summary>
    private void EnumerateBlasters()
    {
    Dictionary<string,List<string>> blasterInfo;
    if(UsbBlasterDriver.ReadUsbBlasterInfo(out blasterInfo))
    {
    foreach(KeyValuePair<string,List<string>> keyValuePair in blasterInfo)
    {
    System.Console.WriteLine("Cable \""+keyValuePair.Key+"\":");
    System.Console.WriteLine(keyValuePair.Value.Aggregate("    "+"Devices:",(devices,s)=>devices+" "+s));
    }
    }
    else
    System.Console.WriteLine("Failed to read USB Blaster info.");
    }
    /// <summary>
    /// Proceeds only when a connection is selected and both boolean arguments parse. Otherwise it
    /// does nothing beyond any message printed during selection.
    /// </summary>
    private void SetInternalBlacklightBlasters(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args,!Options.Options.SupportsRedundantDsp);
    bool card0IsEnabled,card1IsEnabled;
    if((connection!=null)&&(args.GetBoolValueForArgument("card 0 enabled",out card0IsEnabled))&&
    (args.GetBoolValueForArgument("card 1 enabled",out card1IsEnabled)))
    {UsbBlasterDriver.SetInternalBlacklightBlasters(connection,card0IsEnabled,card1IsEnabled);}
    }
    private void SetExternalBlacklightBlasters(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args,!Options.Options.SupportsRedundantDsp);
    bool card0IsEnabled,card1IsEnabled;
    if((connection != null)&&(args.GetBoolValueForArgument("card 0 enabled",out card0IsEnabled))&&
    (args.GetBoolValueForArgument("card 1 enabled",out card1IsEnabled)))
    {UsbBlasterDriver.SetExternalBlacklightBlasters(connection,card0IsEnabled,card1IsEnabled);}
    }
    private void SetSoundCardBlaster(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args,!Options.Options.SupportsRedundantDsp);
    bool isEnabled;
    if((connection != null)&&(args.GetBoolValueForArgument("enabled",out isEnabled)))
    {UsbBlasterDriver.SetSoundCardBlaster(connection,isEnabled);}
    }
    /// <summary>
    /// Both -m and -b is an error and returns null. -m alone returns the Main connection. -b alone
    /// returns Backup, or null with a message on systems without one. Neither returns the active
    /// connection when defaultToActive is true, and otherwise null with a message.
    /// </summary>
    private Connection GetSelectedConnection(UserArgumentValues args,bool defaultToActive=true)
    {
    Connection result=null;

    bool m=args.ArgumentIsPresent(AudioEngine.mainDspArgument.Name);
    bool b=args.ArgumentIsPresent(AudioEngine.backupDspArgument.Name);
    if(m&&b){System.Console.WriteLine("Invalid parameters: More than one DSP computer specified.");}
    else if(m){result=dspConnections.GetConnection(RedundancyRank.Main);}
    else if(b)
    {
    result=dspConnections.GetConnection(RedundancyRank.Backup);
    if(result==null) {System.Console.WriteLine("Invalid DSP specified: System doesn't have Backup DSP connection.");}
    }
    else if(defaultToActive){result=dspConnections.ActiveConnection;}
    else{System.Console.WriteLine("Invalid parameters: A DSP computer must be specified.");}
    return result;
    }
    /// <summary>
    /// Null when no connection was selected.
    /// </summary>
    private RedundancyRank? GetSelectedDspRank(UserArgumentValues args,bool defaultToActive=true)
    {
    Connection connection=GetSelectedConnection(args,defaultToActive);
    return connection?.DspRedundancyRank;
    }
    /// <summary>
    /// Null when nothing was selected or the selected rank has no manager.
    /// </summary>
    private AudioEngineConnectionManager GetSelectedConnectionManager(UserArgumentValues args,bool defaultToActive=true)
    {
    RedundancyRank? redundancyRank=GetSelectedDspRank(args,defaultToActive);
    return redundancyRank.HasValue?GetPerConnectionManager(redundancyRank.Value):null;
    }
    /// <summary>
    /// Builds a TEST sub-level of load, check, network-statistics and resend commands; each one
    /// accepts -m/-b.
    /// </summary>
    private void AddTestCommands(CmdLevel cmdLevel)
    {
    CmdLevel engineTest=new CmdLevel("TEST","DSP Test");

    engineTest.AddCmd(
    new Cmd("SH","Show Load",ShowLoad,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("RES","Reset Load Data",ResetLoad,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("CHECK","Check DSP engine",CheckDspEngine,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("CHECKLOOP","Check DSP engine looping forever",CheckDspEngineLoop,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("NETworkstats","Show network stats",ShowNetworkStats,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("RESETNETworkstats","Reset network stats",ResetNetworkStats,mainDspArgument,backupDspArgument));
    engineTest.AddCmd(
    new Cmd("ResendAllMessages","Resends all messages to the DSP",ResendAllMessagesCommand,mainDspArgument,backupDspArgument));

    cmdLevel.AddCmd(engineTest);
    }
    /// <summary>
    /// Replays the full engine state to the selected connection only. It does not add the
    /// connection-level resends or the completion message that the reconnection loop sends.
    /// </summary>
    private void ResendAllMessagesCommand(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {ResendAllMessages(connection);}
    }
    /// <summary>
    /// Requests load data for the selected connection and prints whatever RequestLoadData returns.
    /// </summary>
    private void ShowLoad(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {
    DspLoadMonitor.PrintLoadData(loadMonitor.RequestLoadData(connection));
    }
    }
    /// <summary>
    /// Only sends a load request to the selected connection; nothing is printed.
    /// </summary>
    private void ResetLoad(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {loadMonitor.SendLoadRequest(connection);}
    }
    private void ShowNetworkStats(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {connection.DiagCounters.PrintCounterStatus();}
    }
    private void ResetNetworkStats(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {connection.DiagCounters.ResetCounters();}
    }
    /// <summary>
    /// Prints one OK or FAILED line per group; the outcome is not returned to the caller.
    /// </summary>
    private void ReportCheckResult(bool ok,string name)
    {
    if(ok){System.Console.WriteLine(name+" OK");}
    else{System.Console.WriteLine(name+" FAILED");}
    }
    /// <summary>
    /// Checks the listed stores in a fixed order against one connection and prints a line for each.
    /// A failure does not stop the later checks, unlike CheckDspEngineLoop.
    /// </summary>
    private void CheckDspEngine(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {
    ReportCheckResult(functionGenerators.CheckAll(connection),"Function generator");
    ReportCheckResult(functionGeneratorPluses.CheckAll(connection),"Function generator pluses");
    ReportCheckResult(sampleMeters.CheckAll(connection),"Samplemeters");
    ReportCheckResult(adders.CheckAll(connection),"Adders");
    ReportCheckResult(faders.CheckAll(connection),"Faders");
    ReportCheckResult(eqs.CheckAll(connection),"Eqs");
    ReportCheckResult(allPasses.CheckAll(connection),"AllPasses");
    ReportCheckResult(comps.CheckAll(connection),"Comps");
    ReportCheckResult(gates.CheckAll(connection),"Gates");
    ReportCheckResult(longDelays.CheckAll(connection),"Long delays");
    ReportCheckResult(buses.CheckAll(connection),"Buses");
    ReportCheckResult(dynamics1.CheckAll(connection),"Dynamics1");
    ReportCheckResult(dynamics2.CheckAll(connection),"Dynamics2");
    ReportCheckResult(autoFaders.CheckAll(connection),"AutoFaders");
    ReportCheckResult(autoMixMembers.CheckAll(connection),"AutoMixMembers");
    ReportCheckResult(autoMixGroups.CheckAll(connection),"AutoMixGroups");
    ReportCheckResult(monitorSections.CheckAll(connection),"MonitorSections");
    ReportCheckResult(studioMonitors.CheckAll(connection),"StudioMonitors");

    ReportCheckResult(graphics.CheckAll(connection),"Graphics");
    ReportCheckResult(reverbs.CheckAll(connection),"Reverbs");
    ReportCheckResult(deEssers.CheckAll(connection),"DeEssers");
    ReportCheckResult(parametric10Eqs.CheckAll(connection),"10-biquad Parametric eqs");
    ReportCheckResult(parametric6Eqs.CheckAll(connection),"6-biquad Parametric eqs");
    ReportCheckResult(busComps.CheckAll(connection),"Bus comps");
    ReportCheckResult(shortSimpleDelays.CheckAll(connection),"Short simple delays");
    ReportCheckResult(longSimpleDelays.CheckAll(connection),"Long simple delays");
    ReportCheckResult(multi6TapDelays.CheckAll(connection),"6-tap delays");
    ReportCheckResult(multi4TapDelays.CheckAll(connection),"4-tap delays");
    ReportCheckResult(multi2TapDelays.CheckAll(connection),"2-tap delays");
    ReportCheckResult(dynamicEq4s.CheckAll(connection),"4-Band Dynamic EQs");
    ReportCheckResult(dynamicEq2s.CheckAll(connection),"2-Band Dynamic EQs");
    ReportCheckResult(dynamicEq1s.CheckAll(connection),"1-Band Dynamic EQs");
    ReportCheckResult(chorusesVocal.CheckAll(connection),"Vocal choruses");
    ReportCheckResult(chorusesGuitar.CheckAll(connection),"Guitar choruses");
    ReportCheckResult(chorusesStereo.CheckAll(connection),"Stereo choruses");
    ReportCheckResult(chorusesBandSplit.CheckAll(connection),"Band Split choruses");
    ReportCheckResult(phasersClassic.CheckAll(connection),"Classic phasers");
    ReportCheckResult(flangersClassic.CheckAll(connection),"Classic flangers");
    ReportCheckResult(flangersEnvelope.CheckAll(connection),"Envelope flangers");
    ReportCheckResult(flangersBandsplit.CheckAll(connection),"Band Split flangers");
    ReportCheckResult(listenMicComps.CheckAll(connection),"Listen Mic Compressors");
    ReportCheckResult(pitchShifters.CheckAll(connection),"Pitch Shifters");
    ReportCheckResult(vhds.CheckAll(connection),"VHDs");
    ReportCheckResult(transientShapers.CheckAll(connection),"Transient Shapers");
    ReportCheckResult(enhancers.CheckAll(connection),"Enhancers");
    ReportCheckResult(rtas.CheckAll(connection),"RTAs");
    ReportCheckResult(fftAnalysers.CheckAll(connection),"FFT Analysers");
    ReportCheckResult(reverbsGated.CheckAll(connection),"Gated Reverbs");
    ReportCheckResult(reverbsHallOriginal.CheckAll(connection),"Original Hall Reverbs");
    ReportCheckResult(reverbsHallRecordingRoom.CheckAll(connection),"Recording Room Hall Reverbs");
    ReportCheckResult(reverbsHallStadium.CheckAll(connection),"Stadium Hall Reverbs");
    ReportCheckResult(reverbsHallCathedral.CheckAll(connection),"Cathedral Hall Reverbs");
    ReportCheckResult(reverbsHallTight.CheckAll(connection),"Tight Hall Reverbs");
    ReportCheckResult(reverbsHallAmbient.CheckAll(connection),"Ambient Hall Reverbs");
    ReportCheckResult(reverbsPlate.CheckAll(connection),"Plate Reverbs");
    ReportCheckResult(splMeters.CheckAll(connection),"SPL Meters");
    ReportCheckResult(autoGains.CheckAll(connection),"Auto Gains");
    ReportCheckResult(drawEqs.CheckAll(connection),"Draw EQs");
    ReportCheckResult(multiBandComps.CheckAll(connection),"Multi-Band Comps");
    ReportCheckResult(rackGates.CheckAll(connection),"Rack Gates");
    ReportCheckResult(reverbsDegen.CheckAll(connection),"Degenerative reverbs");
    ReportCheckResult(lissajousPhaseScopes.CheckAll(connection),"Lissajous phase scopes");
    ReportCheckResult(jellyfishPhaseScopes.CheckAll(connection),"Jellyfish phase scopes");
    ReportCheckResult(ampCabs.CheckAll(connection),"Amp Cabs");
    ReportCheckResult(bassAmps.CheckAll(connection),"Bass Amps");
    ReportCheckResult(tapeEchos.CheckAll(connection),"Tape Echos");
    ReportCheckResult(mEq8s.CheckAll(connection),"8-biquad M-EQs");
    ReportCheckResult(mEq16s.CheckAll(connection),"16-biquad M-EQs");
    ReportCheckResult(mEq24s.CheckAll(connection),"24-biquad M-EQs");
    ReportCheckResult(pingPongDelays.CheckAll(connection),"Ping Pong Delays");
    ReportCheckResult(stereoMonitorings.CheckAll(connection),"Stereo Monitorings");
    ReportCheckResult(multiFormatMonitorings.CheckAll(connection),"Multi Format Monitorings");
    ReportCheckResult(autoBpms.CheckAll(connection),"Auto BPMs");
    ReportCheckResult(blitsGenerators.CheckAll(connection),"BLITS Generators");
    ReportCheckResult(stereoIdentGenerators.CheckAll(connection),"Stereo Ident Generators");
    ReportCheckResult(upMixers.CheckAll(connection),"Up-Mixers");
    ReportCheckResult(downMixers.CheckAll(connection),"Down-Mixers");
    ReportCheckResult(shortBasicDelays.CheckAll(connection),"Short Basic Delays");
    ReportCheckResult(longBasicDelays.CheckAll(connection),"Long Basic Delays");
    ReportCheckResult(loudnessMeters.CheckAll(connection),"Loudness Meters");
    ReportCheckResult(truePeakMeters.CheckAll(connection),"True Peak Meters");
    ReportCheckResult(summers.CheckAll(connection),"Summers");
    ReportCheckResult(subSynths.CheckAll(connection),"Sub Synths");
    ReportCheckResult(ambisonicsEncoders.CheckAll(connection),"Ambisonics Encoders");
    ReportCheckResult(ambisonicsDecoders.CheckAll(connection),"Ambisonics Decoders");
    ReportCheckResult(ambisonicsDecoders2.CheckAll(connection),"Ambisonics Decoders v2");
    ReportCheckResult(autoPans.CheckAll(connection),"Auto Pan");
    ReportCheckResult(tfAnalysers.CheckAll(connection),"Transfer Function Analysers");
    ReportCheckResult(ambisonicsTranscoders.CheckAll(connection),"Ambisonics Transcoders");
    ReportCheckResult(signalDetectors.CheckAll(connection),"Signal Detectors");
    ReportCheckResult(bbcPpms.CheckAll(connection),"BBC PPM");
    ReportCheckResult(binauralRenderers.CheckAll(connection),"Binaural Renderers");
    ReportCheckResult(matrixMixers.CheckAll(connection),"Matrix Mixers");
    ReportCheckResult(blitzers.CheckAll(connection),"Blitzers");
    ReportCheckResult(primarySourceExpanders.CheckAll(connection),"PSEs");
    ReportCheckResult(ltRtDownMixers.CheckAll(connection),"Lt Rt Down-Mixers");
    ReportCheckResult(ltRtDecoders.CheckAll(connection),"Lt Rt Decoders");
    }
    }
    /// <summary>
    /// Prints only on failure and passes the flag through, so calls can be chained with &amp;&amp;
    /// in CheckDspEngineLoop.
    /// </summary>
    private bool ReportCheckFailure(bool ok,string name)
    {
    if(!ok)
    System.Console.WriteLine(name+" FAILED");
    return ok;
    }
    /// <summary>
    /// Repeats the whole chain until some check fails. Because &amp;&amp; short-circuits, the
    /// failing group prints its name, the groups after it are skipped and the loop ends. While
    /// everything passes nothing is printed and the command does not return.
    /// </summary>
    private void CheckDspEngineLoop(UserArgumentValues args)
    {
    Connection connection=GetSelectedConnection(args);

    if(connection != null)
    {
    // Example: if Adders fail on some pass, the generator and sample-meter checks have run,
    // "Adders FAILED" is printed, no later group is checked, and the command returns.
    while(ReportCheckFailure(functionGenerators.CheckAll(connection),"Function generator")&&
    ReportCheckFailure(functionGeneratorPluses.CheckAll(connection),"Function generator pluses")&&
    ReportCheckFailure(sampleMeters.CheckAll(connection),"Samplemeters")&&
    ReportCheckFailure(adders.CheckAll(connection),"Adders")&&
    ReportCheckFailure(faders.CheckAll(connection),"Faders")&&
    ReportCheckFailure(eqs.CheckAll(connection),"Eqs")&&
    ReportCheckFailure(allPasses.CheckAll(connection),"AllPasses")&&
    ReportCheckFailure(comps.CheckAll(connection),"Comps")&&
    ReportCheckFailure(gates.CheckAll(connection),"Gates")&&
    ReportCheckFailure(longDelays.CheckAll(connection),"Long delays")&&
    ReportCheckFailure(buses.CheckAll(connection),"Buses")&&
    ReportCheckFailure(dynamics1.CheckAll(connection),"Dynamics1")&&
    ReportCheckFailure(dynamics2.CheckAll(connection),"Dynamics2")&&
    ReportCheckFailure(autoFaders.CheckAll(connection),"AutoFaders")&&
    ReportCheckFailure(autoMixMembers.CheckAll(connection),"AutoMixMembers")&&
    ReportCheckFailure(autoMixGroups.CheckAll(connection),"AutoMixGroups")&&
    ReportCheckFailure(monitorSections.CheckAll(connection),"MonitorSections")&&
    ReportCheckFailure(studioMonitors.CheckAll(connection),"StudioMonitors")&&

    ReportCheckFailure(graphics.CheckAll(connection),"Graphics")&&
    ReportCheckFailure(reverbs.CheckAll(connection),"Reverbs")&&
    ReportCheckFailure(deEssers.CheckAll(connection),"DeEssers")&&
    ReportCheckFailure(parametric10Eqs.CheckAll(connection),"10-biquad Parametric eqs")&&
    ReportCheckFailure(parametric6Eqs.CheckAll(connection),"6-biquad Parametric eqs")&&
    ReportCheckFailure(busComps.CheckAll(connection),"Bus comps")&&
    ReportCheckFailure(shortSimpleDelays.CheckAll(connection),"Short simple delays")&&
    ReportCheckFailure(longSimpleDelays.CheckAll(connection),"Long simple delays")&&
    ReportCheckFailure(multi6TapDelays.CheckAll(connection),"6-tap delays")&&
    ReportCheckFailure(multi4TapDelays.CheckAll(connection),"4-tap delays")&&
    ReportCheckFailure(multi2TapDelays.CheckAll(connection),"2-tap delays")&&
    ReportCheckFailure(dynamicEq4s.CheckAll(connection),"4-Band Dynamic EQs")&&
    ReportCheckFailure(dynamicEq2s.CheckAll(connection),"2-Band Dynamic EQs")&&
    ReportCheckFailure(dynamicEq1s.CheckAll(connection),"1-Band Dynamic EQs")&&
    ReportCheckFailure(chorusesVocal.CheckAll(connection),"Vocal choruses")&&
    ReportCheckFailure(chorusesGuitar.CheckAll(connection),"Guitar choruses")&&
    ReportCheckFailure(chorusesStereo.CheckAll(connection),"Stereo choruses")&&
    ReportCheckFailure(chorusesBandSplit.CheckAll(connection),"Band Split choruses")&&
    ReportCheckFailure(phasersClassic.CheckAll(connection),"Classic phasers")&&
    ReportCheckFailure(flangersClassic.CheckAll(connection),"Classic flangers")&&
    ReportCheckFailure(flangersEnvelope.CheckAll(connection),"Envelope flangers")&&
    ReportCheckFailure(flangersBandsplit.CheckAll(connection),"Band Split flangers")&&
    ReportCheckFailure(listenMicComps.CheckAll(connection),"Listen Mic Compressors")&&
    ReportCheckFailure(pitchShifters.CheckAll(connection),"Pitch Shifters")&&
    ReportCheckFailure(vhds.CheckAll(connection),"VHDs")&&
    ReportCheckFailure(transientShapers.CheckAll(connection),"Transient Shapers")&&
    ReportCheckFailure(enhancers.CheckAll(connection),"Enhancers")&&
    ReportCheckFailure(rtas.CheckAll(connection),"RTAs")&&
    ReportCheckFailure(fftAnalysers.CheckAll(connection),"FFT Analysers")&&
    ReportCheckFailure(reverbsGated.CheckAll(connection),"Gated Reverbs")&&
    ReportCheckFailure(reverbsHallOriginal.CheckAll(connection),"Original Hall Reverbs")&&
    ReportCheckFailure(reverbsHallRecordingRoom.CheckAll(connection),"Recording Room Hall Reverbs")&&
    ReportCheckFailure(reverbsHallStadium.CheckAll(connection),"Stadium Hall Reverbs")&&
    ReportCheckFailure(reverbsHallCathedral.CheckAll(connection),"Cathedral Hall Reverbs")&&
    ReportCheckFailure(reverbsHallTight.CheckAll(connection),"Tight Hall Reverbs")&&
    ReportCheckFailure(reverbsHallAmbient.CheckAll(connection),"Ambient Hall Reverbs")&&
    ReportCheckFailure(reverbsPlate.CheckAll(connection),"Plate Reverbs")&&
    ReportCheckFailure(splMeters.CheckAll(connection),"SPL Meters")&&
    ReportCheckFailure(autoGains.CheckAll(connection),"Auto Gains")&&
    ReportCheckFailure(drawEqs.CheckAll(connection),"Draw EQs")&&
    ReportCheckFailure(multiBandComps.CheckAll(connection),"Multi-Band Comps")&&
    ReportCheckFailure(rackGates.CheckAll(connection),"Rack Gates")&&
    ReportCheckFailure(reverbsDegen.CheckAll(connection),"Degenerative Reverbs")&&
    ReportCheckFailure(lissajousPhaseScopes.CheckAll(connection),"Lissajous phase scopes")&&
    ReportCheckFailure(jellyfishPhaseScopes.CheckAll(connection),"Jellyfish phase scopes")&&
    ReportCheckFailure(ampCabs.CheckAll(connection),"Amp Cabs")&&
    ReportCheckFailure(bassAmps.CheckAll(connection),"Bass Amps")&&
    ReportCheckFailure(tapeEchos.CheckAll(connection),"Tape Echos")&&
    ReportCheckFailure(mEq8s.CheckAll(connection),"8-biquad M-EQs")&&
    ReportCheckFailure(mEq16s.CheckAll(connection),"16-biquad M-EQs")&&
    ReportCheckFailure(mEq24s.CheckAll(connection),"24-biquad M-EQs")&&
    ReportCheckFailure(pingPongDelays.CheckAll(connection),"Ping Pong Delays")&&
    ReportCheckFailure(stereoMonitorings.CheckAll(connection),"Stereo Monitorings")&&
    ReportCheckFailure(multiFormatMonitorings.CheckAll(connection),"Multi Format Monitorings")&&
    ReportCheckFailure(autoBpms.CheckAll(connection),"Auto BPMs")&&
    ReportCheckFailure(blitsGenerators.CheckAll(connection),"BLITS Generators")&&
    ReportCheckFailure(stereoIdentGenerators.CheckAll(connection),"Stereo Ident Generators")&&
    ReportCheckFailure(upMixers.CheckAll(connection),"Up-Mixers")&&
    ReportCheckFailure(downMixers.CheckAll(connection),"Down-Mixers")&&
    ReportCheckFailure(shortBasicDelays.CheckAll(connection),"Short Basic Delays")&&
    ReportCheckFailure(longBasicDelays.CheckAll(connection),"Long Basic Delays")&&
    ReportCheckFailure(loudnessMeters.CheckAll(connection),"Loudness Meters")&&
    ReportCheckFailure(truePeakMeters.CheckAll(connection),"True Peak Meters")&&
    ReportCheckFailure(summers.CheckAll(connection),"Summers")&&
    ReportCheckFailure(subSynths.CheckAll(connection),"Sub Synths")&&
    ReportCheckFailure(ambisonicsEncoders.CheckAll(connection),"Ambisonics Encoders")&&
    ReportCheckFailure(ambisonicsDecoders.CheckAll(connection),"Ambisonics Decoders")&&
    ReportCheckFailure(ambisonicsDecoders2.CheckAll(connection),"Ambisonics Decoders v2")&&
    ReportCheckFailure(autoPans.CheckAll(connection),"Auto Pan")&&
    ReportCheckFailure(tfAnalysers.CheckAll(connection),"Transfer Function Analysers")&&
    ReportCheckFailure(ambisonicsTranscoders.CheckAll(connection),"Ambisonics Transcoders")&&
    ReportCheckFailure(signalDetectors.CheckAll(connection),"Signal Detectors")&&
    ReportCheckFailure(bbcPpms.CheckAll(connection),"BBC PPM")&&
    ReportCheckFailure(binauralRenderers.CheckAll(connection),"Binaural Renderers")&&
    ReportCheckFailure(matrixMixers.CheckAll(connection),"Matrix Mixers")&&
    ReportCheckFailure(blitzers.CheckAll(connection),"Blitzers")&&
    ReportCheckFailure(primarySourceExpanders.CheckAll(connection),"PSEs")&&
    ReportCheckFailure(ltRtDownMixers.CheckAll(connection),"Lt Rt Down-Mixers")&&
    ReportCheckFailure(ltRtDecoders.CheckAll(connection),"Lt Rt Decoders"));
    }
    }
    /// <summary>
    /// Starts true, so connections are allowed until a registered granter reports otherwise; only
    /// UpdateConnectionPermitted changes it after construction.
    /// </summary>
    bool connectionPermitted = true;                        // Whether DSP engines are permitted

    /// <summary>
    /// Public read, private write. UpdateConnectionPermitted compares against it so managers are
    /// notified only on a change.
    /// </summary>
    public bool ConnectionPermitted
    {
    get { return connectionPermitted; }
    private set { connectionPermitted = value; }
    }

    readonly List<IGrantsDspConnectionPermission> permissionGranters =
    new List<IGrantsDspConnectionPermission>();         // Those who regulate whether this class is permitted
                                                        // to connect to the DSP engines
    private readonly object permissionGrantersLock = new object();

    /// <summary>
    /// A null granter is ignored. The granter is added under the lock and subscribed to its change
    /// event, and the combined flag is recomputed at once so its current state applies without
    /// waiting for an event. Registering the same object twice adds it and subscribes it twice.
    /// </summary>
    public void RegisterDspConnectionPermissionGranter(IGrantsDspConnectionPermission obj)
    {
    if (null != obj)
    {
    lock (permissionGrantersLock) { permissionGranters.Add(obj); }   // protect collection modified while iterated over below from a
    // different thread

    obj.DspConnectionPermittedChanged += UpdateConnectionPermitted;
    UpdateConnectionPermitted();
    }
    }

    // Needs to be called when any of the IGrantsDspConnectionPermission items that have been
    // registered indicate their flag by raising the DspConnectionPermittedChanged event.
    private void UpdateConnectionPermitted()
    {
    // TrueForAll over an empty list is true, so with no granters connections are permitted. One
    // granter reporting false makes the result false.
    List<IGrantsDspConnectionPermission> granters;
    lock (permissionGrantersLock) { granters = new List<IGrantsDspConnectionPermission>(permissionGranters); } // copy inside lock to protect from changes during iteration.
    bool permitted = granters.TrueForAll(granter => granter.DspConnectionPermitted);
    // Only a change in the combined flag is logged and pushed to every manager; repeating the same
    // value does nothing.
    if (ConnectionPermitted != permitted)
    {
    trace.TraceEvent(TraceEventType.Information, 0,
    "Set DSP connection(s) {0}.", permitted ? "Permitted" : "Not Permitted");
    ConnectionPermitted = permitted;

    foreach (AudioEngineConnectionManager connectionManager in connectionManagers.Values)
    {
    connectionManager.SetConnectionPermitted(permitted);
    }
    }
    }
    /// <summary>
    /// Set only by SetActiveDsp. GetActiveDspBlacklightDeviceDanteSampleRateStatus uses it to
    /// choose which DSP's status to read.
    /// </summary>
    public RedundancyRank ActiveDspRank
    {
    get;
    private set;
    }

    /// <summary>
    /// Returns false and changes no state when the rank has no manager, for example Backup on a
    /// non-redundant system. Otherwise ActiveDspRank is updated and every manager's active state is
    /// refreshed even if dspConnections.SetActiveRank fails. In that case the result is false.
    /// </summary>
    public bool SetActiveDsp(RedundancyRank activeRedundancyRank)
    {
    trace.TraceEvent(TraceEventType.Information, 0, "AudioEngine.RedundancyController requested to set {0} DSP Active.",
    activeRedundancyRank);

    bool result = true;
    if (null == GetPerConnectionManager(activeRedundancyRank))
    {
    result = false;
    trace.TraceEvent(TraceEventType.Error, 0, "SetActiveDsp: No Connection manager for {0} DSP.", activeRedundancyRank);
    }
    else
    {
    ActiveDspRank = activeRedundancyRank;
    if (!dspConnections.SetActiveRank(activeRedundancyRank))
    {
    result = false;
    trace.TraceEvent(TraceEventType.Error, 0, "SetActiveDsp: Failed to activate connection for {0} DSP.", activeRedundancyRank);
    }

    foreach (KeyValuePair<RedundancyRank, AudioEngineConnectionManager> kv in connectionManagers)
    {
    bool isActive = kv.Key == activeRedundancyRank;
    SetConnectionActiveState(kv.Value, isActive);
    }
    }
    return result;
    }

    /// <summary>
    /// EnableTxToMyIpAddr and the redundancy control receive the same flag, so the active DSP has
    /// both on and any other DSP has both off.
    /// </summary>
    private void SetConnectionActiveState(AudioEngineConnectionManager connectionManager, bool isActive)
    {
    connectionManager.DspRedundancyControl.SetDspActiveState(isActive);
    connectionManager.Connection.MeterControl.EnableTxToMyIpAddr(isActive);
    }
    /// <summary>
    /// Returns the model's contract only when the process connects to a DSP; otherwise returns the
    /// maximum-numbers contract.
    /// </summary>
    private static DspContract GetDspContract(Model model)
    {
    if (TempestUtils.ProcessUtil.ConnectToDsp)
    return ConsoleDspContracts.GetDspContract(model);

    return ConsoleDspContracts.MaxNumbersDspContract;
    }
    public PhysicalPortModeHardwareController PhysicalPortModeHardwareController
    { get { return physicalPortModeHardwareController; } }
    public SignalDetectorRxMessageHandler SignalDetectorRxMessageHandler
    { get { return signalDetectorRxMessageHandler; } }

    /// <summary>
    /// Raised at the end of SetIpAddrStrings, after the change is saved and the affected manager
    /// has been told.
    /// </summary>
    public event EventHandler DspIpAddressChanged;

    private void OnDspIpAddressChanged()
    {
    EventHandler handler = DspIpAddressChanged;
    if (null != handler)
    handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Creates the singleton. A second call throws before constructing anything, and Instance is
    /// null until the first call completes.
    /// </summary>
    public static void Init(bool connectToDsp, Model modelForInit, ISystemSampleRateProvider sampleRateProvider,
    string monitorFile, Dictionary<DspHardwareVariant, string> hwVarToAppFile,
    string defaultMainDspPrimaryIpAddr = "", string defaultMainDspSecondaryIpAddr = "",
    string defaultBackupDspPrimaryIpAddr = "", string defaultBackupDspSecondaryIpAddr = "")
    {
    if (null != instance)
    throw new Exception("Attempt to create additional AudioEngine object");

    instance = new AudioEngine(connectToDsp, modelForInit, sampleRateProvider, monitorFile, hwVarToAppFile,
    defaultMainDspPrimaryIpAddr, defaultMainDspSecondaryIpAddr, defaultBackupDspPrimaryIpAddr, defaultBackupDspSecondaryIpAddr);
    }
    static AudioEngine instance = null;

    public static AudioEngine Instance
    {
    get
    {
    return instance;
    }
    }
    /// <summary>
    /// Returns null rather than throwing when the rank has no manager.
    /// </summary>
    public AudioEngineConnectionManager GetPerConnectionManager(RedundancyRank redundancyRank)
    {
    AudioEngineConnectionManager connectionManager;
    connectionManagers.TryGetValue(redundancyRank, out connectionManager);
    return connectionManager;
    }
    /// <summary>
    /// Builds a message with the fixed arguments shown and no payload, and sends it through
    /// dspConnections rather than through a selected connection.
    /// </summary>
    public void InsertLevelInterpolatorBarrier()
    {
    TxMessage txMessage=TxMessage.Allocate(7400,128);
    dspConnections.SendMessage(txMessage, false);
    }
    /// <summary>
    /// All engine commands sit under the AEC level, which is registered with the shared
    /// interpreter.
    /// </summary>
    private void RegisterCommands()
    {
    CmdLevel testSubMenu = new CmdLevel("AEC", "DSP Engine Configuration");
    Singleton<Interp>.Instance.AddCmd(testSubMenu);

    AddConfigurationCommands(testSubMenu);
    AddIoCommands(testSubMenu);
    AddTestCommands(testSubMenu);
    testSubMenu.AddCmd(new Cmd("CountBusCrosspoints", "Counts the number of active (i.e. non-zero gain) crosspoints on each DSP bus", CountBusCrosspoints));
    }
    /// <summary>
    /// For each bus, counts the inputs whose gain is strictly above 0.0 and prints only buses with
    /// at least one. Example: gains 0.0, 0.5 and 1.0 give 2 crosspoints. The final "num buses"
    /// counts only the printed buses, not every bus in the store.
    /// </summary>
    private void CountBusCrosspoints()
    {
    int totalNumXps = 0;
    int numActiveBuses = 0;

    // The loop bound is the store's GetTotalCount value, and entries are fetched by position with
    // GetProcess.
    for (int i = 0; i < Buses.GetTotalCount(); ++i)
    {
    BusProcess processingBlock = Buses.GetProcess(i);

    int busNumXps = 0;
    for (int j = 0; j < processingBlock.NumInputs; ++j)
    {
    double gain = processingBlock.GetInputGain(j);
    if (gain > 0.0)
    {
    ++busNumXps;
    }
    }

    if (busNumXps > 0)
    {
    Console.WriteLine(string.Format("Bus {0}, num XPs={1}", i, busNumXps));
    ++numActiveBuses;
    totalNumXps += busNumXps;
    }
    }

    Console.WriteLine(string.Format("Total num buses={0}, total num XPs={1}", numActiveBuses, totalNumXps));
    }

    /// <summary>
    /// Builds the two-entry address map used throughout. Both network ranks are always present,
    /// which GetIpAddrStrings asserts when reading.
    /// </summary>
    private Dictionary<NetworkRank, string> MakeIpAddrStrings(string primaryIpAddr,string secondaryIpAddr)
    {
    return new Dictionary<NetworkRank, string>{{NetworkRank.Primary,primaryIpAddr},{NetworkRank.Secondary,secondaryIpAddr}};
    }

    /// <summary>
    /// Starts one thread per manager when both flags allow. Every call starts a further thread per
    /// manager.
    /// </summary>
    public void StartReconnectionThreads()
    {
    if (shouldConnectToDsp && TempestUtils.ProcessUtil.ConnectToDsp)
    {
    foreach (AudioEngineConnectionManager audioEngineConnectionManager in connectionManagers.Values)
    {
    audioEngineConnectionManager.StartReconnectionThread();
    }
    }
    }

    /// <summary>
    /// Disconnects every managed connection. The reconnection loops keep running and reconnect if
    /// still permitted and addressed.
    /// </summary>
    public void DisconnectFromDspComputers()
    {
    foreach (AudioEngineConnectionManager manager in connectionManagers.Values)
    {
    manager.Connection.Disconnect();
    }
    }
    /// <summary>
    /// Called when a connection is lost. Device version information is reset only once no manager
    /// reports a connection, so losing one of two DSPs leaves it intact.
    /// </summary>
    private void ResetDeviceStatusIfNoDspConnected()
    {
    if (!AnyDspConnected)
    {
    if (blacklightStatusMonitor != null)
    {
    blacklightStatusMonitor.ResetCurrentVersions();
    }
    if (ioStatusMonitor != null)
    {
    ioStatusMonitor.ResetVersions();
    }
    if (blacklightDeviceMonitor != null)
    {
    blacklightDeviceMonitor.ResetCurrentVersions();
    }
    }
    }

    /// <summary>
    /// Resends the single preallocated message on the given connection.
    /// </summary>
    private void SendPowerStatusRequest(Connection connection)
    {
    connection.SendMessage(powerStatusRequestMessage, false);
    }

    public void RebootDspComputers()
    {
    RebootDsp(dspConnections);
    }

    /// <summary>
    /// Accepts either one Connection or the whole DspConnections. The trace names the connection,
    /// or says "all" when the destination is not a single Connection. The second SendMessage
    /// argument here is true.
    /// </summary>
    private static void RebootDsp(ISendsToConnections destination)
    {
    Connection connection = destination as Connection;

    trace.TraceEvent(TraceEventType.Information, 0,
    "Sending reboot message to {0} DSP.",
    null == connection ? "all" : connection.DisplayName);
    TxMessage txMessage = TxMessage.Allocate(23, 128);
    destination.SendMessage(txMessage, true);
    }

    /// <summary>
    /// Sent by the reconnection loop after both resends, so it follows every replayed message on
    /// that connection.
    /// </summary>
    private static void SendResendCompleteMessage(Connection destination)
    {
    TxMessage txMessage = TxMessage.Allocate(43, 128);
    destination.SendMessage(txMessage, false);
    }

    /// <summary>
    /// The payload is eight UInt16 values of local time in this order: year, month, day of week
    /// (.NET numbering, Sunday = 0), day, hour, minute, second, millisecond. A receiver must read
    /// them in the same order.
    /// </summary>
    private static void SetDspTime(Connection destination)
    {
    trace.TraceEvent(TraceEventType.Information, 0, "Setting time on {0} DSP.", destination.DisplayName);
    TxMessage txMessage = TxMessage.Allocate(16, 128);
    DateTime now = DateTime.Now;
    txMessage.AddUInt16((ushort)now.Year);
    txMessage.AddUInt16((ushort)now.Month);
    txMessage.AddUInt16((ushort)now.DayOfWeek);
    txMessage.AddUInt16((ushort)now.Day);
    txMessage.AddUInt16((ushort)now.Hour);
    txMessage.AddUInt16((ushort)now.Minute);
    txMessage.AddUInt16((ushort)now.Second);
    txMessage.AddUInt16((ushort)now.Millisecond);
    destination.SendMessage(txMessage, false);
    }

    /// <summary>
    /// Replays controller state and then every process store to one destination, in a fixed order.
    /// The order is clock, port redundancy, core output configuration, sample-rate and sync
    /// controllers, physical port modes, and finally the stores. The lambda ignores its parameter
    /// and uses the captured destination.
    /// </summary>
    private void ResendAllMessages(ISendsToConnections destination)
    {
    Action<ISendsToConnections> action = _ =>
    {
    clockControl.ResendMessages(destination);
    if (null != madiPortsRedundancyControl)
    {
    madiPortsRedundancyControl.ResendMessages(destination);
    }
    if (null != blacklightPortsRedundancyControl)
    {
    blacklightPortsRedundancyControl.ResendMessages(destination);
    }
    // Each of the 3136 core outputs writes its configuration to the destination.
    coreOutputs.ForEach(coreOutput => coreOutput.SaveConfig(destination));
    if (null != danteBrooklynSrcController)
    {
    danteBrooklynSrcController.ResendMessages(destination);
    }
    if (null != danteHcSyncStateController)
    {
    danteHcSyncStateController.ResendMessages(destination);
    }
    if (null != danteHcSrcStateController)
    {
    danteHcSrcStateController.ResendMessages(destination);
    }
    if(PhysicalPortModeHardwareController!=null)
    {
    PhysicalPortModeHardwareController.ResendMessages(destination);
    }

    // Propagate to all the Processes.
    functionGenerators.ResendAllMessages(destination);
    functionGeneratorPluses.ResendAllMessages(destination);
    sampleMeters.ResendAllMessages(destination);
    adders.ResendAllMessages(destination);
    faders.ResendAllMessages(destination);
    eqs.ResendAllMessages(destination);
    allPasses.ResendAllMessages(destination);
    comps.ResendAllMessages(destination);
    gates.ResendAllMessages(destination);
    longDelays.ResendAllMessages(destination);
    buses.ResendAllMessages(destination);
    dynamics1.ResendAllMessages(destination);
    dynamics2.ResendAllMessages(destination);
    autoFaders.ResendAllMessages(destination);
    autoMixMembers.ResendAllMessages(destination);
    autoMixGroups.ResendAllMessages(destination);
    monitorSections.ResendAllMessages(destination);
    studioMonitors.ResendAllMessages(destination);
    fftOverlays.ResendAllMessages(destination);
    graphics.ResendAllMessages(destination);
    reverbs.ResendAllMessages(destination);
    deEssers.ResendAllMessages(destination);
    parametric10Eqs.ResendAllMessages(destination);
    parametric6Eqs.ResendAllMessages(destination);
    busComps.ResendAllMessages(destination);
    shortSimpleDelays.ResendAllMessages(destination);
    longSimpleDelays.ResendAllMessages(destination);
    multi6TapDelays.ResendAllMessages(destination);
    multi4TapDelays.ResendAllMessages(destination);
    multi2TapDelays.ResendAllMessages(destination);
    dynamicEq4s.ResendAllMessages(destination);
    dynamicEq2s.ResendAllMessages(destination);
    dynamicEq1s.ResendAllMessages(destination);
    chorusesVocal.ResendAllMessages(destination);
    chorusesGuitar.ResendAllMessages(destination);
    chorusesStereo.ResendAllMessages(destination);
    chorusesBandSplit.ResendAllMessages(destination);
    deNoisers.ResendAllMessages(destination);
    phasersClassic.ResendAllMessages(destination);
    flangersClassic.ResendAllMessages(destination);
    flangersEnvelope.ResendAllMessages(destination);
    flangersBandsplit.ResendAllMessages(destination);
    flangersPanning.ResendAllMessages(destination);
    listenMicComps.ResendAllMessages(destination);
    pitchShifters.ResendAllMessages(destination);
    vhds.ResendAllMessages(destination);
    transientShapers.ResendAllMessages(destination);
    enhancers.ResendAllMessages(destination);
    rtas.ResendAllMessages(destination);
    fftAnalysers.ResendAllMessages(destination);
    reverbsGated.ResendAllMessages(destination);
    reverbsHallOriginal.ResendAllMessages(destination);
    reverbsHallRecordingRoom.ResendAllMessages(destination);
    reverbsHallStadium.ResendAllMessages(destination);
    reverbsHallCathedral.ResendAllMessages(destination);
    reverbsHallTight.ResendAllMessages(destination);
    reverbsHallAmbient.ResendAllMessages(destination);
    reverbsPlate.ResendAllMessages(destination);
    splMeters.ResendAllMessages(destination);
    autoGains.ResendAllMessages(destination);
    drawEqs.ResendAllMessages(destination);
    multiBandComps.ResendAllMessages(destination);
    rackGates.ResendAllMessages(destination);
    reverbsDegen.ResendAllMessages(destination);
    lissajousPhaseScopes.ResendAllMessages(destination);
    jellyfishPhaseScopes.ResendAllMessages(destination);
    ampCabs.ResendAllMessages(destination);
    bassAmps.ResendAllMessages(destination);
    tapeEchos.ResendAllMessages(destination);
    mEq8s.ResendAllMessages(destination);
    mEq16s.ResendAllMessages(destination);
    mEq24s.ResendAllMessages(destination);
    pingPongDelays.ResendAllMessages(destination);
    stereoMonitorings.ResendAllMessages(destination);
    multiFormatMonitorings.ResendAllMessages(destination);
    autoBpms.ResendAllMessages(destination);
    blitsGenerators.ResendAllMessages(destination);
    stereoIdentGenerators.ResendAllMessages(destination);
    upMixers.ResendAllMessages(destination);
    downMixers.ResendAllMessages(destination);
    shortBasicDelays.ResendAllMessages(destination);
    longBasicDelays.ResendAllMessages(destination);
    loudnessMeters.ResendAllMessages(destination);
    truePeakMeters.ResendAllMessages(destination);
    summers.ResendAllMessages(destination);
    subSynths.ResendAllMessages(destination);
    ambisonicsEncoders.ResendAllMessages(destination);
    ambisonicsDecoders.ResendAllMessages(destination);
    ambisonicsDecoders2.ResendAllMessages(destination);
    autoPans.ResendAllMessages(destination);
    tfAnalysers.ResendAllMessages(destination);
    ambisonicsTranscoders.ResendAllMessages(destination);
    signalDetectors.ResendAllMessages(destination);
    bbcPpms.ResendAllMessages(destination);
    binauralRenderers.ResendAllMessages(destination);
    matrixMixers.ResendAllMessages(destination);
    blitzers.ResendAllMessages(destination);
    primarySourceExpanders.ResendAllMessages(destination);
    ltRtDownMixers.ResendAllMessages(destination);
    ltRtDecoders.ResendAllMessages(destination);
    };
    // Runs the lambda once, immediately, with the same destination it captured.
    action(destination);
    }

    /// <summary>
    /// The path is the config directory, a backslash and the file name; saving and loading both use
    /// it.
    /// </summary>
    private static string GetIpAddressFilePath()
    {return SystemFilePaths.ConfigFileDir+"\\AudioEngineAddress.xml";}
    /// <summary>
    /// XML shape of the address file: a version number and one RankAndAddress per RedundancyRank,
    /// with ranks written as their enum names.
    /// </summary>
    [Serializable]
    public class IpAddressFileMemento
    {
    /// <summary>
    /// Version 1 files carry no secondary address, and GetIpAddrStrings ignores SecondaryIpAddr for
    /// them. New files are always written as version 2.
    /// </summary>
    private  const  int  FileVersionWithoutSecondary=1;
    private  const  int  FileVersionWithSecondary=2;
    private  const  int  CurrentFileVersion=2;
    /// <summary>
    /// Writes every RedundancyRank enum value, not just the ranks in the table. A missing rank or
    /// network address is written as an empty string, so the file always holds a complete set.
    /// </summary>
    public IpAddressFileMemento(Dictionary<RedundancyRank, Dictionary<NetworkRank, string>> ipAddrStrings)
    {
    FileVersion=CurrentFileVersion;
    IpAddrStrings=new List<RankAndAddress>();
    foreach(RedundancyRank redundancyRank in Enum.GetValues(typeof(RedundancyRank)))
    {
    Dictionary<NetworkRank,string> rankAddrStrings;
    // A rank missing from the table becomes an empty map, so both lookups below fall back to empty
    // strings.
    if(!ipAddrStrings.TryGetValue(redundancyRank,out rankAddrStrings)) { rankAddrStrings=new Dictionary<NetworkRank,string>(); }
    string ipAddr;
    if(!rankAddrStrings.TryGetValue(NetworkRank.Primary,out ipAddr)) { ipAddr=string.Empty; }
    string secondaryIpAddr;
    if(!rankAddrStrings.TryGetValue(NetworkRank.Secondary,out secondaryIpAddr)) { secondaryIpAddr=string.Empty; }
    IpAddrStrings.Add(new RankAndAddress{RedundancyRank=redundancyRank.ToString(),IpAddr=ipAddr,SecondaryIpAddr=secondaryIpAddr});
    }
    }
    // Default constructor needed for XML serialization.
    public IpAddressFileMemento()
    { }

    /// <summary>
    /// Set by the XML serializer on load and compared with FileVersionWithoutSecondary to decide
    /// whether secondary addresses are read.
    /// </summary>
    public int FileVersion { get; set; }
    public List<RankAndAddress> IpAddrStrings { get; set; }

    [Serializable]
    public class RankAndAddress
    {
    // Default constructor needed for XML serialization.
    public RankAndAddress()
    { }

    /// <summary>
    /// The rank is stored as its enum name and parsed back with Enum.TryParse, so renaming an enum
    /// member breaks old files for that rank.
    /// </summary>
    public string RedundancyRank { get; set; }
    public string IpAddr { get; set; }
    public string SecondaryIpAddr { get; set; }
    }

    /// <summary>
    /// A null IpAddrStrings gives an empty result. Each entry whose rank name parses yields a
    /// primary and a secondary address. Unparseable names are logged and skipped, and a rank listed
    /// twice makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<RedundancyRank, Dictionary<NetworkRank, string>> GetIpAddrStrings()
    {
    Dictionary<RedundancyRank, Dictionary<NetworkRank, string>> ipAddrStrings
    = new Dictionary<RedundancyRank, Dictionary<NetworkRank, string>>();

    if(null != IpAddrStrings)
    {
    foreach(RankAndAddress rankAndAddr in IpAddrStrings)
    {
    RedundancyRank redundancyRank;
    if(Enum.TryParse(rankAndAddr.RedundancyRank,out redundancyRank))
    {
    Dictionary<NetworkRank,string> value=new Dictionary<NetworkRank,string>();
    value.Add(NetworkRank.Primary,rankAndAddr.IpAddr);
    // Example: a version 1 entry with IpAddr "a" yields Primary "a" and an empty Secondary,
    // whatever SecondaryIpAddr holds.
    value.Add(NetworkRank.Secondary,FileVersion>FileVersionWithoutSecondary?rankAndAddr.SecondaryIpAddr:string.Empty);
    ipAddrStrings.Add(redundancyRank,value);
    }
    else
    {
    trace.TraceEvent(TraceEventType.Error,0,
    "IpAddressFileMemento doesn't recognise RedundancyRank.{0}",rankAndAddr.RedundancyRank);
    }
    }
    }

    return ipAddrStrings;
    }
    }
    /// <summary>
    /// Serializes the whole address table. Any exception is traced and swallowed, so callers
    /// continue with the in-memory values.
    /// </summary>
    private void SaveIpAddresses()
    {
    string filename=GetIpAddressFilePath();
    try
    {
    IpAddressFileMemento ipAddressFileMemento=new IpAddressFileMemento(dspIpAddrStrings);
    TextWriter writer = new StreamWriter(filename);
    XmlSerializer serializer = new XmlSerializer(typeof (IpAddressFileMemento));
    serializer.Serialize(writer, ipAddressFileMemento);
    // Closing flushes the serialized text to the file.
    writer.Close();
    }
    catch (Exception ex)
    {
    trace.TraceEvent(TraceEventType.Error, 0,
    "Failed to save IP addresses: {0}",
    ex.Message);
    }
    }
    /// <summary>
    /// Ranks found in the file replace the in-memory entry for that rank; ranks absent from it keep
    /// the constructor defaults. A missing file triggers a save of the defaults. Read and
    /// deserialization errors are not caught here and propagate out of the constructor.
    /// </summary>
    private void LoadIpAddresses()
    {
    string filename=GetIpAddressFilePath();
    if(File.Exists(filename))
    {
    TextReader reader=new StreamReader(filename);
    // The reader settings prohibit DTDs and set no XmlResolver, so no DTD is processed and no
    // external resource is resolved.
    XmlReader xmlReader=XmlReader.Create(reader,new XmlReaderSettings{DtdProcessing=DtdProcessing.Prohibit,XmlResolver=null});
    XmlSerializer deserializer=new XmlSerializer(typeof (IpAddressFileMemento));
    IpAddressFileMemento restoredIpFile=(IpAddressFileMemento)deserializer.Deserialize(xmlReader);
    reader.Close();
    if(restoredIpFile!=null)
    {
    foreach(KeyValuePair<RedundancyRank,Dictionary<NetworkRank,string>> kv in restoredIpFile.GetIpAddrStrings())
    {
    // Replaces the whole per-network map, so a file entry overrides both defaults for that rank.
    dspIpAddrStrings[kv.Key]=kv.Value;
    }
    }
    }
    else
    {
    SaveIpAddresses();
    }
    }
    /// <summary>
    /// A null argument leaves that network's address unchanged, while an empty string clears it.
    /// The change is saved before the checks, so duplicate-address errors are only logged, never
    /// rejected. The affected manager then drops its connection so the next attempt uses the new
    /// address, and DspIpAddressChanged is raised.
    /// </summary>
    public void SetIpAddrStrings(RedundancyRank redundancyRank, string primaryIpAddrString=null, string secondaryIpAddrString=null)
    {
    trace.TraceEvent(TraceEventType.Information, 0, "AudioEngine setting IP address for {0} DSP;{1}{2}",
    redundancyRank,primaryIpAddrString!=null?" Primary=\""+primaryIpAddrString+"\"":string.Empty,
    secondaryIpAddrString!=null?" Secondary=\""+secondaryIpAddrString+"\"":string.Empty);

    Dictionary<NetworkRank, string> ipAddrStrings;
    // Creates an empty pair for a rank not yet in the table, so both network keys exist before the
    // writes below.
    if(!dspIpAddrStrings.TryGetValue(redundancyRank,out ipAddrStrings))
    {
    ipAddrStrings=MakeIpAddrStrings(string.Empty,string.Empty);
    dspIpAddrStrings.Add(redundancyRank,ipAddrStrings);
    }
    if(primaryIpAddrString!=null){ipAddrStrings[NetworkRank.Primary]=primaryIpAddrString;}
    if(secondaryIpAddrString!=null){ipAddrStrings[NetworkRank.Secondary]=secondaryIpAddrString;}
    SaveIpAddresses();

    // Example: setting Main secondary to the same text as Main primary logs an error, but the
    // address is kept.
    if(ipAddrStrings[NetworkRank.Primary].Equals(ipAddrStrings[NetworkRank.Secondary])){
    trace.TraceEvent(TraceEventType.Error,0,"Primary and Secondary {0} DSP IP address both set to \"{1}\".",
    redundancyRank,ipAddrStrings[NetworkRank.Primary]);
    }

    string ipAddrString,otherIpAddrString;
    // Fetches both addresses of the opposite rank (Backup for Main, Main for Backup) to compare
    // the new ones against.
    GetIpAddrStrings(redundancyRank==RedundancyRank.Main?RedundancyRank.Backup:RedundancyRank.Main,out ipAddrString,out otherIpAddrString);
    if(!string.IsNullOrEmpty(primaryIpAddrString)){
    if(primaryIpAddrString.Equals(ipAddrString)||primaryIpAddrString.Equals(otherIpAddrString)){
    trace.TraceEvent(TraceEventType.Error,0,"New Primary {0} DSP IP address {1} matches a {2} IP address ({3} {4}).",
    redundancyRank,redundancyRank==RedundancyRank.Main?RedundancyRank.Backup:RedundancyRank.Main,primaryIpAddrString,ipAddrString,otherIpAddrString);
    }
    }
    if(!string.IsNullOrEmpty(secondaryIpAddrString)){
    if(secondaryIpAddrString.Equals(ipAddrString)||secondaryIpAddrString.Equals(otherIpAddrString)){
    trace.TraceEvent(TraceEventType.Error,0,"New Secondary {0} DSP IP address {1} matches a {2} IP address ({3} {4}).",
    redundancyRank,redundancyRank==RedundancyRank.Main?RedundancyRank.Backup:RedundancyRank.Main,secondaryIpAddrString,ipAddrString,otherIpAddrString);
    }
    }

    // When the rank has no manager, as for Backup on a single-DSP system, the address is still
    // saved but no disconnect is forced.
    AudioEngineConnectionManager connectionManager=GetPerConnectionManager(redundancyRank);
    if (connectionManager!=null) { connectionManager.HandleDspIpAddressChange(); }
    OnDspIpAddressChanged();
    }
    /// <summary>
    /// True when at least one manager's connection reports Connected.
    /// </summary>
    public bool AnyDspConnected
    {
    get
    {
    return connectionManagers.Values.Any(connectionManager => connectionManager.Connected);
    }
    }
    public ClockControl ClockControl
    { get { return clockControl; } }
    public MadiPortsLockStatusPushHandler MadiPortsLockStatus
    { get { return madiPortsLockStatus; } }
    public BlacklightPortsLockStatusPushHandler BlacklightPortsLockStatus
    { get { return blacklightPortsLockStatus; } }
    public MadiPortsRedundancyControl MadiPortsRedundancyControl
    { get { return madiPortsRedundancyControl; } }
    public BlacklightPortsRedundancyControl BlacklightPortsRedundancyControl
    { get { return blacklightPortsRedundancyControl; } }

    /// <summary>
    /// A missing rank gives two empty strings and an assertion; a rank that is present but lacks a
    /// network key also asserts. The reconnection loop treats empty strings as "no address".
    /// </summary>
    public void GetIpAddrStrings(RedundancyRank redundancyRank, out string primaryIpAddr, out string secondaryIpAddr)
    {
    Dictionary<NetworkRank, string> ipAddrStrings;
    if(dspIpAddrStrings.TryGetValue(redundancyRank,out ipAddrStrings))
    {
    if(!ipAddrStrings.TryGetValue(NetworkRank.Primary,out primaryIpAddr)){PriroraAssert.Assert(false);}
    if(!ipAddrStrings.TryGetValue(NetworkRank.Secondary,out secondaryIpAddr)){PriroraAssert.Assert(false);return;}
    }
    else
    {
    primaryIpAddr=string.Empty;
    secondaryIpAddr=string.Empty;
    PriroraAssert.Assert(false);
    }
    }
    /// <summary>
    /// Copies a contiguous range by list position. Example: startIndex 64 and count 64 return the
    /// objects built with indices 64 to 127. A range ending past 3136 throws ArgumentException, and
    /// the list is converted to an array on every call.
    /// </summary>
    public CoreInput[] GetIndexedInputs(int startIndex,int count)
    {
    if(startIndex+count>coreInputs.Count) {throw new ArgumentException("Index and count exceed the total number of routable DSP inputs.");}
    CoreInput[] indexedInputs=new CoreInput[count];
    Array.Copy(coreInputs.ToArray(),startIndex,indexedInputs,0,count);
    return indexedInputs;
    }
    /// <summary>
    /// Same range rule as GetIndexedInputs, applied to the routed outputs.
    /// </summary>
    public CoreOutput[] GetIndexedOutputs(int startIndex,int count)
    {
    if(startIndex+count>coreOutputs.Count) {throw new ArgumentException("Index and count exceed the total number of routable DSP outputs.");}
    CoreOutput[] indexedOutputs=new CoreOutput[count];
    Array.Copy(coreOutputs.ToArray(),startIndex,indexedOutputs,0,count);
    return indexedOutputs;
    }
    /// <summary>
    /// Always 49, the connector count used to size the array.
    /// </summary>
    public int NumberOfControllers{get{return ioMemoryControllers.Length;}}
    /// <summary>
    /// Returns null for an index at or past the array length instead of throwing.
    /// </summary>
    public MemoryController GetIOMemoryController(int index)
    {
    if(ioMemoryControllers.Length<=index)
    return null;
    return ioMemoryControllers[index];
    }
    public MidiController GetMidiController(int index)
    {
    if(midiControllers.Length<=index)
    return null;
    return midiControllers[index];
    }
    public IOFirmwareUpdater IoFirmwareUpdater
    {
    get { return ioFirmwareUpdater; }
    }
    public IAnnouncesBlacklightHardwareStatusChanges BlacklightStatusPushHandler
    {
    get { return blacklightStatusPushHandler; }
    }
    public IAnnouncesConnectedDeviceChanged LiveDanteExpansionConnectedDeviceChangedAnnouncer
    {
    get { return liveDanteExpansionAnnouncer; }
    }
    /// <summary>
    /// Each FxLoop property yields the single index 48, matching the FxLoop constants above.
    /// </summary>
    public static IEnumerable<int> FxLoopMadiConnectorIndices
    {
    get
    {
    yield return 48;
    }
    }
    public static IEnumerable<int> FxLoopLockStatusIndices
    {
    get
    {
    yield return 48;
    }
    }
    public static IEnumerable<int> FxLoopRedundancyStatusIndices
    {
    get
    {
    yield return 48;
    }
    }
    /// <summary>
    /// These three index properties yield nothing, so callers iterating them do no work.
    /// </summary>
    public static IEnumerable<int> DanteMadiConnectorIndices
    {
    get
    {
    yield break;
    }
    }
    public static IEnumerable<int> DanteLockStatusIndices
    {
    get
    {
    yield break;
    }
    }
    public static IEnumerable<int> DanteRedundancyStatusIndices
    {
    get
    {
    yield break;
    }
    }
    public DanteSampleRatePushHandler DanteSampleRatePushHandler
    {
    get
    {
    return danteSampleRatePushHandler;
    }
    }
    public DanteBrooklynSrcController DanteBrooklynSrcController
    {
    get
    {
    return danteBrooklynSrcController;
    }
    }
    public DspPsuStatusMessageHandler DspPsuStatusMessageHandler
    {
    get
    {
    return dspPsuStatusMessageHandler;
    }
    }
    public ProcessStore<FunctionGeneratorProcess> FunctionGenerators
    {
    get { return functionGenerators; }
    }
    public ProcessStore<FunctionGeneratorPlusProcess> FunctionGeneratorPluses
    {
    get { return functionGeneratorPluses; }
    }
    public ProcessStore<SampleMeter> SampleMeters
    {
    get { return sampleMeters; }
    }
    public ProcessStore<AdderProcess> Adders
    {
    get { return adders; }
    }
    public ProcessStore<FaderProcess> Faders
    {
    get { return faders; }
    }
    public ProcessStore<EqProcess> Eqs
    {
    get { return eqs; }
    }
    public ProcessStore<AllPassProcess> AllPasses
    {
    get { return allPasses; }
    }
    public ProcessStore<CompProcess> Comps
    {
    get { return comps; }
    }
    public ProcessStore<GateProcess> Gates
    {
    get { return gates; }
    }
    public ProcessStore<LongDelayProcess> LongDelays
    {
    get { return longDelays; }
    }
    public ProcessStore<BusProcess> Buses
    {
    get { return buses; }
    }
    public ProcessStore<Dynamics1Process> Dynamics1
    {
    get { return dynamics1; }
    }
    public ProcessStore<Dynamics2Process> Dynamics2
    {
    get { return dynamics2; }
    }
    public ProcessStore<AutoFaderProcess> AutoFaders
    {
    get { return autoFaders; }
    }
    public ProcessStore<AutoMixMemberProcess> AutoMixMembers
    {
    get { return autoMixMembers; }
    }
    public ProcessStore<AutoMixGroupProcess> AutoMixGroups
    {
    get { return autoMixGroups; }
    }
    public ProcessStore<MonitorSectionProcess> MonitorSections
    {
    get { return monitorSections; }
    }
    public ProcessStore<StudioMonitorProcess> StudioMonitors
    {
    get { return studioMonitors; }
    }
    public ProcessStore<FftOverlayProcess> FftOverlays
    {
    get { return fftOverlays; }
    }
    public ProcessStore<GraphicProcess> Graphics
    {
    get { return graphics; }
    }
    public ProcessStore<ReverbProcess> Reverbs
    {
    get { return reverbs; }
    }
    public ProcessStore<DeEsserProcess> DeEssers
    {
    get { return deEssers; }
    }
    public ProcessStore<Parametric10EqProcess> Parametric10Eqs
    {
    get { return parametric10Eqs; }
    }
    public ProcessStore<Parametric6EqProcess> Parametric6Eqs
    {
    get { return parametric6Eqs; }
    }
    public ProcessStore<BusCompProcess> BusComps
    {
    get { return busComps; }
    }
    public ProcessStore<ShortSimpleDelayProcess> ShortSimpleDelays
    {
    get { return shortSimpleDelays; }
    }
    public ProcessStore<LongSimpleDelayProcess> LongSimpleDelays
    {
    get { return longSimpleDelays; }
    }
    public ProcessStore<Multi6TapDelayProcess> Multi6TapDelays
    {
    get { return multi6TapDelays; }
    }
    public ProcessStore<Multi4TapDelayProcess> Multi4TapDelays
    {
    get { return multi4TapDelays; }
    }
    public ProcessStore<Multi2TapDelayProcess> Multi2TapDelays
    {
    get { return multi2TapDelays; }
    }
    public ProcessStore<DynamicEq4Process> DynamicEq4s
    {
    get { return dynamicEq4s; }
    }
    public ProcessStore<DynamicEq2Process> DynamicEq2s
    {
    get { return dynamicEq2s; }
    }
    public ProcessStore<DynamicEq1Process> DynamicEq1s
    {
    get { return dynamicEq1s; }
    }
    public ProcessStore<ChorusVocalProcess> ChorusesVocal
    {
    get { return chorusesVocal; }
    }
    public ProcessStore<ChorusGuitarProcess> ChorusesGuitar
    {
    get { return chorusesGuitar; }
    }
    public ProcessStore<ChorusStereoProcess> ChorusesStereo
    {
    get { return chorusesStereo; }
    }
    public ProcessStore<ChorusBandSplitProcess> ChorusesBandSplit
    {
    get { return chorusesBandSplit; }
    }
    public ProcessStore<DeNoiserProcess> DeNoisers
    {
    get { return deNoisers; }
    }
    public ProcessStore<PhaserClassicProcess> PhasersClassic
    {
    get { return phasersClassic; }
    }
    public ProcessStore<FlangerClassicProcess> FlangersClassic
    {
    get { return flangersClassic; }
    }
    public ProcessStore<FlangerEnvelopeProcess> FlangersEnvelope
    {
    get { return flangersEnvelope; }
    }
    public ProcessStore<FlangerBandsplitProcess> FlangersBandsplit
    {
    get { return flangersBandsplit; }
    }
    public ProcessStore<FlangerPanningProcess> FlangersPanning
    {
    get { return flangersPanning; }
    }
    public ProcessStore<ListenMicCompProcess> ListenMicComps
    {
    get { return listenMicComps; }
    }
    public ProcessStore<PitchShifterProcess> PitchShifters
    {
    get { return pitchShifters; }
    }
    public ProcessStore<VhdProcess> Vhds
    {
    get { return vhds; }
    }
    public ProcessStore<TransientShaperProcess> TransientShapers
    {
    get { return transientShapers; }
    }
    public ProcessStore<EnhancerProcess> Enhancers
    {
    get { return enhancers; }
    }
    public ProcessStore<RtaProcess> Rtas
    {
    get { return rtas; }
    }
    public ProcessStore<FftAnalyserProcess> FftAnalysers
    {
    get { return fftAnalysers; }
    }
    public ProcessStore<ReverbGatedProcess> ReverbsGated
    {
    get { return reverbsGated; }
    }
    public ProcessStore<ReverbHallOriginalProcess> ReverbsHallOriginal
    {
    get { return reverbsHallOriginal; }
    }
    public ProcessStore<ReverbHallRecordingRoomProcess> ReverbsHallRecordingRoom
    {
    get { return reverbsHallRecordingRoom; }
    }
    public ProcessStore<ReverbHallStadiumProcess> ReverbsHallStadium
    {
    get { return reverbsHallStadium; }
    }
    public ProcessStore<ReverbHallCathedralProcess> ReverbsHallCathedral
    {
    get { return reverbsHallCathedral; }
    }
    public ProcessStore<ReverbHallTightProcess> ReverbsHallTight
    {
    get { return reverbsHallTight; }
    }
    public ProcessStore<ReverbHallAmbientProcess> ReverbsHallAmbient
    {
    get { return reverbsHallAmbient; }
    }
    public ProcessStore<ReverbPlateProcess> ReverbsPlate
    {
    get { return reverbsPlate; }
    }
    public ProcessStore<SplMeterProcess> SplMeters
    {
    get { return splMeters; }
    }
    public ProcessStore<AutoGainProcess> AutoGains
    {
    get { return autoGains; }
    }
    public ProcessStore<DrawEQProcess> DrawEqs
    {
    get { return drawEqs; }
    }
    public ProcessStore<MultiBandCompProcess> MultiBandComps
    {
    get { return multiBandComps; }
    }
    public ProcessStore<RackGateProcess> RackGates
    {
    get { return rackGates; }
    }
    public ProcessStore<ReverbDegenProcess> ReverbsDegen
    {
    get { return reverbsDegen; }
    }
    public ProcessStore<LissajousPhaseScopeProcess> LissajousPhaseScopes
    {
    get { return lissajousPhaseScopes; }
    }
    public ProcessStore<JellyfishPhaseScopeProcess> JellyfishPhaseScopes
    {
    get { return jellyfishPhaseScopes; }
    }
    public ProcessStore<AmpCabProcess> AmpCabs
    {
    get { return ampCabs; }
    }
    public ProcessStore<BassAmpProcess> BassAmps
    {
    get { return bassAmps; }
    }
    public ProcessStore<TapeEchoProcess> TapeEchos
    {
    get { return tapeEchos; }
    }
    public ProcessStore<MEq8Process> MEq8s
    {
    get { return mEq8s; }
    }
    public ProcessStore<MEq16Process> MEq16s
    {
    get { return mEq16s; }
    }
    public ProcessStore<MEq24Process> MEq24s
    {
    get { return mEq24s; }
    }
    public ProcessStore<PingPongDelayProcess> PingPongDelays
    {
    get { return pingPongDelays; }
    }
    public ProcessStore<StereoMonitoringProcess> StereoMonitorings
    {
    get { return stereoMonitorings; }
    }
    public ProcessStore<MultiFormatMonitoringProcess> MultiFormatMonitorings
    {
    get { return multiFormatMonitorings; }
    }
    public ProcessStore<AutoBpmProcess> AutoBpms
    {
    get { return autoBpms; }
    }
    public ProcessStore<BlitsGeneratorProcess> BlitsGenerators
    {
    get { return blitsGenerators; }
    }
    public ProcessStore<StereoIdentGeneratorProcess> StereoIdentGenerators
    {
    get { return stereoIdentGenerators; }
    }
    public ProcessStore<UpMixerProcess> UpMixers
    {
    get { return upMixers; }
    }
    public ProcessStore<DownMixerProcess> DownMixers
    {
    get { return downMixers; }
    }
    public ProcessStore<ShortBasicDelayProcess> ShortBasicDelays
    {
    get { return shortBasicDelays; }
    }
    public ProcessStore<LongBasicDelayProcess> LongBasicDelays
    {
    get { return longBasicDelays; }
    }
    public ProcessStore<LoudnessMeterProcess> LoudnessMeters
    {
    get { return loudnessMeters; }
    }
    public ProcessStore<TruePeakMeterProcess> TruePeakMeters
    {
    get { return truePeakMeters; }
    }
    public ProcessStore<SummerProcess> Summers
    {
    get { return summers; }
    }
    public ProcessStore<SubSynthProcess> SubSynths
    {
    get { return subSynths; }
    }
    public ProcessStore<AutoPanProcess> AutoPans
    {
    get { return autoPans; }
    }
    public ProcessStore<BbcPpmProcess> BbcPpms
    {
    get { return bbcPpms; }
    }
    public ProcessStore<AmbisonicsEncoderProcess> AmbisonicsEncoders
    {
    get { return ambisonicsEncoders; }
    }
    public ProcessStore<AmbisonicsDecoderProcess> AmbisonicsDecoders
    {
    get { return ambisonicsDecoders; }
    }
    public ProcessStore<AmbisonicsDecoder2Process> AmbisonicsDecoders2
    {
    get { return ambisonicsDecoders2; }
    }
    public ProcessStore<TfAnalyserProcess> TfAnalysers
    {
    get { return tfAnalysers; }
    }
    public ProcessStore<AmbisonicsTranscoderProcess> AmbisonicsTranscoders
    {
    get { return ambisonicsTranscoders; }
    }
    public ProcessStore<SignalDetectorProcess> SignalDetectors
    {
    get { return signalDetectors; }
    }
    public ProcessStore<BinauralRendererProcess> BinauralRenderers
    {
    get { return binauralRenderers; }
    }
    public ProcessStore<MatrixMixerProcess> MatrixMixers
    {
    get { return matrixMixers; }
    }
    public ProcessStore<BlitzerProcess> Blitzers
    {
    get { return blitzers; }
    }
    public ProcessStore<PrimarySourceExpanderProcess> PrimarySourceExpanders
    {
    get { return primarySourceExpanders; }
    }
    public ProcessStore<LtRtDownMixerProcess> LtRtDownMixers
    {
    get { return ltRtDownMixers; }
    }
    public ProcessStore<LtRtDecoderProcess> LtRtDecoders
    {
    get { return ltRtDecoders; }
    }
    public AutoBpmDataPushReceiver AutoBpmDataPushReceiver
    {
    get { return autoBpmDataPushReceiver; }
    }
    /// <summary>
    /// Null-conditional call: if there is no status push handler, or it returns no status for this
    /// port on the active DSP rank, an error is traced and null is returned.
    /// </summary>
    public SampleRateStatus GetActiveDspBlacklightDeviceDanteSampleRateStatus(int portNumber)
    {
    var sampleRateStatus = blacklightStatusPushHandler?.GetSampleRateStatus(ActiveDspRank, portNumber);
    if (null != sampleRateStatus)
    {
    return sampleRateStatus;
    }
    trace.TraceEvent(TraceEventType.Error, 0, "Could not get a SampleRateStatus for port {0}", portNumber);
    return null;
    }
    /// <summary>
    /// Builds the IO sub-level with memory, firmware programming, redundancy, MIDI and clock
    /// commands. SETMADIRED is added only when redundant MADI is supported.
    /// </summary>
    private void AddIoCommands(CmdLevel cmdLevel)
    {
    // This argument object is shared by PROG and SETMADIRED, and both handlers look it up by the
    // text "connector index".
    MandatoryArgument connectorIndexArgument=new MandatoryArgument("connector index","Zero-based index of the connector)");
    // AddCmd returns the level, so these calls chain onto the new IO level before it is added to
    // the parent.
    cmdLevel.AddCmd(new CmdLevel("IO","DSP IO")
    .AddCmd(new Commands((IHasMemoryControllers)MemoryControllersProvider.Instance).CmdLevel)
    .AddCmd(new Cmd("PROG","Program a device on a given connector with the latest firmware",ProgramIoDevice,
    connectorIndexArgument,
    new MandatoryArgument("daisy chain index","Zero-based index of any daisy chained device"),
    new MandatoryArgument(CardIndexArgName,"Zero-based index of any specific card"),
    new MandatoryArgument(LocalArgName,"Whether the card is local or external")))
    .AddCmd(new Cmd("BLACKLIGHT","Send a global BLII redundancy enabled message (t/f)",SendBlacklightRedundancyState))
    .AddCmd(new Cmd("MIDI","Send a [status][data][data] MIDI message on daisy-chain index of a particular controller",SendMidiMessage))
    .AddCmd(new Cmd("SETCLK","Set clock select: source input",SetClockSource))
    .AddCmd(new Cmd("SETFALLBACK","Set clock select: source input",SetFallbackClockSource)));
    if (Options.Options.SupportsRedundantMadi)
    {
    cmdLevel.AddCmd(new Cmd("SETMADIRED","Set Madi I/O connector redundancy-enabled status",SetMadiRedundancy,
    connectorIndexArgument,
    new MandatoryArgument(StateArgName,StateArgDescription)));
    }
    }
    /// <summary>
    /// Any argument that fails to parse ends the command silently. The card index integer is cast
    /// straight to IOCard and passed with the other values to the firmware updater's copy activity.
    /// </summary>
    private void ProgramIoDevice(UserArgumentValues args)
    {
    int connectorIndex,daisyChainIndex,cardIndex;
    bool isLocal;
    if(!args.GetInt32ValueForArgument("connector index",out connectorIndex)||
    !args.GetInt32ValueForArgument("daisy chain index",out daisyChainIndex)||
    !args.GetInt32ValueForArgument(CardIndexArgName,out cardIndex)||
    !args.GetBoolValueForArgument(LocalArgName,out isLocal))
    {
    return;
    }
    ioFirmwareUpdater.CopyActivity.UpdateFirmware(connectorIndex,daisyChainIndex,(IOCard)cardIndex,isLocal);
    }
    /// <summary>
    /// Reads five integers from the interpreter in order: controller index, daisy-chain index, then
    /// three message bytes. Each byte keeps only its low 8 bits, so 300 becomes 44. The controller
    /// index is used directly as an array index.
    /// </summary>
    private void SendMidiMessage()
    {
    byte[] midiMessage=new byte[3];
    int controllerIndex=Singleton<Interp>.Instance.GetInt();
    int daisyChainIndex=Singleton<Interp>.Instance.GetInt();
    midiMessage[0]=(byte)Singleton<Interp>.Instance.GetInt();
    midiMessage[1]=(byte)Singleton<Interp>.Instance.GetInt();
    midiMessage[2]=(byte)Singleton<Interp>.Instance.GetInt();
    midiControllers[controllerIndex].SendData(midiMessage,daisyChainIndex);
    }
    /// <summary>
    /// Needs both arguments to parse and the MADI redundancy control to exist; that control is null
    /// unless redundant MADI is supported. Otherwise the command returns after at most a trace.
    /// </summary>
    private void SetMadiRedundancy(UserArgumentValues args)
    {
    int connectorIndex;
    bool state;
    if(!args.GetInt32ValueForArgument("connector index",out connectorIndex)||!args.GetBoolValueForArgument(StateArgName,out state))
    {
    return;
    }
    MadiPortsRedundancyControl redundancyControl=madiPortsRedundancyControl;
    if(redundancyControl==null)
    {
    trace.TraceEvent(TraceEventType.Error,0,"SendRedundantMadiCmd is not valid if m_madiPortsRedundancyControl is null");
    return;
    }
    redundancyControl.HardwareRangeRedundancyController.SetIsRedundancyEnabledPerPortIndex(connectorIndex,state);
    }
    /// <summary>
    /// Reads one boolean and applies it as a single-element state array through the Blacklight
    /// redundancy control's IAppliesRedundancyToHardware interface.
    /// </summary>
    private void SendBlacklightRedundancyState()
    {
    bool enabled=Singleton<Interp>.Instance.GetBoolean();
    trace.TraceEvent(TraceEventType.Information,0,string.Format("Sending global BLII redundancy state '{0}' to the DSP",enabled));
    ((IAppliesRedundancyToHardware)blacklightPortsRedundancyControl).ApplyRedundantStatesToHardware(new bool[]{enabled});
    }
    /// <summary>
    /// Reads three integers and sets the primary clock selection; the three remaining parameters
    /// are passed as null.
    /// </summary>
    private void SetClockSource()
    {
    int first=Singleton<Interp>.Instance.GetInt();
    int second=Singleton<Interp>.Instance.GetInt();
    int third=Singleton<Interp>.Instance.GetInt();
    clockControl.UpdateClockSelect(ClockLevel.Primary,first,second,third,null,null,null);
    }
    /// <summary>
    /// Same as SetClockSource, but for the fallback clock level.
    /// </summary>
    private void SetFallbackClockSource()
    {
    int first=Singleton<Interp>.Instance.GetInt();
    int second=Singleton<Interp>.Instance.GetInt();
    int third=Singleton<Interp>.Instance.GetInt();
    clockControl.UpdateClockSelect(ClockLevel.Fallback,first,second,third,null,null,null);
    }
    /// <summary>
    /// One instance per DSP connection. Its constructor registers message handlers and creates the
    /// per-DSP updaters. StartReconnectionThread runs the loop that connects, handshakes, updates
    /// DSP code and replays state. SetConnectionPermitted and HandleDspIpAddressChange can be
    /// called from other threads to force a disconnect.
    /// </summary>
    public class AudioEngineConnectionManager
    {
    private readonly AudioEngine audioEngine;
    /// <summary>
    /// Named with the DSP rank and also given to the Connection as its ManagementTrace, so both log
    /// under the same source.
    /// </summary>
    public readonly SeverityTraceSource m_managementTrace;
    /// <summary>
    /// The DspSoftwareUpdater for this DSP, exposed through the DspSoftwareUpdater property.
    /// </summary>
    private readonly DspSoftwareUpdater memoryHelper;
    private readonly DspSoundCardFirmwareUpdater dspSoundCardFirmwareUpdater;
    private readonly BrooklynSoftwareExporter brooklynSoftwareExporter;
    private readonly D124CardFirmwareUpdater d124CardFirmwareUpdater;
    private readonly DspRedundancyControl dspRedundancyControl;
    private readonly DspHardwareVariantFunction dspHardwareVariant;
    /// <summary>
    /// Overwritten after each accepted handshake.
    /// </summary>
    private string dspSoftwareBuildDate;
    /// <summary>
    /// Incremented on each disconnected pass. It is reset to 0 after a good handshake, on an
    /// address change, on a disconnect forced by lost permission, and while there is no permission
    /// or no address. It drives log throttling and is passed to Connect.
    /// </summary>
    private int reconnectionCount;
    private readonly Connection connection;
    /// <summary>
    /// Signalled by HandleDspUpdateResult. The reconnection thread waits on it for up to 90 seconds
    /// after starting a code update.
    /// </summary>
    readonly AutoResetEvent updateResult = new AutoResetEvent(false);
    /// <summary>
    /// Written by SetConnectionPermitted and read by the reconnection loop on every pass.
    /// </summary>
    private bool connectionPermitted = true;
    private EventHandler connectedStateChanged;

    /// <summary>
    /// Registers HandleDspUpdateResult and HandleDisconnectingForNewConnection for the message
    /// numbers shown. The sound-card updater is the 020 or 120 variant depending on the option, and
    /// null when neither option is set. The exporter exists only with the 020 card.
    /// </summary>
    public AudioEngineConnectionManager(AudioEngine audioEngine, Connection connection, string monitorFile,
    Dictionary<DspHardwareVariant, string> hwVarToAppFile)
    {
    this.audioEngine = audioEngine;
    this.connection = connection;

    m_managementTrace =
    new SeverityTraceSource("AudioEngineConnectionManager" + connection.DspRedundancyRank, SourceLevels.Information);
    Connection.ManagementTrace = m_managementTrace;

    memoryHelper = new DspSoftwareUpdater(Connection, monitorFile, hwVarToAppFile);

    Connection.RegisterHandler(24, HandleDspUpdateResult);
    Connection.RegisterHandler(5, HandleDisconnectingForNewConnection);

    if (Options.Options.Has020SoundCard)
    {
    dspSoundCardFirmwareUpdater = new Dsp020CardFirmwareUpdater(Connection.DspRedundancyRank.ToString(), Connection.DisplayName);
    brooklynSoftwareExporter = new BrooklynSoftwareExporter(Connection.DspRedundancyRank.ToString(), Connection.DisplayName);
    }
    else if (Options.Options.Has120SoundCard)
    {
    dspSoundCardFirmwareUpdater = new Dsp120CardFirmwareUpdater(Connection.DspRedundancyRank.ToString(), Connection.DisplayName);
    }

    dspHardwareVariant = new DspHardwareVariantFunction(Connection.DspRedundancyRank.ToString());
    // Starts as TypeH until a handshake reports the real variant.
    CurrentDspHardwareVariant = DspHardwareVariant.TypeH;

    if (Options.Options.HasD124Cards)
    d124CardFirmwareUpdater = new D124CardFirmwareUpdater(Connection);

    dspRedundancyControl = new DspRedundancyControl(Connection);
    // Not stored, and this class does not refer to it again.
    new DspHardwareMonitor(Connection);
    }

    internal DspSoftwareUpdater DspSoftwareUpdater { get { return memoryHelper; } }
    internal DspSoundCardFirmwareUpdater DspSoundCardFirmwareUpdater { get { return dspSoundCardFirmwareUpdater; } }

    private BrooklynSoftwareExporter BrooklynSoftwareExporter { get { return brooklynSoftwareExporter; } }

    private D124CardFirmwareUpdater D124CardFirmwareUpdater { get { return d124CardFirmwareUpdater; } }

    internal DspRedundancyControl DspRedundancyControl { get { return dspRedundancyControl; } }

    private DspHardwareVariantFunction DspHardwareVariantFunction { get { return dspHardwareVariant; } }

    /// <summary>
    /// Not backed by a field. The setter publishes the value through the display function, and the
    /// getter reads back its last displayed value, falling back to TypeH when nothing usable was
    /// displayed.
    /// </summary>
    internal DspHardwareVariant CurrentDspHardwareVariant
    {
    get
    {
    EnumValueEventArgs<DspHardwareVariant> enumVal = DspHardwareVariantFunction.LastDisplayedValue as EnumValueEventArgs<DspHardwareVariant>;
    return null == enumVal ? DspHardwareVariant.TypeH : enumVal.EnumValue;
    }
    private set
    {
    DspHardwareVariantFunction.SendToDisplays(new EnumValueEventArgs<DspHardwareVariant>(value));
    }
    }

    internal string DspSoftwareBuildDate { get { return dspSoftwareBuildDate; } private set { dspSoftwareBuildDate = value; } }

    /// <summary>
    /// Read through the software updater, so it reflects SetCurrentVersion after a handshake and
    /// ResetCurrentVersion after a loss.
    /// </summary>
    public string DspSoftwareVersion
    {
    get
    {
    return DspSoftwareUpdater.GetCurrentVersion();
    }
    }
    public bool Connected
    {
    get { return Connection.Connected; }
    }
    public bool GetConnectionPermitted()
    {
    return connectionPermitted;
    }
    public Connection Connection { get { return connection; } }

    /// <summary>
    /// Explicit accessors over a private delegate. OnConnectedStateChanged copies the delegate
    /// before invoking it, so a concurrent unsubscribe cannot null it between the check and the
    /// call.
    /// </summary>
    public event EventHandler ConnectedStateChanged
    {
    add
    {
    connectedStateChanged += value;
    }
    remove
    {
    connectedStateChanged -= value;
    }
    }

    private void OnConnectedStateChanged()
    {
    EventHandler handler = connectedStateChanged;
    if (handler != null)
    {
    handler(this, EventArgs.Empty);
    }
    }
    /// <summary>
    /// Carries the reason and the two addresses from HandleDisconnectingForNewConnection. The
    /// setters are internal, so only this assembly fills them in.
    /// </summary>
    public class DisconnectingForNewConnectionEventArgs : EventArgs
    {
    private DisconnectingForNewConnectionReason disconnectReason;
    private string disconnectTriggerDspIpAddress;
    private string newConnectionAudioServerIpAddress;

    // The following public default constructor is required, because when this event/EventArgs passes through
    // the system under-test wrapper, it requires the default constructor.
    public DisconnectingForNewConnectionEventArgs()
    {
    }

    public DisconnectingForNewConnectionReason DisconnectReason { get { return disconnectReason; } internal set { disconnectReason = value; } }
    public string DisconnectTriggerDspIpAddress { get { return disconnectTriggerDspIpAddress; } internal set { disconnectTriggerDspIpAddress = value; } }
    public string NewConnectionAudioServerIpAddress { get { return newConnectionAudioServerIpAddress; } internal set { newConnectionAudioServerIpAddress = value; } }
    }

    /// <summary>
    /// Values match the integers read from the message; any other value is mapped to Unknown. The
    /// descriptions appear in the trace text.
    /// </summary>
    public enum DisconnectingForNewConnectionReason
    {
    [Description("Unknown")]
    Unknown = 0,
    [Description("Mismatched Session ID")]
    MismatchedSessionId = 1,
    [Description("Replaced Connection")]
    ReplacedConnection = 2,
    }

    public event EventHandler<DisconnectingForNewConnectionEventArgs> DisconnectingForNewConnection;

    private void OnDisconnectingForNewConnection(DisconnectingForNewConnectionEventArgs e)
    {
    EventHandler<DisconnectingForNewConnectionEventArgs> handler = DisconnectingForNewConnection;
    if (handler != null)
    {
    handler(this, e);
    }
    }
    /// <summary>
    /// A background thread, so it does not keep the process alive; it is registered with
    /// ThreadManager before starting.
    /// </summary>
    public void StartReconnectionThread()
    {
    Thread thread = new Thread(ReconnectionThreadProc) { IsBackground = true, Name = Connection.DisplayName + "DSP Driver Reconnection Thread" };
    ThreadManager.Add(thread);
    thread.Start();
    }

    /// <summary>
    /// Loops until application shutdown. While connected, it polls once a second for lost
    /// permission or a model/hardware mismatch. While disconnected, it connects, handshakes and
    /// validates the reply, then either updates DSP code and disconnects, or publishes the
    /// connection and replays all state. Any exception is traced and, unless configured to
    /// terminate, followed by a 5-second pause.
    /// </summary>
    private void ReconnectionThreadProc()
    {
    ThreadManager.Add((string)null);
    // successfulConnection stays true from a connect until a completed handshake or a failed
    // connect, so only the first connect in that span logs unthrottled. successfulHandshake makes
    // HandleConnectionLost run once per lost session.
    bool successfulConnection = false;
    bool successfulHandshake = false;
    // Cached once, since the connection's name and rank do not change during the loop.
    string connectionDisplayName = Connection.DisplayName;
    RedundancyRank dspRedundancyRank = Connection.DspRedundancyRank;
    while (!LifetimeManagement.ApplicationIsShuttingDown)
    {
    try
    {
    if (Connection.Connected)
    {
    // Permission was removed while connected, so the loop disconnects now; the disconnected branch
    // will not reconnect until permission returns.
    if (!connectionPermitted)
    {
    m_managementTrace.TraceEvent(TraceEventType.Information, 0,
    "Connection no longer permitted for {0} so disconnecting",
    connectionDisplayName);
    Connection.Disconnect();
    }
    else
    {
    Model model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
    // The model can change after connecting. With an incompatible model, a published connection
    // reboots the DSP and waits a second before disconnecting; an unpublished one just
    // disconnects.
    if (!ConsoleDspContracts.ModelIsCompatibleWithDsp(model, CurrentDspHardwareVariant))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Current model '{0}' incompatible with DSP hardware variant '{1}' on established connection. {2} {3} DSP.",
    model, CurrentDspHardwareVariant.ToDescription(),
    Connection.Published ? "Rebooting" : "Disconnecting from", connectionDisplayName);
    if (Connection.Published)
    {
    AudioEngine.RebootDsp(Connection);
    Thread.Sleep(TimeSpan.FromMilliseconds(1000));
    }
    Connection.Disconnect();
    }
    }
    // One-second poll while connected.
    Thread.Sleep(TimeSpan.FromMilliseconds(1000));
    }
    else
    {
    // First pass after a handshaked session drops: clear the versions and notify listeners,
    // exactly once.
    if (successfulHandshake)
    {
    HandleConnectionLost();
    successfulHandshake = false;
    }

    reconnectionCount++;
    string primaryIpAddr, secondaryIpAddr;
    audioEngine.GetIpAddrStrings(dspRedundancyRank, out primaryIpAddr, out secondaryIpAddr);
    // With no permission, or both addresses empty, no connect is tried and the counter stays at 0.
    // Connected stays false, so the 5-second wait below follows.
    if (!connectionPermitted || ((string.IsNullOrEmpty(primaryIpAddr)) && (string.IsNullOrEmpty(secondaryIpAddr))))
    {
    reconnectionCount = 0;
    }
    else
    {
    // Throttling only silences this log line; the connect attempt happens regardless.
    if (!ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Information, 0,
    "Attempt {0} to connect to {1} dsp engine {2}, {3}", reconnectionCount, connectionDisplayName, primaryIpAddr, secondaryIpAddr);
    }
    Connection.Connect(new Dictionary<NetworkRank, string> { { NetworkRank.Primary, primaryIpAddr }, { NetworkRank.Secondary, secondaryIpAddr } }, reconnectionCount);
    }

    // Failed connect: clear the first-connection flag and retry after 5 seconds.
    if (!Connection.Connected)
    {
    successfulConnection = false;
    Thread.Sleep(TimeSpan.FromMilliseconds(5000));
    continue;
    }

    // firstConnection is true for a connect that follows startup, a failed connect or a completed
    // handshake. After a handshake failure successfulConnection stays true, so repeated failures
    // are throttled.
    bool firstConnection = false;
    if (!successfulConnection)
    {
    firstConnection = true;
    successfulConnection = true;
    }

    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Information, 0,
    "Connect to {0} dsp engine ok (on attempt {1}).", connectionDisplayName, reconnectionCount);
    }

    string dspSoftwareVersion = "";
    string dspSoftwareBuildDate = "";
    uint soundCardHardwareVariant = 0;
    uint soundCardFirmwareVersion = 0;
    int dspHardwareVariant = 0;
    int protocolVersion = 0;
    // Reset before the handshake so it is sent with protocol 0; the negotiated version is applied
    // only after an accepted reply.
    Connection.ProtocolVersionToSend = 0;
    bool? handshake = PerformHandshake(ref dspSoftwareVersion, ref dspSoftwareBuildDate,
    ref soundCardHardwareVariant, ref soundCardFirmwareVersion, ref dspHardwareVariant, ref protocolVersion);

    // No reply: disconnect and retry after 1 second. An unusable reply waits 5 seconds instead.
    if (null == handshake)
    {
    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Handshaking failed with no response. Disconnecting from {0} DSP.", connectionDisplayName);
    }
    Connection.Disconnect();
    Thread.Sleep(TimeSpan.FromMilliseconds(1000));
    continue;
    }
    else if (false == handshake)
    {
    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Handshaking failed. Disconnecting from {0} DSP.", connectionDisplayName);
    }
    Connection.Disconnect();
    Thread.Sleep(TimeSpan.FromMilliseconds(5000));
    continue;
    }

    // Clamps anything below -1 to -1: a reported 3 stays 3, and -5 becomes -1.
    Connection.ProtocolVersionToSend = Math.Max(protocolVersion, -1);

    // All three checks run and log before the single disconnect below, so one pass reports every
    // problem.
    bool problem = false;
    if (!Enum.IsDefined(typeof(DspHardwareVariant), dspHardwareVariant))
    {
    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Unknown DSP hardware variant number '{0}'. Disconnecting from DSP.", dspHardwareVariant);
    }
    problem = true;
    }
    else
    {
    Model model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
    if (!ConsoleDspContracts.ModelIsCompatibleWithDsp(model, (DspHardwareVariant)dspHardwareVariant))
    {
    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Current model '{0}' incompatible with DSP hardware variant '{1}'. Disconnecting from {2} DSP.",
    model, ((DspHardwareVariant)dspHardwareVariant).ToDescription(), connectionDisplayName);
    }
    problem = true;
    }
    }

    // The unsigned value is checked as an int, the same conversion used to build soundCardVariant
    // below.
    if (!Enum.IsDefined(typeof(DspSoundCardHardwareVariant), (int)soundCardHardwareVariant))
    {
    if (firstConnection || !ExpBackoffThrottler.ShouldThrottle(reconnectionCount))
    {
    m_managementTrace.TraceEvent(TraceEventType.Critical, 0,
    "Unknown DSP sound card hardware variant number '{0}'. Disconnecting from DSP.", soundCardHardwareVariant);
    }
    problem = true;
    }

    if (problem)
    {
    Connection.Disconnect();
    Thread.Sleep(TimeSpan.FromMilliseconds(5000));
    continue;
    }

    // The variant is stored first because SetCurrentVersion takes it. The sound-card updater and
    // exporter are then initialised from the validated sound-card variant.
    CurrentDspHardwareVariant = (DspHardwareVariant)dspHardwareVariant;
    DspSoftwareUpdater.SetCurrentVersion(dspSoftwareVersion, CurrentDspHardwareVariant);
    DspSoftwareBuildDate = dspSoftwareBuildDate;
    DspSoundCardHardwareVariant soundCardVariant = (DspSoundCardHardwareVariant)((int)soundCardHardwareVariant);
    DspSoundCardFirmwareUpdater.Initialise(soundCardVariant, soundCardFirmwareVersion);
    if (null != BrooklynSoftwareExporter) BrooklynSoftwareExporter.SetHardwareVariant(soundCardVariant);

    m_managementTrace.TraceEvent(TraceEventType.Information, 0,
    "{0} Handshaking completed with dspSwVer '{1}', dspHwVariant '{2}', soundCardFwVer '{3}', soundCardHwVariant '{4}', sending protocol '{5}'",
    connectionDisplayName, dspSoftwareVersion, CurrentDspHardwareVariant.ToDescription(), soundCardFirmwareVersion,
    soundCardVariant.ToDescription(), Connection.ProtocolVersionToSend);

    // Handshake accepted: the counter and the first-connection flag are reset, and the session is
    // marked so a later drop calls HandleConnectionLost.
    reconnectionCount = 0;
    successfulConnection = false;
    successfulHandshake = true;

    // Out-of-date code with downloads enabled: start the update, wait for the result, pause 6
    // seconds, disconnect and loop to reconnect to the updated DSP. The connection is never
    // published on this path.
    if (!DspSoftwareUpdater.IsUpToDate(CurrentDspHardwareVariant) && TempestUtils.ProcessUtil.DownloadDspCode)
    {
    DspSoftwareUpdater.UpdateDspCode(CurrentDspHardwareVariant);

    // TimeSpan(0, 1, 30) is 90 seconds. On timeout the DSP is rebooted here, because no result
    // handler ran to do it.
    if (!updateResult.WaitOne(new TimeSpan(0, 1, 30)))
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Warning, 0, "Timed out waiting for dsp software update result; could be older code that does not report back?");
    AudioEngine.RebootDsp(Connection);
    }
    Thread.Sleep(6000);
    Connection.Disconnect();
    continue;
    }

    // Listeners are notified before Publish. During shutdown the connection is left unpublished,
    // but the remaining steps below still run.
    OnConnectedStateChanged();
    if (LifetimeManagement.ApplicationHasBegunShuttingDown)
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Information, 0, "System has begun shutdown so not enabling send on new {0} DSP connection.", connectionDisplayName);
    }
    else
    {
    Connection.Publish();
    }
    // Order after publishing: set the clock, publish the retrieved logs, replay engine-wide state,
    // replay this connection's redundancy and meter messages, and send the completion message last
    // so it follows all of them.
    AudioEngine.SetDspTime(Connection);

    DspLogManager.PublishLogs(connectionDisplayName, DspLogManager.RetrieveLogs(Connection));

    AudioEngine.trace.TraceEvent(TraceEventType.Information, 0, "Sending coeffs to dsp engine...");
    // Times the replay for the trace line; elapsed milliseconds are divided by 1000.0 to report
    // seconds.
    Stopwatch stopwatch = new Stopwatch();
    stopwatch.Start();
    audioEngine.ResendAllMessages(Connection);
    ResendConnectionMessages();
    AudioEngine.SendResendCompleteMessage(Connection);
    stopwatch.Stop();
    AudioEngine.trace.TraceEvent(TraceEventType.Information, 0, "Sending coeffs to {0} dsp engine completed in {1} seconds", connectionDisplayName, stopwatch.Elapsed.TotalMilliseconds / 1000.0);
    }
    // Runs after either branch. While connected, the one-second poll means a power status request
    // roughly every second.
    if (Connection.Connected)
    {
    // Code guard in case we have already dropped the connection.
    audioEngine.SendPowerStatusRequest(Connection);
    }
    }
    catch (Exception e)
    {
    // Only the message is traced. When UnhandledExceptionsTerminateProcess is set, the exception
    // is rethrown out of the thread procedure and the loop stops.
    AudioEngine.trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e.Message);
    if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
    {
    throw;
    }
    // Sleep 5 secs to avoid spamming.
    Thread.Sleep(TimeSpan.FromMilliseconds(5000));
    }
    }
    }

    /// <summary>
    /// Reads an int and a failure string. A non-zero value means failure and is logged, while zero
    /// reboots the DSP. Either way the event is set, releasing the thread waiting in the update
    /// path.
    /// </summary>
    private void HandleDspUpdateResult(RxMessage req)
    {
    int messageId = req.ReadInt();
    string failureInfo = req.ReadString();

    if (messageId != 0)
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Error, 0, "{0} DSP Update has failed: {1}", Connection.DisplayName, failureInfo);
    }
    else
    {
    AudioEngine.RebootDsp(Connection);
    }

    updateResult.Set();
    }
    /// <summary>
    /// Reads the reason and two address strings in that order. An undefined reason is logged and
    /// replaced by Unknown, and empty strings become null before the trace and the event.
    /// </summary>
    private void HandleDisconnectingForNewConnection(RxMessage req)
    {
    DisconnectingForNewConnectionReason disconnectReason = (DisconnectingForNewConnectionReason)req.ReadInt();
    string disconnectTriggerDspIpAddress = req.ReadString();
    string newConnectionAudioServerIpAddress = req.ReadString();

    if (!Enum.IsDefined(typeof(DisconnectingForNewConnectionReason), disconnectReason))
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Error, 0, "DisconnectingForNewConnectionMessageHandler received unsupported reason {0}", disconnectReason);
    disconnectReason = DisconnectingForNewConnectionReason.Unknown;
    }

    if (disconnectTriggerDspIpAddress.Length == 0) disconnectTriggerDspIpAddress = null;
    if (newConnectionAudioServerIpAddress.Length == 0) newConnectionAudioServerIpAddress = null;

    m_managementTrace.TraceEvent(TraceEventType.Information, 0,
    "Notified that Connection to {0} being closed remotely due to {1}. DSP IP addr \"{2}\", new Connection AudioServer \"{3}\".",
    Connection.DisplayName, disconnectReason.ToDescription(), disconnectTriggerDspIpAddress, newConnectionAudioServerIpAddress);

    OnDisconnectingForNewConnection(new DisconnectingForNewConnectionEventArgs
    {
    DisconnectReason = disconnectReason,
    DisconnectTriggerDspIpAddress = disconnectTriggerDspIpAddress,
    NewConnectionAudioServerIpAddress = newConnectionAudioServerIpAddress
    });
    }
    /// <summary>
    /// Clears the software version, refreshes the sound-card updater, republishes exporter status,
    /// resets the variant to TypeH and notifies listeners. It then asks the engine to reset device
    /// status if no DSP remains connected.
    /// </summary>
    private void HandleConnectionLost()
    {
    DspSoftwareUpdater.ResetCurrentVersion();
    DspSoundCardFirmwareUpdater.Refresh();
    if (null != BrooklynSoftwareExporter) BrooklynSoftwareExporter.PublishStatus();
    CurrentDspHardwareVariant = DspHardwareVariant.TypeH;
    OnConnectedStateChanged();
    audioEngine.ResetDeviceStatusIfNoDspConnected();
    }

    /// <summary>
    /// Returns null when no reply arrives, false for an unrecognised reply key, and true when one
    /// of the two accepted keys is read. The ref values are filled only on true, except
    /// protocolVersion, which is written whenever a reply arrives.
    /// </summary>
    internal bool? PerformHandshake(ref string dspSoftwareVersion, ref string dspSoftwareBuildDate, ref uint soundCardHardwareVariant,
    ref uint soundCardFirmwareVersion, ref int dspHardwareVariant, ref int protocolVersion)
    {
    bool result = false;
    TxMessage handshakeMsg = TxMessage.Allocate(10, 128);
    // The required version is chosen by DSP family: Live when UsesLiveDsp, else Broadcast when
    // UsesBroadcastDsp, else TypeH. The two ints after it are fixed values.
    handshakeMsg.AddString(DspSoftwareUpdater.GetRequiredVersion(Options.Options.UsesLiveDsp ? DspHardwareVariant.Live : Options.Options.UsesBroadcastDsp ? DspHardwareVariant.Broadcast : DspHardwareVariant.TypeH));
    handshakeMsg.AddInt(1);
    handshakeMsg.AddInt(-1);

    RxMessage resp = null;
    try
    {
    resp = Connection.SendMessageWaitReply(handshakeMsg, true);
    if (null == resp) return null;

    int respKey = resp.ReadInt();
    AudioEngine.trace.TraceEvent(TraceEventType.Information, 0, "Got handshake message with ID {0}", respKey);
    // The two accepted keys differ in layout. The first has an extra string after the version,
    // read and discarded, and carries the sound-card variant only when SaveDomain is positive
    // (otherwise 0). The second reads all five fields in order.
    if (11223344 == respKey)
    {
    dspSoftwareVersion = resp.ReadString();
    resp.ReadString();
    dspSoftwareBuildDate = resp.ReadString();
    soundCardFirmwareVersion = resp.ReadUInt();
    dspHardwareVariant = resp.ReadInt();
    soundCardHardwareVariant = (resp.SaveDomain > 0) ? resp.ReadUInt() : 0;
    result = true;
    }
    else if (11223345 == respKey)
    {
    dspSoftwareVersion = resp.ReadString();
    dspSoftwareBuildDate = resp.ReadString();
    soundCardFirmwareVersion = resp.ReadUInt();
    dspHardwareVariant = resp.ReadInt();
    soundCardHardwareVariant = resp.ReadUInt();
    result = true;
    }
    else
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Error, 0, "Dsp engine version handshake message error: Unsupported Test key {0}", respKey);
    }

    // Optional trailer: its length is present only when SaveDomain is positive, and the protocol
    // version only when that length is at least 1. Otherwise protocolVersion stays 0.
    int messageTrailerCurrentLength = 0;
    if (resp.SaveDomain > 0)
    messageTrailerCurrentLength = resp.ReadInt();

    protocolVersion = 0;
    if (messageTrailerCurrentLength >= 1)
    protocolVersion = resp.ReadInt();
    }
    finally
    {
    // The reply is returned to the pool even when reading it throws.
    if (null != resp)
    RxMessage.Return(resp);
    }

    if (result)
    {
    AudioEngine.trace.TraceEvent(TraceEventType.Information, 0,
    "Handshake message params: {0} {1} {2} {3} {4} {5}", dspSoftwareVersion, dspSoftwareBuildDate,
    soundCardHardwareVariant, soundCardFirmwareVersion, dspHardwareVariant, protocolVersion);
    }
    return result;
    }
    /// <summary>
    /// Connection-level resends that follow the engine-wide replay in the reconnection loop.
    /// </summary>
    private void ResendConnectionMessages()
    {
    DspRedundancyControl.ResendMessages();
    Connection.MeterControl.ResendMessages();
    }
    /// <summary>
    /// Resets the counter and disconnects; the loop then reconnects with the addresses now stored.
    /// </summary>
    public void HandleDspIpAddressChange()
    {
    reconnectionCount = 0;
    //A new IP address implies looking somewhere else for a connection.
    Connection.Disconnect();
    }
    /// <summary>
    /// Stores the flag for the loop. If it turns false while connected, the manager disconnects
    /// immediately and resets the counter rather than waiting for the next poll.
    /// </summary>
    public void SetConnectionPermitted(bool connectionPermitted)
    {
    m_managementTrace.TraceEvent(TraceEventType.Information, 0, "ConnectionPermitted set to {0} for {1}", connectionPermitted, Connection.DisplayName);
    this.connectionPermitted = connectionPermitted;
    if (Connected && !this.connectionPermitted)
    {
    m_managementTrace.TraceEvent(TraceEventType.Information, 0, "Connection set to not permitted so disconnecting from {0}", Connection.DisplayName);
    reconnectionCount = 0;
    Connection.Disconnect();
    }
    }
    }
    }
}
