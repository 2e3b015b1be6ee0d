/*
 * Keeps the LED colour assignments for display functions in one static class, so every caller
 * reads the same value. Most entries are compile-time constants. DawControlSetupColour,
 * DawControlHuiColour, DawControlMcuColour and SoloClearColour are static readonly fields.
 * SoloClearColour picks Blink or Yellow from Options.Options.IsBroadcastFamily once, during type
 * initialisation, so it ignores any later change to that option. Two dictionaries map assigner
 * regularities and rehearsal mode numbers to colours. GetRegularityColour and
 * GetRehearsalModeColour look up through them and give Unlit when there is no entry. Two ordered
 * lists hold the fill colours offered for edit groups and for setup object rows.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.LedColourType;

namespace PRIRORA.DisplayUtils
{
  /// <summary>
  /// Colour constants that are used
  /// in multiple places throughout
  /// the source code.
  /// </summary>
  public static class ColourConstants
  {
    /// <summary>
    /// Trace source named with nameof, so its name stays equal to the class name if the class is
    /// renamed.
    /// </summary>
    public static readonly SeverityTraceSource Trace = new SeverityTraceSource(nameof(ColourConstants));

    /// <summary>
    /// Const values are copied into each calling assembly when it is compiled. Changing one of
    /// these constants therefore only takes effect in other assemblies after they are rebuilt.
    /// ChanColour and MasterColour share Red, but they are independent constants.
    /// </summary>
    public const LedColourType ChanColour = LedColourType.Red;
    public const LedColourType AuxColour = LedColourType.Lblue;
    public const LedColourType StemColour = LedColourType.Gblue;
    public const LedColourType TrackBusColour = LedColourType.Magenta;
    public const LedColourType MixMinusColour = LedColourType.Yellow;
    public const LedColourType VcaColour = LedColourType.Green;
    public const LedColourType MasterColour = LedColourType.Red;
    public const LedColourType MasterLabelColour = LedColourType.White;
    /// <summary>
    /// MatrixColour is defined through MixMinusColour rather than as a literal, so it is currently
    /// Yellow and follows any change made to MixMinusColour.
    /// </summary>
    public const LedColourType MatrixColour = MixMinusColour;
    public const LedColourType TalkbackColour = LedColourType.Magenta;
    public const LedColourType SoloChanColour = LedColourType.Black;
    public const LedColourType MuteGroupMasterColour = LedColourType.Magenta;
    public const LedColourType TalkbackGroupColour = LedColourType.Gblue;
    public const LedColourType AflColour = LedColourType.Yellow;
    public const LedColourType PflColour = LedColourType.Mblue;
    public const LedColourType DawChanColour = LedColourType.Orange;
    public const LedColourType OscControlColour = LedColourType.Mgray;
    /// <summary>
    /// The Default* constants below are separate from the per-function constants further down, even
    /// where the values match. For example, DefaultEQColour and EQColour are both Green, but
    /// editing one does not change the other.
    /// </summary>
    public const LedColourType DefaultUserLayerColor = LedColourType.Mblue;
    public const LedColourType DefaultAutoMixColour = LedColourType.Gblue;
    public const LedColourType DefaultChorusColour = LedColourType.Magenta;
    public const LedColourType DefaultDawControlFunctionColour = LedColourType.Orange;
    public const LedColourType DefaultDelayColour = LedColourType.Lblue;
    public const LedColourType DefaultDynColour = LedColourType.Red;
    public const LedColourType DefaultEQColour = LedColourType.Green;
    public const LedColourType DefaultFlangerColour = LedColourType.Magenta;
    public const LedColourType DefaultFXColour = LedColourType.Yellow;
    public const LedColourType DefaultInsertColour = LedColourType.Yellow;
    /// <summary>
    /// Unlit is a value in its own right. If it is passed as the value colour to
    /// LedColour.GetDisplayColour, it is replaced by the base colour, so the display shows the base
    /// colour rather than an unlit LED.
    /// </summary>
    public const LedColourType DefaultMatrixCrosspointColour = LedColourType.Unlit;
    public const LedColourType DefaultModulationColour = LedColourType.Magenta;
    public const LedColourType DefaultMuteColour = LedColourType.White;
    public const LedColourType DefaultMuteGroupColour = LedColourType.Magenta;
    public const LedColourType DefaultPannerColour = LedColourType.Gblue;
    public const LedColourType DefaultPathLiveSettingsColour = LedColourType.Mblue;
    public const LedColourType DefaultReverbColour = LedColourType.Black;
    public const LedColourType DefaultSoloSwitchColour = LedColourType.Yellow;
    public const LedColourType DefaultToolsColour = LedColourType.Mgray;
    public const LedColourType DefaultInputColour = LedColourType.Gblue;
    /// <summary>
    /// Unlit like DefaultMatrixCrosspointColour, so the same base-colour fallback applies when it
    /// goes through LedColour.GetDisplayColour.
    /// </summary>
    public const LedColourType DefaultFormatColour = LedColourType.Unlit;
    
    /// <summary>
    /// Per-function colours start here, one constant per processing or control function, with a
    /// blank line between entries.
    /// </summary>
    public const LedColourType AllPassColour = LedColourType.Mgray;

    public const LedColourType AmbisonicsColour = LedColourType.Mgray;

    public const LedColourType AmpCabColour = LedColourType.Yellow;

    public const LedColourType AutoBpmColour = LedColourType.Mgray;

    public const LedColourType AutoGainColour = LedColourType.Gblue;

    public const LedColourType AutoMixColour = LedColourType.Gblue;

    public const LedColourType AutoPanColour = LedColourType.Yellow;

    public const LedColourType BackfeedColour = LedColourType.Yellow;

    public const LedColourType BackfeedWrappedBusFunctionColour = LedColourType.White;

    public const LedColourType BackfeedOwnedCrosspointColour = LedColourType.White;

    public const LedColourType BasicDelayColour = LedColourType.Lblue;

    public const LedColourType BassAmpColour = LedColourType.Yellow;

    public const LedColourType BbcPpmColour = LedColourType.Mgray;

    public const LedColourType BinauralRendererColour = LedColourType.Mgray;

    public const LedColourType BlitsGeneratorColour = LedColourType.Mgray;

    public const LedColourType BlitzerColour = LedColourType.Red;

    /// <summary>
    /// Blink is used here as a member of LedColourType alongside the solid colours. The low, medium
    /// and high ratio colours are Blink, Yellow and Magenta, the same triple as the primary source
    /// expander slow, medium and fast time colours.
    /// </summary>
    public const LedColourType BlitzerLowRatioColour = LedColourType.Blink;

    public const LedColourType BlitzerMediumRatioColour = LedColourType.Yellow;

    public const LedColourType BlitzerHighRatioColour = LedColourType.Magenta;

    public const LedColourType BusCompColour = LedColourType.Red;

    public const LedColourType ChorusBandSplitColour = LedColourType.Magenta;

    public const LedColourType ChorusGuitarColour = LedColourType.Magenta;

    public const LedColourType ChorusStereoColour = LedColourType.Magenta;

    public const LedColourType ChorusVocalColour = LedColourType.Magenta;

    public const LedColourType CompressorColour = LedColourType.Red;

    public const LedColourType CueColour = LedColourType.White;

    public const LedColourType DawChanFunctionColour = LedColourType.Orange;

    public const LedColourType DawPortFunctionColour = LedColourType.Orange;

    public const LedColourType DeEsserColour = LedColourType.Red;

    public const LedColourType DelayColour = LedColourType.Lblue;

    public const LedColourType DeNoiserColour = LedColourType.Yellow;

    public const LedColourType DownMixerColour = LedColourType.Gblue;

    public const LedColourType DrawEQColour = LedColourType.Green;

    public const LedColourType DynamicEQColour = LedColourType.Red;

    /// <summary>
    /// The four dynamic EQ bands each get a distinct colour (Mblue, White, Orange, Magenta), so no
    /// two bands share one.
    /// </summary>
    public const LedColourType DynamicEQBand1Colour = LedColourType.Mblue;

    public const LedColourType DynamicEQBand2Colour = LedColourType.White;

    public const LedColourType DynamicEQBand3Colour = LedColourType.Orange;

    public const LedColourType DynamicEQBand4Colour = LedColourType.Magenta;

    public const LedColourType DynamicsDeEsserColour = LedColourType.Orange;

    public const LedColourType EnhancerColour = LedColourType.Yellow;

    public const LedColourType EQColour = LedColourType.Green;

    public const LedColourType FftAnalyserColour = LedColourType.Mgray;

    public const LedColourType FftOverlayCentreSectionColour = LedColourType.Mgray;

    public const LedColourType FftOverlayPerPathColour = LedColourType.Green;

    public const LedColourType FftOverlayFrontPanelEnableColour = LedColourType.Green;

    public const LedColourType FftOverlayFollowSelectedColour = LedColourType.Red;

    public const LedColourType FilterColour = LedColourType.Black;

    public const LedColourType FlangerBandsplitColour = LedColourType.Magenta;

    public const LedColourType FlangerClassicColour = LedColourType.Magenta;

    public const LedColourType FlangerEnvelopeColour = LedColourType.Magenta;

    public const LedColourType FlangerPanningColour = LedColourType.Magenta;

    public const LedColourType FuncGenColour = LedColourType.Mgray;

    public const LedColourType GateColour = LedColourType.Mblue;

    public const LedColourType GraphicEQColour = LedColourType.Green;

    public const LedColourType InputColour = LedColourType.Gblue;

    public const LedColourType InputIoSourceControlColour = LedColourType.White;

    public const LedColourType InsertAColour = LedColourType.Yellow;

    public const LedColourType InsertBColour = LedColourType.Magenta;

    public const LedColourType ListenMicCompColour = LedColourType.Red;

    /// <summary>
    /// Unlit, so a loudness meter passed through LedColour.GetDisplayColour takes the base colour.
    /// </summary>
    public const LedColourType LoudnessMeterColour = LedColourType.Unlit;

    public const LedColourType LtRtDecoderColour = LedColourType.Gblue;

    public const LedColourType LtRtDownMixerColour = LedColourType.Gblue;

    /// <summary>
    /// Same value as DefaultMatrixCrosspointColour, but a separate constant.
    /// </summary>
    public const LedColourType MatrixCrosspointColour = LedColourType.Unlit;

    public const LedColourType MatrixMixerColour = LedColourType.Yellow;

    public const LedColourType MEqColour = LedColourType.Green;

    public const LedColourType MonitorSectionColour = LedColourType.Mblue;

    public const LedColourType MonitorSectionOutput2Colour = LedColourType.Orange;

    public const LedColourType MonitorSectionAutoDimColour = LedColourType.Gblue;

    public const LedColourType MultiTapDelayColour = LedColourType.Lblue;

    public const LedColourType MultiBandCompColour = LedColourType.Red;

    public const LedColourType MultiFormatMonitoringColour = LedColourType.Mgray;

    public const LedColourType MultiFormatMonitoringBassManagementColour = LedColourType.Black;

    public const LedColourType MultiFormatMonitoringFolddownColour = LedColourType.Magenta;

    public const LedColourType MuteColour = LedColourType.White;

    public const LedColourType MuteGroupAssignmentColour = LedColourType.Magenta;

    public const LedColourType OutputColour = LedColourType.Green;

    public const LedColourType PannerColour = LedColourType.Gblue;

    public const LedColourType ParametricEQColour = LedColourType.Green;

    public const LedColourType PathEventColour = LedColourType.Orange;

    public const LedColourType PathLiveColour = LedColourType.White;

    public const LedColourType PathLiveSettingsColour = LedColourType.Mblue;

    public const LedColourType PhaserClassicColour = LedColourType.Magenta;

    public const LedColourType PhaseScopeColour = LedColourType.Mgray;

    public const LedColourType PitchShifterColour = LedColourType.Yellow;

    public const LedColourType PingPongDelayColour = LedColourType.Lblue;

    public const LedColourType PrimarySourceExpanderColour = LedColourType.Red;

    public const LedColourType PrimarySourceExpanderThresholdColour = LedColourType.Green;

    public const LedColourType PrimarySourceExpanderDepthColour = LedColourType.Lblue;

    /// <summary>
    /// Slow, medium and fast time colours (Blink, Yellow, Magenta) match the Blitzer low, medium
    /// and high ratio colours.
    /// </summary>
    public const LedColourType PrimarySourceExpanderSlowTimeColour = LedColourType.Blink;

    public const LedColourType PrimarySourceExpanderMediumTimeColour = LedColourType.Yellow;

    public const LedColourType PrimarySourceExpanderFastTimeColour = LedColourType.Magenta;

    public const LedColourType PrimarySourceExpanderDetectorModeColour = LedColourType.Yellow;

    public const LedColourType RackGateColour = LedColourType.Red;

    /// <summary>
    /// All five reverb constants, and DefaultReverbColour, are Black.
    /// </summary>
    public const LedColourType ReverbColour = LedColourType.Black;

    public const LedColourType ReverbDegenColour = LedColourType.Black;

    public const LedColourType ReverbGatedColour = LedColourType.Black;

    public const LedColourType ReverbHallColour = LedColourType.Black;

    public const LedColourType ReverbPlateColour = LedColourType.Black;

    public const LedColourType RoutedIndicatorColour = LedColourType.Red;

    public const LedColourType RtaColour = LedColourType.Mgray;

    public const LedColourType SignalDetectorColour = LedColourType.Mgray;

    public const LedColourType SimpleDelayColour = LedColourType.Lblue;

    public const LedColourType SnapshotProtectColour = LedColourType.Black;

    public const LedColourType SoloBlockColour = LedColourType.Yellow;

    public const LedColourType SoloDirectInputColour = LedColourType.Gblue;

    public const LedColourType SplMeterColour = LedColourType.Mgray;

    public const LedColourType SecondFaderColour = LedColourType.Gblue;

    public const LedColourType StereoIdentGeneratorColour = LedColourType.Mgray;

    public const LedColourType StereoMonitoringColour = LedColourType.Mgray;

    public const LedColourType StudioMonitorColour = LedColourType.Mblue;

    public const LedColourType SubSynthColour = LedColourType.Yellow;

    public const LedColourType SummerColour = LedColourType.Mgray;

    public const LedColourType TapeEchoColour = LedColourType.Lblue;

    public const LedColourType TransferFunctionAnalyserColour = LedColourType.Mgray;

    public const LedColourType TransientShaperColour = LedColourType.Red;

    public const LedColourType TransmissionModeSettingsColour = LedColourType.Mblue;

    public const LedColourType TruePeakMeterColour = LedColourType.Magenta;

    public const LedColourType UpMixerColour = LedColourType.Gblue;

    public const LedColourType VhdColour = LedColourType.Yellow;

    /// <summary>
    /// The DAW control colours follow. Most are const; the setup, HUI and MCU colours are static
    /// readonly.
    /// </summary>
    public const LedColourType DawAutoColour = LedColourType.Red;

    /// <summary>
    /// Static readonly rather than const, so callers read this value at run time instead of having
    /// it copied into their assembly when compiled.
    /// </summary>
    public static readonly LedColourType DawControlSetupColour = LedColourType.Green;

    public static readonly LedColourType DawControlHuiColour = LedColourType.Red;

    public static readonly LedColourType DawControlMcuColour = LedColourType.Gblue;

    public const LedColourType DawKeyboardModifierColour = LedColourType.Yellow;

    public const LedColourType DawTransportColour = LedColourType.Red;

    public const LedColourType DawPanColour = LedColourType.Gblue;

    public const LedColourType DawSendColour = LedColourType.Lblue;

    public const LedColourType DawRecColour = LedColourType.White;

    public const LedColourType DawMuteColour = LedColourType.White;

    public const LedColourType DawSelectColour = LedColourType.Yellow;

    public const LedColourType DawMasterColour = LedColourType.Gblue;

    public const LedColourType AfvColour = LedColourType.Red;

    /// <summary>
    /// The solo clear colour that follows is not a constant, because it depends on the broadcast
    /// family option.
    /// </summary>
    public const LedColourType EffectiveFaderGainColour = LedColourType.Orange;

    /// <summary>
    ///   Colour to use for solo clear. Broadcast family consoles use
    ///   a different colour.
    /// </summary>
    public static readonly LedColourType SoloClearColour = Options.Options.IsBroadcastFamily ? LedColourType.Blink : LedColourType.Yellow;

    /// <summary>
    /// Plain constants resume here, since these colours do not depend on any option.
    /// </summary>
    public const LedColourType FocusLockColour = LedColourType.Red;

    public const LedColourType MasterTileUserModeColour = LedColourType.Red;

    public const LedColourType PathLinkColour = LedColourType.Green;

    public const LedColourType PreFaderColour = LedColourType.Red;

    public const LedColourType ScreenFollowSelectColour = LedColourType.Red;

    public const LedColourType DynamicAutomationColour = LedColourType.Green;

    /// <summary>
    /// The query mode names carry no Colour suffix but are LedColourType values like the rest.
    /// Compressed and ExpandedIn are both Red, Expanded is Black and ExpandedOut is White.
    /// </summary>
    public const LedColourType QueryModeCompressed = LedColourType.Red;

    public const LedColourType QueryModeExpanded = LedColourType.Black;

    public const LedColourType QueryModeExpandedIn = LedColourType.Red;

    public const LedColourType QueryModeExpandedOut = LedColourType.White;

    /// <summary>
    /// The default flip show mode is Red and the fader mode is Black.
    /// </summary>
    public const LedColourType FlipShowModeDefault = LedColourType.Red;

    public const LedColourType FlipShowModeFader = LedColourType.Black;

    /// <summary>
    /// Used for app manager check boxes. It has the same value as StudioMonitorColour and
    /// MonitorSectionColour, but is not linked to them.
    /// </summary>
    public const LedColourType AppManagerCheckBoxColour = LedColourType.Mblue;

    /// <summary>
    /// Colours of the master regularity buttons.
    /// A master regularity and its slave regularity
    /// share the same colour on the buttons.
    /// </summary>
    public static readonly Dictionary<AssignerRegularity, LedColourType> MasterRegularityDefaultColours = new Dictionary<AssignerRegularity, LedColourType>
    {
      { AssignerRegularity.BasicPortGroup, Red },
      { AssignerRegularity.BasicPortGroupSlave, Red },
      { AssignerRegularity.MixMinusPortGroup, Lblue },
      { AssignerRegularity.MixMinusPortGroupSlave, Lblue },
      { AssignerRegularity.SimpleMixMinusPortGroup, Gblue },
      { AssignerRegularity.SimpleMixMinusPortGroupSlave, Gblue },
      { AssignerRegularity.SimpleBasicPortGroup, Red },
      { AssignerRegularity.SimpleBasicPortGroupSlave, Red },
      { AssignerRegularity.ProcessingUnitGroup, Green },
      { AssignerRegularity.GenerationUnitGroup, Magenta },
      { AssignerRegularity.OutputGain, Black },
      { AssignerRegularity.Dsp, Yellow },
      { AssignerRegularity.Analyser, Magenta},
      { AssignerRegularity.OscDataReturnGroup, Gblue },
      { AssignerRegularity.MatrixInPortGroup, Magenta },
      { AssignerRegularity.TalkbackPortGroup, Yellow },
      { AssignerRegularity.LiveSource, Yellow },
      { AssignerRegularity.Monitor, Mblue},
      { AssignerRegularity.MidiInputPortData, Orange },
      { AssignerRegularity.MidiOutputPortData, Mgray }
    };

    /// <summary>
    /// Gets the value of the button fill colour in Edit Groups.
    /// </summary>
    public static readonly List<LedColourType> EditGroupLedColours = new List<LedColourType>
      { Unlit, Gblue, Yellow, Lblue, Red, White, Orange, Black, Mgray, Mblue, Magenta };

    /// <summary>
    /// Gets the value of the button fill colours for object rows.
    /// </summary>
    public static readonly List<LedColourType> SetupObjectRowColourTypes = new List<LedColourType>
      { Unlit, White, Red, Gblue, Green, Lblue, Yellow, Magenta, Black };

    /// <summary>
    /// Gets a colour for a regularity by its master regularity. Slave
    /// regularities are resolved to master regularity colours.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <returns>The colour for the regularity.</returns>
    public static LedColourType GetRegularityColour(AssignerRegularity regularity)
    {
      // Slave regularities are first mapped to their master, so a slave with no entry of its own
      // still gets the master's colour. The map already lists BasicPortGroupSlave and the other
      // three slave variants with the same colour as their masters, so for those four the result
      // is the same either way. A non-slave such as OutputGain is looked up directly and gives
      // Black.
      var regularityTest = regularity.IsSlaveRegularity() ? regularity.GetMasterRegularity() : regularity;
      // Any regularity missing from MasterRegularityDefaultColours gives Unlit instead of
      // throwing.
      return MasterRegularityDefaultColours.TryGetValueOrDefault(regularityTest, LedColourType.Unlit);
    }

    /// <summary>
    /// Rehearsal mode modes and their colours.
    /// </summary>
    public static readonly Dictionary<int, LedColourType> RehearsalModeColours = new Dictionary<int, LedColourType>
    {
      { 0, LedColourType.Magenta },
      { 1, LedColourType.Black },
      { 2, LedColourType.Red },
      { 3, LedColourType.Mgray },
      { 4, LedColourType.Gblue }
    };

    /// <summary>
    /// Turns a rehearsal mode number into its colour through RehearsalModeColours, which covers the
    /// numbers 0 to 4.
    /// </summary>
    public static LedColourType GetRehearsalModeColour(int modeNumber)
    {
      // A lookup with no exception on a miss. For example, mode 2 gives Red, mode 4 gives Gblue,
      // and 5 or -1 fall back to Unlit.
      return RehearsalModeColours.TryGetValueOrDefault(modeNumber, LedColourType.Unlit);
    }

    /// <summary>
    /// Blink is used as the default display function colour. The same enum value also serves as a
    /// ratio or time colour above.
    /// </summary>
    public const LedColourType DisplayDefaultFunctionColour = LedColourType.Blink;
  }
}
