/*
 * Gathers the view models for the live effects rack into one container. The constructor builds one
 * view model per listed effect rack type, keeps them in a dictionary keyed by that type, and adds
 * each as a child, together with the selected-effect, DSP-usage, reset, slot-usage and source
 * views. When the selected effect reports a new rack type, the handler looks up the matching view
 * model, publishes it as SelectedEffectRackEffectTypeViewModel and passes the type to the presets
 * view model. LoadInScope then hands the same children to an assigner scope, most of them under a
 * per-effect name prefix. Adding an effect means changing the dictionary, a property and the
 * prefix list together.
 */
#region Using directives

using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.Effects.ViewModels.AutoMix;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.Effects.ViewModels.Delay.PingPongDelay;
using PRIRORA.Effects.ViewModels.Delay.SimpleDelay;
using PRIRORA.Effects.ViewModels.Delay.TapeEchoDelay;
using PRIRORA.Effects.ViewModels.Dynamics;
using PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ;
using PRIRORA.Effects.ViewModels.EQ;
using PRIRORA.Effects.ViewModels.Modulation;
using PRIRORA.Effects.ViewModels.Other;
using PRIRORA.Effects.ViewModels.Reverb;
using PRIRORA.Effects.ViewModels.Tools;
using PRIRORA.Effects.ViewModels.Tools.PhaseScope;
using PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser;
using PRIRORA.NetworkTypes;
using MultiTapDelayMainViewVm = PRIRORA.Effects.ViewModels.Delay.MultiTapDelay.MultiTapDelayMainViewVm;

#endregion


