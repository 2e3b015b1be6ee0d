namespace PRIRORA.MeterSlotsLib
{
  /// <summary>
  /// identifies the selected display type of a shared sum record
  /// </summary>
  public enum MeterDisplayType
  {
    /// <summary>
    /// the signal meter on the 9083 predicting it was fed by a single meter producing the appropriate width and colour
    /// </summary>
    SignalSmall = 0,

    /// <summary>
    /// the wide version of the signal meter on the 9083, also used by the 8083
    /// </summary>
    SignalLarge = 1,

    /// <summary>
    /// identifies the record as being an overview record
    /// </summary>
    SignalOverview = 2,

    /// <summary>
    /// signal meters present on line module GUIs with overloads
    /// </summary>
    SignalOverloadable = 3,

    /// <summary>
    /// the compressor meter on the 9083 predicting it was fed by a single meter producing the appropriate width and colour
    /// </summary>
    CompressorSmall = 4,

    /// <summary>
    /// the wide version of the compressor meter
    /// </summary>
    CompressorLarge = 5,

    /// <summary>
    /// a meter identifying stereo input as a mono functionality as on the 9083
    /// </summary>
    BiDirectional = 6,

    /// <summary>
    /// the spl meter on the 9083
    /// </summary>
    Spl = 7,

    /// <summary>
    /// the spl meter on the 9006 module and 9078 master module
    /// </summary>
    SplFs = 8,

    /// <summary>
    /// the meter displaying the result of the autogain function
    /// </summary>
    AutoGain = 9,

    /// <summary>
    /// the meter depicting phase on a phase scope
    /// </summary>
    PhaseScopeSignal = 10,

    /// <summary>
    /// the signal meter as on the 9109 Delay module
    /// </summary>
    BroadcastSignal = 11,

    /// <summary>
    /// a progress bar for use when used with balanced meters
    /// </summary>
    BlitsProgressBar = 12,

    /// <summary>
    /// the signal meter on the for the auto mix option as on the 9043 module
    /// </summary>
    PathAutoMix = 13,

    /// <summary>
    /// the small range compressor meter with the resolution of the broadcast signal meter
    /// </summary>
    CompressorSmallRangeWithBroadcastSignalResolution = 14,

    /// <summary>
    /// the momentary and short forms of loudness as on the 9211 module
    /// </summary>
    LoudnessPlus9 = 15,

    /// <summary>
    /// the 18 second forms of loudness as on the 9211 module
    /// </summary>
    LoudnessPlus18 = 16,

    /// <summary>
    /// the meters displaying the true-peak level as part of SE systems
    /// </summary>
    TruePeak = 17,

    /// <summary>
    /// the BBC specialist PPM
    /// </summary>
    BbcPpm = 18,

    /// <summary>
    /// the EBU compliant forms of the top panel triple meter on the 9083
    /// </summary>
    BusComp = 19,

    /// <summary>
    /// needle meter arranged for gain reduction use
    /// </summary>
    GenericGainReductionNeedle = 20,

    /// <summary>
    /// the signal meter from the Dynamics section of the Primary Source Expander
    /// </summary>
    PrimarySourceExpanderLevel = 21,

    /// <summary>
    /// the duck meter from the Dynamics section of the Primary Source Expander
    /// </summary>
    PrimarySourceExpanderDuckLevel = 22,
    
    /// <summary>
    /// the gain reduction meter from the Dynamics section of the Primary Source Expander
    /// </summary>
    PrimarySourceExpanderGainReduction = 23,

    /// <summary>
    /// a tile's physical signal meter (DeviceManagement's SignalMeterAssignerControl), smoothed with the plain
    /// attack and release deltas, which no change-point table scales
    /// </summary>
    Ballistic = 24,
    // The signal detector's meter scales (067) and the phase scope's reference marker law, a dB amplitude ratio (067).
    STSignalPresentation = 25,
    UniversalGainReduction = 26,
    AmplitudeRatiodB = 27,

    /// <summary>
    /// the VU scale, -20 to +3 VU about the target: the loudness history graph's and its marker scale's default (066)
    /// </summary>
    VU_20_A = 28,

    /// <summary>
    /// the +18 loudness scale on absolute LUFS, for the EBU R128 target of -23 LUFS: the loudness history scale's
    /// default (066)
    /// </summary>
    LUFS = 29,
  }
}
