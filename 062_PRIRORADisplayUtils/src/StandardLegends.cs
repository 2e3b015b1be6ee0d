/*
 * Holds fixed sets of legend text for display controls, one array per function or parameter.
 * Within each array the entries run from the shortest form to the longest, and every first entry
 * is at most four characters. Most arrays are literals. TalkbackLegends is chosen once, when the
 * type initializes, from a product-family option, and ThetaPanWidthLegends shares the
 * PanWidthLegends array.
 */
using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// readonly fixes only which array each field refers to; the elements stay writable and every
    /// reader shares the same instances, so changing an element changes it for all users.
    /// </summary>
    public static class StandardLegends
    {
        /// <summary>
        /// The middle form runs the words together and the last spaces them, the same pattern as
        /// LpfFreqLegends.
        /// </summary>
        public static readonly string[] HpfFreqLegends = new[] { "HPF", "FreqHPF", "Freq HPF" };
        public static readonly string[] LpfFreqLegends = new[] { "LPF", "FreqLPF", "Freq LPF" };
        public static readonly string[] ZeroGainLegends = new[] { "0 dB" };
        public static readonly string[] SoloLegends = new[] { "Solo" };
        public static readonly string[] AflLegends = new[] { "AFL" };
        public static readonly string[] PflLegends = new[] { "PFL" };
        /// <summary>
        /// Starts with the same "Solo" as SoloLegends; only the longer forms tell the two apart.
        /// </summary>
        public static readonly string[] PreTrimSoloLegends = new[] { "Solo", "Trim Solo", "Pre Trim Solo" };
        public static readonly string[] ToneLegends = new[] { "Tone" };
        public static readonly string[] IdentLegends = new[] { "Id", "Ident" };
        /// <summary>
        /// Options.Options.IsControlRoomCoreFamily is read once during static initialization; a
        /// later change to that option does not change this array.
        /// </summary>
        public static readonly string[] TalkbackLegends = (Options.Options.IsControlRoomCoreFamily) ? new[] { "Talk" } : new[] { "TB", "TB IN" };
        public static readonly string[] FeedbackLegends = new[] { "FBck", "FBack", "Feedback" };
        /// <summary>
        /// Three forms of 3, 8 and 11 characters.
        /// </summary>
        public static readonly string[] SensitivityLegends = new[] { "Sns", "Senstvty", "Sensitivity" };
        public static readonly string[] GainLegends = new[] { "Gain" };
        /// <summary>
        /// Shares its first form "Gain" with GainLegends and EQGainLegends.
        /// </summary>
        public static readonly string[] GainsLegends = new[] { "Gain", "Gains" };
        /// <summary>
        /// EQFreqLegends holds the same strings but is a separate array object.
        /// </summary>
        public static readonly string[] FreqLegends = new[] { "Freq", "Frequency" };
        public static readonly string[] DelayLegends = new[] { "Dly", "Delay" };
        public static readonly string[] SpeedLegends = new[] { "Spd", "Speed" };
        public static readonly string[] FilterTypeLegends = new[] { "FTyp", "FiltType", "Filter Type" };
        public static readonly string[] SoloBusAssignmentFunctionLegends = new[] { "SBus", "Solo Bus" };
        /// <summary>
        /// Three forms of 4, 9 and 17 characters.
        /// </summary>
        public static readonly string[] IOCompensationGainFunctionLegends = new[] { "CmpG", "Comp Gain", "Compensation Gain" };
        public static readonly string[] MuteLegends = new[] { "Mute" };
        public static readonly string[] CutLegends = new[] { "Cut" };
        public static readonly string[] LevelLegends = new[] { "Lvl", "Level" };
        public static readonly string[] PolarityLegends = new[] { "Ø", "Polarity" };
        /// <summary>
        /// "Ø" is also the short form of PolarityLegends.
        /// </summary>
        public static readonly string[] AllPassPolarityLegends = new[] { "Ø", "All Pass Ø" };
        public static readonly string[] DimLegends = new[] { "Dim" };
        public static readonly string[] DimLevelLegends = new[] { "Dim", "Dim Level" };
        public static readonly string[] BandwidthLegends = new[] { "BW", "Bwdth", "Bandwidth" };
        /// <summary>
        /// "IN" is also the shortest form of DynFiltersInLegends and FxInLegends.
        /// </summary>
        public static readonly string[] InLegends = new[] { "IN" };
        public static readonly string[] RateLegends = new[] { "Rate" };
        public static readonly string[] MonoLegends = new[] { "M", "Mono" };
        public static readonly string[] StereoLegends = new[] { "St", "Stereo" };
        public static readonly string[] DynAttackLegends = new[] { "Atk", "Attack" };
        public static readonly string[] DynReleaseLegends = new[] { "Rel", "Release" };
        /// <summary>
        /// Four forms of 4, 6, 8 and 9 characters.
        /// </summary>
        public static readonly string[] DynThresholdLegends = new[] { "Thrs", "Thresh", "Threshld", "Threshold" };
        public static readonly string[] DynRatioLegends = new[] { "Rtio", "Ratio" };
        public static readonly string[] DynRangeLegends = new[] { "Rnge", "Range" };
        public static readonly string[] DynMakeUpGainLegends = new[] { "Mkup", "Makeup", "Makeup Gain" };
        public static readonly string[] DynAutoMakeUpGainLegends = new[] { "AMG", "Auto Makeup", "Auto Makeup Gain" };
        public static readonly string[] DynKneeLegends = new[] { "Knee" };
        /// <summary>
        /// Widens "IN" to forms of 8 and then 10 characters.
        /// </summary>
        public static readonly string[] DynFiltersInLegends = new[] { "IN", "Fltrs IN", "Filters IN" };
        public static readonly string[] DynHoldLegends = new[] { "Hold" };
        public static readonly string[] ExtSidechainLegends = new[] { "Key", "Ext Key" };
        public static readonly string[] DynPeakModeLegends = new[] { "Pk", "Peak", "Peak Mode" };
        public static readonly string[] EQFreqLegends = new[] { "Freq", "Frequency" };
        public static readonly string[] EQGainLegends = new[] { "Gain" };
        public static readonly string[] EQQLegends = new[] { "Q" };
        public static readonly string[] PanLeftRightLegends = new[] { "Pan" };
        public static readonly string[] PanWidthLegends = new[] { "Wid", "Width" };
        public static readonly string[] PanDivergenceLegends = new[] { "Div", "Diverge", "Divergence" };
        /// <summary>
        /// Four forms of 4, 7, 11 and 14 characters.
        /// </summary>
        public static readonly string[] PanFrontRearDivergenceLegends = new[] { "FRDv", "F/R Div", "F/R Diverge", "F/R Divergence" };
        public static readonly string[] PanFrontRearLegends = new[] { "F/R", "Frt/Rr", "Front/Rear" };
        public static readonly string[] PanBottomTopLegends = new[] { "B/T", "Btm/Top", "Bottom/Top" };
        public static readonly string[] PanDepthLegends = new[] { "Dep", "Depth" };
        public static readonly string[] PanHeightLegends = new[] { "Hght", "Height" };
        public static readonly string[] PanLfeLegends = new[] { "LF", "LF Gain" };
        public static readonly string[] PanFeedLfeOnlyLegends = new[] { "LF", "LF Only" };
        public static readonly string[] ThetaPanAngleLegends = new[] { "Ang", "Angle" };
        public static readonly string[] ThetaPanSpreadLegends = new[] { "Sprd", "Spread" };
        /// <summary>
        /// Refers to the PanWidthLegends array itself, not a copy, and relies on static fields
        /// initializing in declaration order: placed above PanWidthLegends it would capture null.
        /// </summary>
        public static readonly string[] ThetaPanWidthLegends = PanWidthLegends;
        public static readonly string[] LeftLegPanLeftRightLegends = new[] { "LPan", "Left Pan" };
        public static readonly string[] RightLegPanLeftRightLegends = new[] { "RPan", "Right Pan" };
        public static readonly string[] BalanceLegends = new[] { "Bal", "Balance" };
        public static readonly string[] FxInLegends = new[] { "IN", "FX IN" };
        public static readonly string[] FxMixLegends = new[] { "Mix" };
        public static readonly string[] FxInputGainLegends = new[] { "Gain", "In Gain", "Input Gain" };
        public static readonly string[] FxOutputGainLegends = new[] { "OGn", "Out Gain", "Output Gain" };
        public static readonly string[] FxEQInLegends = new[] { "EQ", "EQ IN" };
        /// <summary>
        /// Same strings as DelayLegends, in a separate array.
        /// </summary>
        public static readonly string[] FxDelayLegends = new[] { "Dly", "Delay" };
        public static readonly string[] FxTempoDelayLegends = new[] { "Tmp", "Tempo" };
        public static readonly string[] FxWidthLegends = new[] { "Wdth", "Width" };
        public static readonly string[] FxWeightLegends = new[] { "Wght", "Weight" };
        public static readonly string[] FxAmountLegends = new[] { "Amnt", "Amount" };
        public static readonly string[] FxTextureLegends = new[] { "Txtr", "Texture" };
        public static readonly string[] FxSpeedLegends = new[] { "Spd", "Speed" };
        public static readonly string[] ModRateLegends = new[] { "Rate", "Mod Rate" };
        public static readonly string[] ModRateLowLegends = new[] { "LoRt", "Lo Rate" };
        public static readonly string[] ModRateMidLegends = new[] { "MdRt", "Mid Rate" };
        public static readonly string[] ModRateHighLegends = new[] { "HiRt", "Hi Rate" };
        public static readonly string[] ModDepthLegends = new[] { "Dpth", "Depth", "ModDepth", "Mod Depth" };
        public static readonly string[] ModDepthLowLegends = new[] { "LoDp", "Lo Depth" };
        public static readonly string[] ModDepthMidLegends = new[] { "MdDp", "MidDepth", "Mid Depth" };
        public static readonly string[] ModDepthHighLegends = new[] { "HiDp", "Hi Depth" };
        /// <summary>
        /// The middle form is unspaced and the last spaced, the same pattern as
        /// ReverbGateTimeLegends.
        /// </summary>
        public static readonly string[] ReverbSizeLegends = new[] { "Size", "RoomSize", "Room Size" };
        public static readonly string[] ReverbDampingLegends = new[] { "Damp", "Damping" };
        public static readonly string[] ReverbDampingHighLegends = new[] { "DmpH", "Damp Hi", "Damping Hi" };
        public static readonly string[] ReverbDampingLowLegends = new[] { "DmpL", "Damp Lo", "Damping Lo" };
        /// <summary>
        /// Shares "Dly" and "Delay" with DelayLegends and adds a longer third form.
        /// </summary>
        public static readonly string[] ReverbPreDelayLegends = new[] { "Dly", "Delay", "Pre Delay" };
        public static readonly string[] ReverbColourLegends = new[] { "Col", "Colour" };
        public static readonly string[] ReverbDiffusionLegends = new[] { "Dif", "Diffusion" };
        public static readonly string[] ReverbDecayLegends = new[] { "Dcy", "Decay" };
        public static readonly string[] ReverbERVerbMixLegends = new[] { "ERRv", "ER:RV", "ER : Rev" };
        public static readonly string[] ReverbGateTimeLegends = new[] { "Time", "GateTime", "Gate Time" };
        public static readonly string[] ChorusVoicesLegends = new[] { "Vocs", "Voices" };
        /// <summary>
        /// Same text as DynAttackLegends, in a separate array.
        /// </summary>
        public static readonly string[] MeterAttackLegends = new[] { "Atk", "Attack" };
        public static readonly string[] MeterReleaseLegends = new[] { "Rel", "Release" };
        public static readonly string[] MeterTypeLegends = new[] { "Type", "Meter Type" };
        /// <summary>
        /// Three forms of 4, 9 and 14 characters.
        /// </summary>
        public static readonly string[] MeterPeakHoldTimeLegends = new[] { "Hold", "Peak Hold", "Peak Hold Time" };
    }
}
