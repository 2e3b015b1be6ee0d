/*
 * Builds the view model behind an effects rack screen. It creates one view model per rack effect
 * type, keeps them in a lookup keyed by that type, and exposes each through its own property for
 * binding. When the selected effect instance reports a new rack type, the matching view model
 * becomes the selected one and the presets are told the type. Manual routing is offered only while
 * no rack view model is selected and return routes exist, and the change notice for that flag is
 * raised from three places. LoadInScope binds the selected effect, the assigner controls, the
 * routing, the source view and every rack view model that loads in an assigner scope, all under a
 * shared name prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.Effects.ViewModels.Dynamics;
using PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ;
using PRIRORA.Effects.ViewModels.EQ;
using PRIRORA.Effects.ViewModels.Tools;
using PRIRORA.Effects.ViewModels.Tools.LoudnessMeter;
using PRIRORA.Effects.ViewModels.Tools.MatrixMixer;
using PRIRORA.Effects.ViewModels.Tools.PhaseScope;
using PRIRORA.Effects.ViewModels.Delay.BasicDelay;
using PRIRORA.Effects.ViewModels.Delay.MultiTapDelay;
using PRIRORA.Effects.ViewModels.Delay.PingPongDelay;
using PRIRORA.Effects.ViewModels.Delay.SimpleDelay;
using PRIRORA.Effects.ViewModels.Delay.TapeEchoDelay;
using PRIRORA.Effects.ViewModels.Modulation;
using PRIRORA.Effects.ViewModels.Other;
using PRIRORA.Effects.ViewModels.Reverb;
using PRIRORA.Effects.ViewModels.Utility;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;

namespace PRIRORA.Effects.ViewModels.Broadcast
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    using DynamicEQViewModel = PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ.DynamicEQViewModel;

    public class EffectsContainerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Lookup from rack effect type to its view model, filled once in the constructor. The
        /// selection on a rack type change and the per-type loading in LoadInScope both read it,
        /// and nothing in this class adds or removes entries afterwards.
        /// </summary>
        private readonly Dictionary<NetworkTypes.EffectsRackType, ViewModel> _effectsRackViewModelDictionary;
        /// <summary>
        /// Created first in the constructor because the Summer view model is handed SourceView
        /// while the lookup is built; if this were assigned later, Summer would receive null.
        /// </summary>
        private readonly EffectsViewSourceViewModel _effectsViewSourceViewModel;
        /// <summary>
        /// Backing field for the view model of the selected effect's rack type. It is null before
        /// any rack type change and whenever the type has no entry in the lookup.
        /// </summary>
        private ViewModel _selectedEffectsRackViewModel;
        /// <summary>
        /// Backing field for ManualRoutingGuiViewModel; its setter raises the change for
        /// IsManualRoutingAvailable because that flag reads this value.
        /// </summary>
        private ManualRoutingGuiViewModel _manualRoutingGuiViewModel;

        /// <summary>
        /// The order of steps matters because later steps read properties set by earlier ones:
        /// SourceView before Summer, and SelectedEffect and ManualRoutingGuiViewModel before the
        /// event subscriptions at the end.
        /// </summary>
        public EffectsContainerViewModel(EffectsPresetsViewModel effectsPresets)
        {
            // Kept for OnEffectInstanceRackTypeChanged, which passes every new rack type to it.
            Presets = effectsPresets;

            AddChildren(_effectsViewSourceViewModel = new EffectsViewSourceViewModel());

            // Each entry assigns the named property and stores the same instance in the lookup in
            // one expression, so the property and the lookup start out pointing at one object. The
            // collection initializer calls Add, so a repeated rack type key would throw
            // ArgumentException here. Types that share a view model class, such as the five hall
            // reverbs or the two phase scopes, are told apart only by the rack type passed in.
            _effectsRackViewModelDictionary = new Dictionary<NetworkTypes.EffectsRackType, ViewModel>
            {
                {NetworkTypes.EffectsRackType.AllPass, AllPass = new AllPassViewModel()},
                {NetworkTypes.EffectsRackType.AmbisonicsDecoder, AmbisonicsDecoder = new AmbisonicsDecoderViewModel()},
                {NetworkTypes.EffectsRackType.AmbisonicsDecoderNew, AmbisonicsDecoder2 = new AmbisonicsDecoder2ViewModel()},
                {NetworkTypes.EffectsRackType.AmbisonicsEncoder, AmbisonicsEncoder = new AmbisonicsEncoderViewModel()},
                {NetworkTypes.EffectsRackType.AmbisonicsTranscoder, AmbisonicsTranscoder = new AmbisonicsTranscoderViewModel(false, true, false)},
                {NetworkTypes.EffectsRackType.AmpCabinet, AmpCab = new AmpCabViewModel(false)},
                {NetworkTypes.EffectsRackType.BassAmp, BassAmp = new BassAmpViewModel(false)},
                {NetworkTypes.EffectsRackType.BbcPpm, BbcPpm = new BbcPpmViewModel(
                    @"Tools\BbcPpm\BbcPpm_Mono.png", @"Tools\BbcPpm\BbcPpm_LR.png",
                    @"Tools\BbcPpm\BbcPpm_MS.png",@"Tools\BbcPpm\BbcPpm_Frame.png")},
                {NetworkTypes.EffectsRackType.BinauralRendererLarge, BinauralRendererLarge = new BinauralRendererViewModel(NetworkTypes.EffectsRackType.BinauralRendererLarge, false)},
                {NetworkTypes.EffectsRackType.BinauralRendererMedium, BinauralRendererMedium = new BinauralRendererViewModel(NetworkTypes.EffectsRackType.BinauralRendererMedium, false)},
                {NetworkTypes.EffectsRackType.BinauralRendererSmall, BinauralRendererSmall = new BinauralRendererViewModel(NetworkTypes.EffectsRackType.BinauralRendererSmall, false)},
                {NetworkTypes.EffectsRackType.BlitsGenerator, BlitsGenerator = new MainMenuBlitsGeneratorViewModel()},
                {NetworkTypes.EffectsRackType.BusComp, BusComp = new BusCompViewModel()},
                {NetworkTypes.EffectsRackType.BandSplitChorus, ChorusBandSplit = new ChorusBandSplitViewModel(false)},
                {NetworkTypes.EffectsRackType.GuitarChorus, ChorusGuitar = new ChorusGuitarViewModel(false)},
                {NetworkTypes.EffectsRackType.StereoChorus, ChorusStereo = new VoicedChorusViewModel(NetworkTypes.EffectsRackType.StereoChorus, false)},
                {NetworkTypes.EffectsRackType.VocalChorus, ChorusVocal = new VoicedChorusViewModel(NetworkTypes.EffectsRackType.VocalChorus, false)},
                {NetworkTypes.EffectsRackType.DeEsser, DeEsser = new DeEsserViewModel(false)},
                {NetworkTypes.EffectsRackType.DeNoiser, DeNoiser = new DeNoiserViewModel(false)},
                {NetworkTypes.EffectsRackType.DownMixer1, MonoDownMixer = new DownMixerViewModel(NetworkTypes.EffectsRackType.DownMixer1)},
                {NetworkTypes.EffectsRackType.DownMixer2, StereoDownMixer = new DownMixerViewModel(NetworkTypes.EffectsRackType.DownMixer2)},
                {NetworkTypes.EffectsRackType.DynamicEqFourBand, DynamicEq4 = new DynamicEQViewModel(NetworkTypes.EffectsRackType.DynamicEqFourBand, false, true, false, true)},
                {NetworkTypes.EffectsRackType.DynamicEqOneBand, DynamicEq1 = new DynamicEQViewModel(NetworkTypes.EffectsRackType.DynamicEqOneBand, false, true, false, true)},
                {NetworkTypes.EffectsRackType.DynamicEqTwoBand, DynamicEq2 = new DynamicEQViewModel(NetworkTypes.EffectsRackType.DynamicEqTwoBand, false, true, false, true)},
                {NetworkTypes.EffectsRackType.Enhancer, Enhancer = new EnhancerViewModel(false)},
                {NetworkTypes.EffectsRackType.FFTAnalyser, FftAnalyser = new FftAnalyserViewModel()},
                {NetworkTypes.EffectsRackType.BandSplitFlanger, FlangerBandsplit = new FlangerBandSplitViewModel(false)},
                {NetworkTypes.EffectsRackType.ClassicFlanger, FlangerClassic = new FlangerClassicViewModel(false)},
                {NetworkTypes.EffectsRackType.EnvelopeFlanger, FlangerEnvelope = new FlangerEnvelopeViewModel(false)},
                {NetworkTypes.EffectsRackType.PanningFlanger, FlangerPanning = new FlangerPanningViewModel(false)},
                {NetworkTypes.EffectsRackType.FunctionGeneratorPlus, FunctionGeneratorPlus = new FunctionGeneratorPlusViewModel()},
                {NetworkTypes.EffectsRackType.Graphic, GraphicEq = new GraphicEQViewModel(NetworkTypes.EffectsRackType.Graphic, 32)},
                {NetworkTypes.EffectsRackType.JellyfishPhaseScope, JellyfishPhaseScope = new PhaseScopeFrontPanelViewModel(NetworkTypes.EffectsRackType.JellyfishPhaseScope)},
                {NetworkTypes.EffectsRackType.LissajousPhaseScope, LissajousPhaseScope = new PhaseScopeFrontPanelViewModel(NetworkTypes.EffectsRackType.LissajousPhaseScope)},
                {NetworkTypes.EffectsRackType.ListenMicComp, ListenMicComp = new LmcViewModel(false)},
                {NetworkTypes.EffectsRackType.LongBasicDelay, LongBasicDelay = new BasicDelayViewModel(NetworkTypes.EffectsRackType.LongBasicDelay)},
                {NetworkTypes.EffectsRackType.LoudnessMeter, LoudnessMeter = new LoudnessMeterViewModel(true, true, true, "")},
                {NetworkTypes.EffectsRackType.LtRtDecoder, LtRtDecoder = new LtRtDecoderViewModel()},
                {NetworkTypes.EffectsRackType.LtRtDownMixer, LtRtDownMixer = new LtRtDownMixerViewModel()},
                {NetworkTypes.EffectsRackType.MatrixMixerL, MatrixMixerLarge = new MatrixMixerViewModel(NetworkTypes.EffectsRackType.MatrixMixerL, 12)},
                {NetworkTypes.EffectsRackType.MatrixMixerS, MatrixMixerSmall = new MatrixMixerViewModel(NetworkTypes.EffectsRackType.MatrixMixerS, 8)},
                {NetworkTypes.EffectsRackType.MEq16, Multi16BandEq = new MEQViewModel(NetworkTypes.EffectsRackType.MEq16, 16)},
                {NetworkTypes.EffectsRackType.MEq24, Multi24BandEq = new MEQViewModel(NetworkTypes.EffectsRackType.MEq24, 24)},
                {NetworkTypes.EffectsRackType.MEq8, Multi8BandEq = new MEQViewModel(NetworkTypes.EffectsRackType.MEq8, 8)},
                {NetworkTypes.EffectsRackType.TwoTapMultiTapDelay, Multi2TapDelay = new MultiTapDelayMainViewVm(NetworkTypes.EffectsRackType.TwoTapMultiTapDelay, 2)},
                {NetworkTypes.EffectsRackType.FourTapMultiTapDelay, Multi4TapDelay = new MultiTapDelayMainViewVm(NetworkTypes.EffectsRackType.FourTapMultiTapDelay, 4)},
                {NetworkTypes.EffectsRackType.MultiBandCompressor, MultiBandComp = new MultiBandCompViewModel()},
                {NetworkTypes.EffectsRackType.SixTapMultiTapDelay, Multi6TapDelay = new MultiTapDelayMainViewVm(NetworkTypes.EffectsRackType.SixTapMultiTapDelay, 6)},
                {NetworkTypes.EffectsRackType.Parametric6Eq, Parametric6EQControlGraph = new EqControlViewModel(NetworkTypes.EffectsRackType.Parametric6Eq)},
                {NetworkTypes.EffectsRackType.Parametric10Eq, Parametric10EQControlGraph = new EqControlViewModel(NetworkTypes.EffectsRackType.Parametric10Eq)},
                {NetworkTypes.EffectsRackType.PhaserClassic, PhaserClassic = new PhaserClassicViewModel(false)},
                {NetworkTypes.EffectsRackType.PingPongDelay, PingPongDelay = new PingPongDelayViewModel()},
                {NetworkTypes.EffectsRackType.PitchShifter, PitchShifter = new PitchShifterViewModel(false)},
                {NetworkTypes.EffectsRackType.RackGate, RackGate = new RackGateViewModel()},
                {NetworkTypes.EffectsRackType.Reverb, LeVerb = new LeVerbViewModel()},
                {NetworkTypes.EffectsRackType.DegenVerb, ReverbDegen = new ReverbDegenViewModel(false)},
                {NetworkTypes.EffectsRackType.BuiltInGatedReverb, ReverbGated = new ReverbGatedViewModel(false)},
                {NetworkTypes.EffectsRackType.BuiltInHallReverbAmbient, ReverbHallAmbient = new ReverbHallViewModel(NetworkTypes.EffectsRackType.BuiltInHallReverbAmbient)},
                {NetworkTypes.EffectsRackType.BuiltInHallReverbCathedral, ReverbHallCathedral = new ReverbHallViewModel(NetworkTypes.EffectsRackType.BuiltInHallReverbCathedral)},
                {NetworkTypes.EffectsRackType.BuiltInHallReverbRecordingRoom, ReverbHallRecordingRoom = new ReverbHallViewModel(NetworkTypes.EffectsRackType.BuiltInHallReverbRecordingRoom)},
                {NetworkTypes.EffectsRackType.BuiltInHallReverbStadium, ReverbHallStadium = new ReverbHallViewModel(NetworkTypes.EffectsRackType.BuiltInHallReverbStadium)},
                {NetworkTypes.EffectsRackType.BuiltInHallReverbTight, ReverbHallTight = new ReverbHallViewModel(NetworkTypes.EffectsRackType.BuiltInHallReverbTight)},
                {NetworkTypes.EffectsRackType.BuiltInPlateReverb, ReverbPlate = new ReverbPlateViewModel(false)},
                {NetworkTypes.EffectsRackType.ShortBasicDelay, ShortBasicDelay = new BasicDelayViewModel(NetworkTypes.EffectsRackType.ShortBasicDelay)},
                {NetworkTypes.EffectsRackType.SimpleShortDelay, ShortSimpleDelay = new SimpleDelayViewModel(NetworkTypes.EffectsRackType.SimpleShortDelay)},
                {NetworkTypes.EffectsRackType.SignalDetector, SignalDetector = new SignalDetectorViewModel(false)},
                {NetworkTypes.EffectsRackType.SimpleLongDelay, LongSimpleDelay = new SimpleDelayViewModel(NetworkTypes.EffectsRackType.SimpleLongDelay)},
                {NetworkTypes.EffectsRackType.SplMeter, SplMeter = new SplMeterViewModel()},
                {NetworkTypes.EffectsRackType.StereoIdentGenerator, StereoIdentGenerator = new MainMenuStereoIdentGeneratorViewModel()},
                {NetworkTypes.EffectsRackType.Summer, Summer = new SummerViewModel("", @"Tools\Summer\Summer_Diagram.png",SourceView)},
                {NetworkTypes.EffectsRackType.TapeEcho, TapeEchoDelay = new TapeEchoDelayViewModel()},
                {NetworkTypes.EffectsRackType.Transient, TransientShaper = new TransientShaperViewModel(false)},
                {NetworkTypes.EffectsRackType.TruePeakMeter, TruePeakMeter = new TruePeakMeterViewModel(false, true, "")},
                {NetworkTypes.EffectsRackType.UpMixer, UpMixer = new UpMixerViewModel()},
                {NetworkTypes.EffectsRackType.VHDSaturate, Vhd = new VhdViewModel(false)},
            };
            // Registers every rack view model as a child, whether or not it later loads in an
            // assigner scope.
            AddChildren(_effectsRackViewModelDictionary.Values);

            // These four are bound by name in LoadInScope. SelectedEffect must exist before its
            // events are subscribed below.
            AddChildren(SelectedEffect = new SelectedEffectViewModel(),
                FxResetViewModel = new LedSwitchAssignerControlViewModel(),
                SlotAssignmentViewModel = new AssignmentViewModel(),
                DspDeallocated = new LedSwitchAssignerControlViewModel());

            // Goes through the property setter, so the IsManualRoutingAvailable change is raised
            // once routing exists.
            AddChildren(ManualRoutingGuiViewModel = new ManualRoutingGuiViewModel());

            // A change in the return routes can flip ReturnRoutes.Any, which
            // IsManualRoutingAvailable reads, so the flag is announced again on any property
            // change there.
            ManualRoutingGuiViewModel.ReturnRoutes.PropertyChanged += OnReturnRoutesPropertyChanged;
            // Drives the choice of rack view model; see OnEffectInstanceRackTypeChanged.
            SelectedEffect.EffectInstanceRackTypeChanged += OnEffectInstanceRackTypeChanged;
            // Passes rack slave and label changes of the selected instance straight to the source
            // view.
            SelectedEffect.InstanceData.RackSlavesAndLabelsChanged += SourceView.RackSlavesAndLabelsChanged;
        }

        public SelectedEffectViewModel SelectedEffect { get; private set; }

        /// <summary>
        /// The rack view model shown for the selected effect, or null when the current rack type
        /// has none.
        /// </summary>
        public ViewModel SelectedEffectRackEffectTypeViewModel
        {
            get { return _selectedEffectsRackViewModel; }
            // Also raises the change for IsManualRoutingAvailable, because that flag can only be
            // true while this value is null.
            private set { _selectedEffectsRackViewModel = value; OnPropertyChanged("SelectedEffectRackEffectTypeViewModel"); OnPropertyChanged("IsManualRoutingAvailable"); }
        }

        public ManualRoutingGuiViewModel ManualRoutingGuiViewModel
        {
            get { return _manualRoutingGuiViewModel; }
            private set { _manualRoutingGuiViewModel = value; OnPropertyChanged("IsManualRoutingAvailable"); }
        }

        public LedSwitchAssignerControlViewModel FxResetViewModel { get; private set; }
        public AssignmentViewModel SlotAssignmentViewModel { get; private set; }

        /// <summary>
        /// True only when all three conditions hold: no rack view model is selected, routing
        /// exists, and its return routes report Any. For example, if the selected instance changes
        /// to a rack type with no entry in the lookup, the selected view model becomes null, and
        /// this returns true as long as the return routes report Any. A later change to MEq16
        /// selects Multi16BandEq and makes it false again.
        /// </summary>
        public bool IsManualRoutingAvailable
        {
            get { return SelectedEffectRackEffectTypeViewModel == null && ManualRoutingGuiViewModel != null && ManualRoutingGuiViewModel.ReturnRoutes.Any; }
        }

        /// <summary>
        /// Receives the rack type each time the selected instance's rack type changes.
        /// </summary>
        public EffectsPresetsViewModel Presets { get; private set; }

        /// <summary>
        /// Each rack effect property below holds the instance created in the constructor's lookup
        /// initializer. Those with public setters can be reassigned, but the lookup keeps the
        /// original instance, and the selection and LoadInScope go on using that one.
        /// </summary>
        public AllPassViewModel AllPass { get; private set; }

        public AmpCabViewModel AmpCab { get; set; }

        public BassAmpViewModel BassAmp { get; set; }

        public MainMenuBlitsGeneratorViewModel BlitsGenerator { get; set; }

        public BusCompViewModel BusComp { get; set; }

        public ChorusBandSplitViewModel ChorusBandSplit { get; }

        public ChorusGuitarViewModel ChorusGuitar { get; }

        public VoicedChorusViewModel ChorusStereo { get; }

        public VoicedChorusViewModel ChorusVocal { get; }

        public BasicDelayViewModel ShortBasicDelay { get; set; }

        public BasicDelayViewModel LongBasicDelay { get; set; }

        public DeEsserViewModel DeEsser { get; set; }

        public DeNoiserViewModel DeNoiser { get; set; }

        public DynamicEQViewModel DynamicEq4 { get; set; }

        public DynamicEQViewModel DynamicEq2 { get; set; }

        public DynamicEQViewModel DynamicEq1 { get; set; }

        public EnhancerViewModel Enhancer { get; set; }

        public FlangerBandSplitViewModel FlangerBandsplit { get; set; }

        public FlangerClassicViewModel FlangerClassic { get; set; }

        public FlangerEnvelopeViewModel FlangerEnvelope { get; set; }

        public FlangerPanningViewModel FlangerPanning { get; set; }

        public FftAnalyserViewModel FftAnalyser { get; private set; }

        public FunctionGeneratorPlusViewModel FunctionGeneratorPlus { get; set; }

        public GraphicEQViewModel GraphicEq { get; set; }

        public PhaseScopeFrontPanelViewModel LissajousPhaseScope { get; private set; }

        public PhaseScopeFrontPanelViewModel JellyfishPhaseScope { get; private set; }

        public LmcViewModel ListenMicComp { get; private set; }

        public LoudnessMeterViewModel LoudnessMeter { get; private set; }

        public LtRtDecoderViewModel LtRtDecoder { get; }

        public LtRtDownMixerViewModel LtRtDownMixer { get; }

        public MatrixMixerViewModel MatrixMixerSmall { get; }

        public MatrixMixerViewModel MatrixMixerLarge { get; }

        public MEQViewModel Multi8BandEq { get; private set; }

        public MEQViewModel Multi16BandEq { get; private set; }

        public MEQViewModel Multi24BandEq { get; private set; }

        public EqControlViewModel Parametric6EQControlGraph { get; private set; }

        public EqControlViewModel Parametric10EQControlGraph { get; private set; }

        public DownMixerViewModel MonoDownMixer { get; private set; }

        public MultiTapDelayMainViewVm Multi2TapDelay { get; set; }

        public MultiTapDelayMainViewVm Multi4TapDelay { get; set; }

        public MultiTapDelayMainViewVm Multi6TapDelay { get; set; }

        public MultiBandCompViewModel MultiBandComp { get; set; }

        public PhaserClassicViewModel PhaserClassic { get; set; }

        public PingPongDelayViewModel PingPongDelay { get; set; }

        public PitchShifterViewModel PitchShifter { get; set; }

        public RackGateViewModel RackGate { get; set; }

        public LeVerbViewModel LeVerb { get; set; }

        public ReverbGatedViewModel ReverbGated { get; set; }

        public ReverbHallViewModel ReverbHallAmbient { get; set; }

        public ReverbHallViewModel ReverbHallCathedral { get; set; }

        public ReverbHallViewModel ReverbHallRecordingRoom { get; set; }

        public ReverbHallViewModel ReverbHallStadium { get; set; }

        public ReverbHallViewModel ReverbHallTight { get; set; }

        public ReverbPlateViewModel ReverbPlate { get; set; }

        public ReverbDegenViewModel ReverbDegen { get; set; }

        public SimpleDelayViewModel LongSimpleDelay { get; set; }

        public SimpleDelayViewModel ShortSimpleDelay { get; set; }

        public SplMeterViewModel SplMeter { get; set; }

        public DownMixerViewModel StereoDownMixer { get; set; }

        public MainMenuStereoIdentGeneratorViewModel StereoIdentGenerator { get; set; }

        public SummerViewModel Summer { get; set; }

        public TransientShaperViewModel TransientShaper { get; set; }

        public TruePeakMeterViewModel TruePeakMeter { get; set; }

        public TapeEchoDelayViewModel TapeEchoDelay { get; set; }

        public UpMixerViewModel UpMixer { get; private set; }

        public AmbisonicsEncoderViewModel AmbisonicsEncoder { get; private set; }
        public AmbisonicsDecoderViewModel AmbisonicsDecoder { get; private set; }
        public AmbisonicsDecoder2ViewModel AmbisonicsDecoder2 { get; }
        public VhdViewModel Vhd { get; set; }

        public AmbisonicsTranscoderViewModel AmbisonicsTranscoder { get; }

        public BbcPpmViewModel BbcPpm { get; }

        public SignalDetectorViewModel SignalDetector { get; }

        public BinauralRendererViewModel BinauralRendererSmall { get; }
        public BinauralRendererViewModel BinauralRendererMedium { get; }
        public BinauralRendererViewModel BinauralRendererLarge { get; }

        /// <summary>
        /// Returns the readonly field created first in the constructor, the same instance given to
        /// Summer.
        /// </summary>
        public EffectsViewSourceViewModel SourceView { get { return _effectsViewSourceViewModel; }}

        /// <summary>
        /// Bound in LoadInScope under the name "DSPDeallocated", next to FxResetViewModel and
        /// SlotAssignmentViewModel.
        /// </summary>
        public LedSwitchAssignerControlViewModel DspDeallocated { get; private set; }

        /// <summary>
        /// Only raises the flag's change notice; the value is worked out again from the current
        /// state each time it is read.
        /// </summary>
        private void OnReturnRoutesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsManualRoutingAvailable");
        }

        /// <summary>
        /// Loads everything under the "EffectsContainerVM." prefix. The extended scope is disposed
        /// when the using block ends, so all loading must happen inside it.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var scope = assignerScope.Extend("EffectsContainerVM."))
            {
                scope.Load(SelectedEffect);

                // Each control is bound under the name given beside it, relative to the extended
                // prefix.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {FxResetViewModel, "SelectedEffect.FxReset"},
                    {SlotAssignmentViewModel, "SelectedEffect.FXSlotAssignment"},
                    {DspDeallocated, "DSPDeallocated"}
                });

                // Loads routing and the source view after the assigner controls, in the same
                // extended scope.
                scope.Load(
                    ManualRoutingGuiViewModel,
                    SourceView
                    );
                // Only rack view models that implement ILoadsInAssignerScope are loaded, each
                // under the control name prefix taken from its rack type. ToDictionary throws
                // ArgumentException if two rack types give the same prefix.
                scope.ExtendAndLoad(_effectsRackViewModelDictionary.Where(kv => kv.Value is ILoadsInAssignerScope).ToDictionary(kv => kv.Key.GetEffectsRackTypeControlNamePrefix(), kv => (ILoadsInAssignerScope)kv.Value));
            }
        }

        /// <summary>
        /// Runs when the selected instance reports a new rack type, and sets both the shown rack
        /// view and the presets from that one value.
        /// </summary>
        private void OnEffectInstanceRackTypeChanged(object sender, EventArgs e)
        {
            var rackType = SelectedEffect.InstanceData.RackEffectType.RackType;
            // Falls back to null for a rack type with no entry, which hides the rack view and can
            // make manual routing available. The setter raises both property changes.
            SelectedEffectRackEffectTypeViewModel = _effectsRackViewModelDictionary.ContainsKey(rackType) ? _effectsRackViewModelDictionary[rackType] : null;
            // The presets are told the rack type even when no view model exists for it.
            Presets.SetEffectsRackType(rackType);
        }
    }
}