namespace PRIRORA.Effects.ViewModels.Live
{
    /// <summary>
    /// Container view model for the live effects page; it also implements ILoadsInAssignerScope, so
    /// an assigner scope can pull its children in through LoadInScope.
    /// </summary>
    public sealed class EffectsContainer : ContainerViewModel,
        ILoadsInAssignerScope
    {
        /// <summary>
        /// Builds every child up front, so a rack type change only picks an existing instance and
        /// never creates one. The caller owns the presets view model; the container keeps the
        /// reference and later only calls SetEffectsRackType on it.
        /// </summary>
        public EffectsContainer(EffectsPresetsViewModel effectsPresets)
        {
            // Presets is stored before any event is wired, because OnEffectInstanceRackTypeChanged
            // calls into it with no null check.
            Presets = effectsPresets;
            // SourceView is created here, at the start, because its RackSlavesAndLabelsChanged
            // handler is subscribed at the end of the constructor and must already exist then.
            this.AddChildren(SourceView = new EffectsViewSourceViewModel());
            // Maps each rack type to its view model while also assigning the typed property, so
            // the dictionary entry and the property start out as the same instance. This is a
            // collection initializer, so it calls Add for each entry, and a rack type listed twice
            // throws ArgumentException while the container is being built. Several entries share a
            // class and differ only in their constructor arguments: for example,
            // MultiTapDelayMainViewVm is built with Knl_Mtap6 and 6, Knl_Mtap4 and 4, and
            // Knl_Mtap2 and 2.
            RackViewModels = new Dictionary<EffectsRackType, ViewModel>
            {
                {EffectsRackType.Knl_EQ2, Parametric10EQControlGraph = new EqControlViewModel(EffectsRackType.Knl_EQ2)},
                {EffectsRackType.Knl_Peq6, Parametric6EQControlGraph = new EqControlViewModel(EffectsRackType.Knl_Peq6)},
                {EffectsRackType.Knl_DlyPngPong, PingPongDelay = new PingPongDelayViewModel()},
                {EffectsRackType.Knl_DlyTape, TapeEchoDelay = new TapeEchoDelayViewModel()},
                {EffectsRackType.Knl_Mtap6, Multi6TapDelay = new MultiTapDelayMainViewVm(EffectsRackType.Knl_Mtap6,6)},
                {EffectsRackType.Knl_Mtap4, Multi4TapDelay = new MultiTapDelayMainViewVm(EffectsRackType.Knl_Mtap4,4)},
                {EffectsRackType.Knl_Mtap2, Multi2TapDelay = new MultiTapDelayMainViewVm(EffectsRackType.Knl_Mtap2,2)},
                {EffectsRackType.Knl_DelaySlow, LongSimpleDelay = new SimpleDelayViewModel(EffectsRackType.Knl_DelaySlow)},
                {EffectsRackType.Knl_DelayFast, ShortSimpleDelay = new SimpleDelayViewModel(EffectsRackType.Knl_DelayFast)},
                {EffectsRackType.Knl_AGain4b, FourBandAutoMix = new FourBandAutoMixViewModel()},
                {EffectsRackType.Knl_AGain8b, EightBandAutoMix = new EightBandAutoMixViewModel()},
                {EffectsRackType.Knl_AGain12b, TwelveBandAutoMix = new TwelveBandAutoMixViewModel()},
                {EffectsRackType.Knl_AGain16b, SixteenBandAutoMix = new SixteenBandAutoMixViewModel()},
                {EffectsRackType.Knl_AGain24b, TwentyfourBandAutoMix = new TwentyfourBandAutoMixViewModel()},
                {EffectsRackType.Knl_EQ3, DrawEq = new DrawEQViewModel()},
                {EffectsRackType.Knl_G_Eq_32B, ThirtyTwoBandGraphicEq = new GraphicEQViewModel(EffectsRackType.Knl_G_Eq_32B,32)},
                {EffectsRackType.Knl_MPeq8, EightBandMEq = new MEQViewModel(EffectsRackType.Knl_MPeq8, 8)},
                {EffectsRackType.Knl_MPeq16, SixteenBandMEq = new MEQViewModel(EffectsRackType.Knl_MPeq16, 16)},
                {EffectsRackType.Knl_MPeq24, TwentyFourBandMEq = new MEQViewModel(EffectsRackType.Knl_MPeq24, 24)},
                {EffectsRackType.Knl_Esser, DeEsser = new DeEsserViewModel(false)},
                {EffectsRackType.Knl_LeVerb, LeVerb = new LeVerbViewModel()},
                {EffectsRackType.Knl_BusComp, BusComp = new BusCompViewModel()},
                {EffectsRackType.Knl_BassAmp, BassAmp = new BassAmpViewModel(false)},
                {EffectsRackType.Knl_AmpCab, AmpCab = new AmpCabViewModel(false)},
                {EffectsRackType.Knl_ReverbDegen, ReverbDegen = new ReverbDegenViewModel(false)},
                {EffectsRackType.Knl_FunctionGen, FunctionGenerator = new FunctionGeneratorViewModel(false)},
                {EffectsRackType.Knl_ChorusVocal, ChorusVocal = new VoicedChorusViewModel(EffectsRackType.Knl_ChorusVocal, false)},
                {EffectsRackType.Knl_ChorusStereo, ChorusStereo = new VoicedChorusViewModel(EffectsRackType.Knl_ChorusStereo, false)},
                {EffectsRackType.Knl_ChorusGtr, ChorusGuitar = new ChorusGuitarViewModel(false)},
                {EffectsRackType.Knl_ChorusSplit, ChorusBandSplit = new ChorusBandSplitViewModel(false)},
                {EffectsRackType.Knl_PhaserClassic, PhaserClassic = new PhaserClassicViewModel(false)},
                {EffectsRackType.Knl_FlangerClassic, FlangerClassic = new FlangerClassicViewModel(false)},
                {EffectsRackType.Knl_FlangerEnv, FlangerEnvelope = new FlangerEnvelopeViewModel(false)},
                {EffectsRackType.Knl_FlangerSplit, FlangerBandSplit = new FlangerBandSplitViewModel(false)},
                {EffectsRackType.Knl_FlangerPan, FlangerPanning = new FlangerPanningViewModel(false)},
                {EffectsRackType.Knl_Deq1, DynamicEq4 = new DynamicEQViewModel(EffectsRackType.Knl_Deq1, false, true, false, true)},
                {EffectsRackType.Knl_Deq2, DynamicEq2 = new DynamicEQViewModel(EffectsRackType.Knl_Deq2, false, true, false, true)},
                {EffectsRackType.Knl_Deq3, DynamicEq1 = new DynamicEQViewModel(EffectsRackType.Knl_Deq3, false, true, false, true)},
                {EffectsRackType.Knl_Lissajous, LissajousPhaseScope = new PhaseScopeFrontPanelViewModel(EffectsRackType.Knl_Lissajous)},
                {EffectsRackType.Knl_Radar, JellyfishPhaseScope = new PhaseScopeFrontPanelViewModel(EffectsRackType.Knl_Radar)},
                {EffectsRackType.Knl_RackGate, RackGate = new RackGateViewModel()},
                {EffectsRackType.Knl_MBC, MultiBandComp = new MultiBandCompViewModel()},
                {EffectsRackType.Knl_ReverbGated, ReverbGated = new ReverbGatedViewModel(false)},
                {EffectsRackType.Knl_ReverbPlate, ReverbPlate = new ReverbPlateViewModel(false)},
                {EffectsRackType.Knl_ReverbHallAmbient, ReverbHallAmbient = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHallAmbient)},
                {EffectsRackType.Knl_ReverbHallCathedral, ReverbHallCathedral = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHallCathedral)},
                {EffectsRackType.Knl_ReverbHall, ReverbHallOriginal = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHall)},
                {EffectsRackType.Knl_ReverbHallRecordingRoom, ReverbHallRecordingRoom = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHallRecordingRoom)},
                {EffectsRackType.Knl_ReverbHallStadium, ReverbHallStadium = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHallStadium)},
                {EffectsRackType.Knl_ReverbHallTight, ReverbHallTight = new ReverbHallViewModel(EffectsRackType.Knl_ReverbHallTight)},
                {EffectsRackType.Knl_DeNoiser, DeNoiser = new DeNoiserViewModel(false)},
                {EffectsRackType.Knl_ListenMicComp, ListenMicCompressor = new LmcViewModel(false)},
                {EffectsRackType.Knl_PitchShift, PitchShifter = new PitchShifterViewModel(false)},
                {EffectsRackType.Knl_Vhd, Vhd = new VhdViewModel(false)},
                {EffectsRackType.Knl_Transient, TransientShaper = new TransientShaperViewModel(false)},
                {EffectsRackType.Knl_Enhancer, Enhancer = new EnhancerViewModel(false)},
                {EffectsRackType.Knl_FftAnalyser, FftAnalyser = new FftAnalyserViewModel()},
                {EffectsRackType.Knl_StereoMonitoring, StereoMonitoring = new StereoMonitoringViewModel()},
                {EffectsRackType.Knl_MultiFormatMonitoring, MultiFormatMonitoring = new MultiFormatMonitoringViewModel()},
                {EffectsRackType.Knl_AutoBpm, AutoBpm = new AutoBpmViewModel(false,true)},
                {EffectsRackType.Knl_Mip, SplMeter = new SplMeterViewModel()},
                {EffectsRackType.Knl_SubSynth, SubSynth = new SubSynthViewModel()},
                {EffectsRackType.Knl_AutoPan, AutoPan = new AutoPanViewModel(false, false)},
                {EffectsRackType.Knl_TfAnalyser, TfAnalyser = new TfAnalyserViewModel(true, false, true)},
                {EffectsRackType.Knl_SignalDetector, SignalDetector = new SignalDetectorViewModel(false)},
                {EffectsRackType.Knl_Blitzer, Blitzer = new BlitzerViewModel(true, true, false, true)},
                {EffectsRackType.Knl_PrimarySourceExpander, PrimarySourceExpander = new PrimarySourceExpanderViewModel(false, true, true, true)},
            };
            // Each effect view model becomes a child of the container, in dictionary enumeration
            // order.
            this.AddChildren(RackViewModels.Values);
            // These four are created inline and added as children in the same call, and each is
            // also stored in its property for later use by the handler and by LoadInScope.
            this.AddChildren(SelectedEffect = new SelectedEffectViewModel(),
                RackDspUsage = new RackDspUsageAssignerControlViewModel(),
                FxResetViewModel = new LedSwitchAssignerControlViewModel(),SlotsUsage = new OverallSlotsUsageViewModel());
            // The handler is attached only after RackViewModels is filled and SelectedEffect
            // exists, so any rack type change it sees can already be looked up.
            SelectedEffect.EffectInstanceRackTypeChanged += OnEffectInstanceRackTypeChanged;
            // Forwards changes to slaves and labels straight from the selected effect's instance
            // data to the source view. This line reads SelectedEffect.InstanceData right after
            // construction, so that object must already be set by then.
            SelectedEffect.InstanceData.RackSlavesAndLabelsChanged += SourceView.RackSlavesAndLabelsChanged;
        }

        /// <summary>
        /// Runs whenever the selected effect's rack type changes, and switches the visible effect
        /// view to match.
        /// </summary>
        private void OnEffectInstanceRackTypeChanged(object sender, System.EventArgs e)
        {
            // Reads the new type through InstanceData.RackEffectType instead of from the event
            // args, which carry nothing.
            var rackType = SelectedEffect.InstanceData.RackEffectType.RackType;
            // A type with no entry, such as one not listed in the constructor, gives null, so no
            // effect view is shown. For example, Knl_Mtap4 gives the Multi4TapDelay instance. The
            // value comes from the dictionary, so it is the instance built in the constructor even
            // if the property was later replaced.
            SelectedEffectRackEffectTypeViewModel = RackViewModels.ContainsKey(rackType) ? RackViewModels[rackType] : null;
            // The presets are told the type in every case, including when no view model matched.
            Presets.SetEffectsRackType(rackType);
        }

        /// <summary>
        /// Set once in the constructor; both the rack type handler and LoadInScope read it.
        /// </summary>
        public SelectedEffectViewModel SelectedEffect { get; private set; }

        /// <summary>
        /// The presets view model passed to the constructor; it is not added as a child here.
        /// </summary>
        public EffectsPresetsViewModel Presets { get; private set; }
        /// <summary>
        /// Backing field for the currently shown effect view; null until the first rack type
        /// change, or whenever the type has no entry.
        /// </summary>
        private ViewModel selectedEffectRackEffectTypeViewModel;
        public ViewModel SelectedEffectRackEffectTypeViewModel
        {
            get { return selectedEffectRackEffectTypeViewModel; }
            // Private, so only OnEffectInstanceRackTypeChanged changes the shown effect.
            private set
            {
                selectedEffectRackEffectTypeViewModel = value;
                // Raised on every assignment, even when the same view model or null is set again.
                OnPropertyChanged("SelectedEffectRackEffectTypeViewModel");
            }
        }

        /// <summary>
        /// Loaded through BuildAssignerControls under "SelectedEffect.FxReset", not through
        /// ExtendAndLoad.
        /// </summary>
        public LedSwitchAssignerControlViewModel FxResetViewModel { get; private set; }
        /// <summary>
        /// Loaded through BuildAssignerControls under "OverallDspUsage".
        /// </summary>
        public RackDspUsageAssignerControlViewModel RackDspUsage { get; private set; }
        /// <summary>
        /// Loaded directly into the scope, together with SelectedEffect, at the start of
        /// LoadInScope.
        /// </summary>
        public OverallSlotsUsageViewModel SlotsUsage { get; private set; }

        /// <summary>
        /// The 6-band control is built for Knl_Peq6 and the 10-band one for Knl_EQ2; in LoadInScope
        /// they get the prefixes "Parametric6EQ." and "ParametricEQ." respectively.
        /// </summary>
        public EqControlViewModel Parametric6EQControlGraph { get; private set; }
        public EqControlViewModel Parametric10EQControlGraph { get; private set; }

        public PingPongDelayViewModel PingPongDelay { get; private set; }
        /// <summary>
        /// This setter and the next five are public, unlike most here. Replacing one changes what
        /// LoadInScope registers but not the instance kept in RackViewModels, so the two can drift
        /// apart.
        /// </summary>
        public TapeEchoDelayViewModel TapeEchoDelay { get; set; }
        public MultiTapDelayMainViewVm Multi6TapDelay { get; set; }
        public MultiTapDelayMainViewVm Multi4TapDelay { get; set; }
        public MultiTapDelayMainViewVm Multi2TapDelay { get; set; }
        public SimpleDelayViewModel LongSimpleDelay { get; set; }
        public SimpleDelayViewModel ShortSimpleDelay { get; set; }

        /// <summary>
        /// Each AutoMix band count has its own class and no rack type argument, unlike the MEQ view
        /// models below.
        /// </summary>
        public FourBandAutoMixViewModel FourBandAutoMix { get; private set; }
        public EightBandAutoMixViewModel EightBandAutoMix { get; private set; }
        public TwelveBandAutoMixViewModel TwelveBandAutoMix { get; private set; }
        public SixteenBandAutoMixViewModel SixteenBandAutoMix { get; private set; }
        public TwentyfourBandAutoMixViewModel TwentyfourBandAutoMix { get; private set; }
        public DrawEQViewModel DrawEq { get; private set; }
        public GraphicEQViewModel ThirtyTwoBandGraphicEq { get; private set; }
        /// <summary>
        /// One MEQViewModel class serves 8, 16 and 24 bands; the band count and rack type come from
        /// the constructor.
        /// </summary>
        public MEQViewModel EightBandMEq { get; private set; }
        public MEQViewModel SixteenBandMEq { get; private set; }
        public MEQViewModel TwentyFourBandMEq { get; private set; }

        public DeEsserViewModel DeEsser { get; private set; }
        public LeVerbViewModel LeVerb { get; private set; }
        public BusCompViewModel BusComp { get; private set; }
        public BassAmpViewModel BassAmp { get; private set; }
        public AmpCabViewModel AmpCab { get; private set; }
        public ReverbDegenViewModel ReverbDegen { get; private set; }
        public FunctionGeneratorViewModel FunctionGenerator { get; private set; }
        public VoicedChorusViewModel ChorusVocal { get; private set; }
        public VoicedChorusViewModel ChorusStereo { get; private set; }
        public ChorusGuitarViewModel ChorusGuitar { get; private set; }
        public ChorusBandSplitViewModel ChorusBandSplit { get; private set; }

        public PhaserClassicViewModel PhaserClassic { get; private set; }
        public FlangerClassicViewModel FlangerClassic { get; private set; }
        public FlangerEnvelopeViewModel FlangerEnvelope { get; private set; }
        public FlangerBandSplitViewModel FlangerBandSplit { get; private set; }
        public FlangerPanningViewModel FlangerPanning { get; private set; }

        /// <summary>
        /// The trailing digit of each property name does not follow the Knl_Deq rack type number it
        /// is built with; the assigner prefixes follow the property names.
        /// </summary>
        public DynamicEQViewModel DynamicEq4 { get; private set; }
        public DynamicEQViewModel DynamicEq2 { get; private set; }
        public DynamicEQViewModel DynamicEq1 { get; private set; }

        /// <summary>
        /// Both scopes share one class and differ only in rack type: Knl_Lissajous for this one and
        /// Knl_Radar for the next.
        /// </summary>
        public PhaseScopeFrontPanelViewModel LissajousPhaseScope { get; private set; }
        public PhaseScopeFrontPanelViewModel JellyfishPhaseScope { get; private set; }

        public RackGateViewModel RackGate { get; private set; }
        public MultiBandCompViewModel MultiBandComp { get; private set; }
        public ReverbGatedViewModel ReverbGated { get; private set; }
        public ReverbPlateViewModel ReverbPlate { get; private set; }
        /// <summary>
        /// Six hall variants share ReverbHallViewModel and differ only in the rack type passed in.
        /// ReverbHallOriginal is the one bound to plain Knl_ReverbHall.
        /// </summary>
        public ReverbHallViewModel ReverbHallAmbient { get; private set; }
        public ReverbHallViewModel ReverbHallCathedral { get; private set; }
        public ReverbHallViewModel ReverbHallOriginal { get; private set; }
        public ReverbHallViewModel ReverbHallRecordingRoom { get; private set; }
        public ReverbHallViewModel ReverbHallStadium { get; private set; }
        public ReverbHallViewModel ReverbHallTight { get; private set; }

        public DeNoiserViewModel DeNoiser { get; private set; }
        public LmcViewModel ListenMicCompressor { get; private set; }
        public PitchShifterViewModel PitchShifter { get; private set; }
        public VhdViewModel Vhd { get; private set; }
        public TransientShaperViewModel TransientShaper { get; private set; }
        public EnhancerViewModel Enhancer { get; private set; }

        public FftAnalyserViewModel FftAnalyser { get; private set; }
        public StereoMonitoringViewModel StereoMonitoring { get; private set; }
        public MultiFormatMonitoringViewModel MultiFormatMonitoring { get; private set; }
        public AutoBpmViewModel AutoBpm { get; private set; }
        public SplMeterViewModel SplMeter { get; private set; }
        public SubSynthViewModel SubSynth { get; private set; }
        public AutoPanViewModel AutoPan { get; private set; }
        public TfAnalyserViewModel TfAnalyser { get; private set; }
        public SignalDetectorViewModel SignalDetector { get; private set; }
        /// <summary>
        /// Get-only: this and PrimarySourceExpander can only be assigned in the constructor.
        /// </summary>
        public BlitzerViewModel Blitzer { get; }
        public PrimarySourceExpanderViewModel PrimarySourceExpander { get; }

        /// <summary>
        /// Get-only and created first in the constructor; it receives slave and label changes and
        /// is the last item loaded in LoadInScope.
        /// </summary>
        public EffectsViewSourceViewModel SourceView { get; }
        /// <summary>
        /// Holds the constructor's instances for lookup by rack type; it is private and never
        /// changed after construction.
        /// </summary>
        private readonly Dictionary<EffectsRackType, ViewModel> RackViewModels;

        /// <summary>
        /// Registers every child with the scope in four steps. First the slot-usage and
        /// selected-effect view models load directly. Next the DSP-usage and reset controls are
        /// built under fixed names. Then each effect view model is extended under its prefix and
        /// loaded. The source view comes last.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // SlotsUsage and SelectedEffect load into the scope as they are, with no name
            // attached.
            assignerScope.Load(SlotsUsage, SelectedEffect);
            // Keys are the control objects themselves, so each instance may appear only once in
            // this map.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {RackDspUsage, "OverallDspUsage"},
                {FxResetViewModel, "SelectedEffect.FxReset"},
            });
            // Each key is a dotted name ending in a period, paired with the effect that loads
            // under it. The values are read from the properties at call time, so a replaced public
            // property is what gets registered here. An effect that is listed in RackViewModels
            // but left out of this map can still be selected, but it is never loaded into the
            // scope. A duplicated prefix throws ArgumentException, the same as in the
            // constructor's dictionary.
            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope>
            {
                {"Parametric6EQ.", Parametric6EQControlGraph},
                {"ParametricEQ.", Parametric10EQControlGraph},
                {"FxPingPongDelay.", PingPongDelay},
                {"FxTapeEcho.", TapeEchoDelay},
                {"FxMultiTapDelay.", Multi6TapDelay},
                {"FxMulti4TapDelay.", Multi4TapDelay},
                {"FxMulti2TapDelay.", Multi2TapDelay},
                {"FxSimpleDelay.", LongSimpleDelay},
                {"FxShortSimpleDelay.", ShortSimpleDelay},
                {"FxAutoGain4.", FourBandAutoMix},
                {"FxAutoGain8.", EightBandAutoMix},
                {"FxAutoGain12.", TwelveBandAutoMix},
                {"FxAutoGain16.", SixteenBandAutoMix},
                {"FxAutoGain24.", TwentyfourBandAutoMix},
                {"FxDrawEQ.", DrawEq },
                {"FxGraphicEQ.", ThirtyTwoBandGraphicEq },
                {"FxMEQ8.", EightBandMEq },
                {"FxMEQ16.", SixteenBandMEq },
                {"FxMEQ24.", TwentyFourBandMEq },
                {"DeEsser.", DeEsser},
                {"FxLeVerb.", LeVerb},
                {"FxBusComp.", BusComp},
                {"FxBassAmp.", BassAmp},
                {"FxAmpCab.", AmpCab},
                {"FxReverbDegen.", ReverbDegen},
                {"FxFuncGen.", FunctionGenerator},
                {"FxChorusVocal.", ChorusVocal},
                {"FxChorusStereo.", ChorusStereo},
                {"FxChorusGuitar.", ChorusGuitar},
                {"FxChorusBandSplit.", ChorusBandSplit},
                {"FxPhaserClassic.", PhaserClassic},
                {"FxFlangerClassic.", FlangerClassic},
                {"FxFlangerEnvelope.", FlangerEnvelope},
                {"FxFlangerBandsplit.", FlangerBandSplit},
                {"FxFlangerPanning.", FlangerPanning},
                {"FxDynamicEQ.", DynamicEq4},
                {"FxDynamicEQ2.", DynamicEq2},
                {"FxDynamicEQ1.", DynamicEq1},
                {"FxLissajousPhaseScope.", LissajousPhaseScope },
                {"FxJellyfishPhaseScope.", JellyfishPhaseScope },
                {"FxRackGate.", RackGate },
                {"FxMultiBandComp.", MultiBandComp},
                {"FxReverbGated.", ReverbGated },
                {"FxReverbPlate.", ReverbPlate },
                {"FxReverbHallAmbient.", ReverbHallAmbient },
                {"FxReverbHallCathedral.", ReverbHallCathedral},
                {"FxReverbHall.", ReverbHallOriginal},
                {"FxReverbHallRecordingRoom.", ReverbHallRecordingRoom},
                {"FxReverbHallStadium.", ReverbHallStadium},
                {"FxReverbHallTight." , ReverbHallTight },
                {"FxDeNoiser.", DeNoiser},
                {"FxListenMicComp.", ListenMicCompressor},
                {"FxPitchShifter.", PitchShifter},
                {"FxVhd.", Vhd},
                {"FxTransientShaper.", TransientShaper},
                {"FxEnhancer.", Enhancer},
                {"FxFftAnalyser.", FftAnalyser },
                {"FxStereoMonitoring.", StereoMonitoring },
                {"FxMultiFormatMonitoring.", MultiFormatMonitoring },
                {"FxAutoBpm.", AutoBpm },
                {"FxSplMeter.", SplMeter },
                {"FxSubSynth.", SubSynth },
                {"FxAutoPan.", AutoPan },
                {"FxTfAnalyser.", TfAnalyser },
                {"FxSignalDetector.", SignalDetector },
                {"FxBlitzer.", Blitzer },
                {"FxPSE.", PrimarySourceExpander },
            });
            // The source view is loaded after all effect view models, ending the load sequence.
            assignerScope.Load(SourceView);
        }
    }
}
