/*
 * Declares the parameter ids for each kind of channel, module and device on this unit. Attributes
 * on each member give its vendor parameter, range or value set, read-only state, ownership and
 * snapshot handling, LED colour, and the contract version in which it is added. Every member value
 * is set explicitly, so the number, not the position in the list, identifies a parameter. The
 * Compensated* enums mirror the main input and device parameters with most members read-only.
 * Constants gives channel, module and hardware counts for the two Brooklyn variants.
 */
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using System;
using System.ComponentModel;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Placed on the enum itself, this version attribute marks the whole set as added in contract
    /// 1.0.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueInputParameterId
    {
        Name = 0,
        [ReadOnly(true)] Label = 1,
        [ReadOnly(true)] ResetLabel = 2,
        Level = 3,
        LevelClipFlag = 4,

        /// <summary>
        /// Changing the mute requires ownership, and the value is kept in snapshots.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.InputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 5,

        /// <summary>
        /// Marks this member as the one that provides the input's analogue mode, which the
        /// MicModeOnly members below are tied to.
        /// </summary>
        [ProvidesAnalogueInputMode]
        [WelveZo.ParameterId(ParameterId.AnalogueInputMode)]
        [SubjectToOwnership]
        [Snapshotted]
        Mode = 6,

        /// <summary>
        /// The range is 2 to 46 dB with a start of 35 dB, both taken from MicGainRangeAttribute.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.MicGain)]
        [MicGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Green)]
        MicGain = 7,

        /// <summary>
        /// The range is -28 to +6 dB, starting at 0 dB.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.LineGain)]
        [LineGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        LineGain = 8,

        [MicModeOnly]
        [WelveZo.ParameterId(ParameterId.PhantomPowerState)]
        [SubjectToOwnership]
        [Snapshotted]
        PhantomPower = 9,

        [MicModeOnly]
        [WelveZo.ParameterId(ParameterId.PadState)]
        [SubjectToOwnership]
        [Snapshotted]
        Pad = 10,

        /// <summary>
        /// Read-only and fixed at 30 dB, the only value that MicGainPadAmountAttribute allows.
        /// </summary>
        [ReadOnly(true)]
        [MicGainPadAmount]
        [MicModeOnly]
        PadAmount = 11,

        [WelveZo.ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Green)]
        Attention = 12,

        /// <summary>
        /// OwnerName and LocalOwnership map to the same Owner vendor id. Only LocalOwnership is
        /// snapshotted and provides the local ownership state.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.Owner)]
        OwnerName = 13,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 14,

        /// <summary>
        /// Uses the mic gain range of 2 to 46 dB but starts at 25 dB, which is 35 minus a third of
        /// the 30 dB pad.
        /// </summary>
        [MicGainCompensationRange]
        [SubjectToOwnership]
        [Snapshotted]
        [WelveZo.ParameterId(ParameterId.MicCompensation)]
        MicGainCompensationPoint = 15,

        /// <summary>
        /// Numbered 17 although it is declared before 16. Its null offset of 10 matches the
        /// defaultNullOffset given to ResetMicGainCompensation.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.MicTrim)]
        [ReadOnly(true)]
        [GainCompensationNullOffset(10)]
        [GainCompensatingTrimRange]
        MicGainCompensatingTrim = 17,

        /// <summary>
        /// Names MicGain and MicGainCompensationPoint as the pair this member resets, with a null
        /// offset of 10.
        /// </summary>
        [SubjectToOwnership]
        [GainCompensationResetter(AnalogueInputParameterId.MicGain, AnalogueInputParameterId.MicGainCompensationPoint, defaultNullOffset: 10)]
        ResetMicGainCompensation = 16,

        /// <summary>
        /// Shares the line gain range of -28 to +6 dB and its 0 dB start.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.LineCompensation)]
        [LineGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        LineGainCompensationPoint = 18,

        [WelveZo.ParameterId(ParameterId.LineTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        LineGainCompensatingTrim = 19,

        /// <summary>
        /// The line version of the mic reset, with a null offset of 0; the line trim has no
        /// matching GainCompensationNullOffset.
        /// </summary>
        [SubjectToOwnership]
        [GainCompensationResetter(AnalogueInputParameterId.LineGain, AnalogueInputParameterId.LineGainCompensationPoint, defaultNullOffset: 0)]
        ResetLineGainCompensation = 20,

        /// <summary>
        /// There are two separate clip flags: this one uses the vendor AdcClip id, and the next
        /// uses CompensatedInputClip.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.AdcClip)]
        UncompensatedSignalClipFlag = 21,

        [WelveZo.ParameterId(ParameterId.CompensatedInputClip)]
        CompensatedSignalClipFlag = 22
    }

    /// <summary>
    /// Output mute is snapshotted but, unlike input mute, has no ownership attribute.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueOutputParameterId
    {
        Name = 0,
        [ReadOnly(true)] Label = 1,
        [ReadOnly(true)] ResetLabel = 2,
        Level = 3,
        SignalClipFlag = 4,

        [Snapshotted]
        [WelveZo.ParameterId(ParameterId.OutputMute)]
        [Colour(LedColourType.Red)]
        Mute = 5,
    }

    [InitialVersionFeature]
    public enum ChannelSwitchInputParameterId
    {
        [SubjectToOwnership]
        [Snapshotted]
        [WelveZo.ParameterId(ParameterId.DigitalInputEnable)]
        Enable = 0,

        [SubjectToOwnership]
        [Snapshotted]
        [WelveZo.ParameterId(ParameterId.InputSrc)]
        SrcInput = 1,
    }

    /// <summary>
    /// Mirrors AnalogueInputParameterId in mostly read-only form. It has no PadAmount, reset
    /// members or uncompensated clip flag, so the numbers shift (Attention is 11 here but 12
    /// there), and values cannot be copied between the two enums.
    /// </summary>
    [InitialVersionFeature]
    public enum CompensatedAnalogueInputParameterId
    {
        Name = 0,
        [ReadOnly(true)] Label = 1,
        [ReadOnly(true)] ResetLabel = 2,
        Level = 3,
        LevelClipFlag = 4,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.InputMute)]
        [Colour(LedColourType.Red)]
        Mute = 5,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.AnalogueInputMode)]
        Mode = 6,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.MicGain)]
        [MicGainRange]
        [Colour(LedColourType.Green)]
        MicGain = 7,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.LineGain)]
        [LineGainRange]
        LineGain = 8,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.PhantomPowerState)]
        PhantomPower = 9,

        [WelveZo.ParameterId(ParameterId.PadState)]
        [ReadOnly(true)]
        Pad = 10,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Green)]
        Attention = 11,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 12,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        LocalOwnership = 13,

        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.MicCompensation)]
        [MicGainCompensationRange]
        MicGainCompensationPoint = 14,

        [WelveZo.ParameterId(ParameterId.MicTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        MicGainCompensatingTrim = 15,

        [WelveZo.ParameterId(ParameterId.LineCompensation)]
        [ReadOnly(true)]
        [LineGainRange]
        LineGainCompensationPoint = 16,

        [WelveZo.ParameterId(ParameterId.LineTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        LineGainCompensatingTrim = 17,

        [WelveZo.ParameterId(ParameterId.CompensatedInputClip)]
        CompensatedSignalClipFlag = 18
    }

    /// <summary>
    /// A read-only view of the device: operating level from the same five-value set, clip and
    /// attention summaries, ownership and protection.
    /// </summary>
    [InitialVersionFeature]
    public enum CompensatedDeviceParameterId
    {
        [WelveZo.ParameterId(ParameterId.OperatingLevel)]
        [OperatingLevels]
        [ReadOnly(true)]
        OperatingLevel = 0,

        [ReadOnly(true)]
        AnySignalClipped = 1,

        [ReadOnly(true)]
        AnyAttentionEngaged = 2,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 3,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        [ProvidesLocalOwnershipState]
        LocalOwnership = 4,

        [WelveZo.ParameterId(ParameterId.DeviceProtect)]
        [ReadOnly(true)]
        DeviceProtect = 5
    }

    /// <summary>
    /// Counts per variant: the B variant has 32 inputs and no outputs, channel switch inputs or
    /// Dante modules.
    /// </summary>
    public static class Constants
    {
        // NOTE: Cannot be mapped to analogue I/O device class - here for user labelling purposes.
        public const String BrooklynA_Title = "SB 32.24",
                            BrooklynB_Title = "SB 32.24 B",
                            BrooklynA_DefaultName = "SB3224-Mn",
                            BrooklynB_DefaultName = "SB3224-Comp";

        public const UInt16 BrooklynA_AnalogueAudioChannelInputCount = 32,
                            BrooklynA_AnalogueAudioChannelOutputCount = 16,
                            BrooklynA_DigitalAudioChannelInputCount = 8,
                            BrooklynA_DigitalAudioChannelOutputCount = 8,

                            BrooklynB_AudioChannelInputCount = 32,
                            BrooklynB_AudioChannelOutputCount = 0,

                            BrooklynA_ChannelSwitchInputCount = 4,
                            BrooklynB_ChannelSwitchInputCount = 0,

                            BrooklynA_DanteModuleCount = 2,
                            BrooklynB_DanteModuleCount = 0;

        /// <summary>
        /// These hardware counts carry no variant prefix.
        /// </summary>
        public const ushort FanCount = 2,
                            PsuCount = 2,
                            TemperatureSensorCount = 1;
    }

    [InitialVersionFeature]
    public enum DanteModuleParameterId
    {
        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.BrooklynFitted)]
        Fitted = 0,
    }

    /// <summary>
    /// Has no version on the enum itself. Fitted is added in 1.0 and SrcEnabled only in 3.0,
    /// through an attribute whose constructor is internal to this assembly.
    /// </summary>
    public enum DanteModuleWithSrcParameterId
    {
        [ReadOnly(true)]
        [InitialVersionFeature]
        [WelveZo.ParameterId(ParameterId.BrooklynFitted)]
        Fitted = 0,

        [VersionThreePointZeroStageBoxFeature]
        [WelveZo.ParameterId(ParameterId.DeviceSrc)]
        [SubjectToOwnership]
        SrcEnabled = 1
    }

    [InitialVersionFeature]
    public enum DeviceParameterId
    {
        /// <summary>
        /// Writable here, unlike the compensated device's copy. The allowed values are 15, 18, 20,
        /// 22 and 24, with 24 as the default.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.OperatingLevel)]
        [Snapshotted]
        [OperatingLevels]
        [SubjectToOwnership]
        OperatingLevel = 0,

        [ReadOnly(true)]
        AnySignalClipped = 1,

        /// <summary>
        /// AttentionClearAll and RecalibrateAll are both switch macros, but they pass different
        /// flags: false here and true for RecalibrateAll.
        /// </summary>
        [SwitchMacro(false)]
        AttentionClearAll = 2,

        [ReadOnly(true)]
        AnyAttentionEngaged = 3,

        /// <summary>
        /// Shares the Owner vendor id with the member below.
        /// </summary>
        [WelveZo.ParameterId(ParameterId.Owner)]
        OwnerName = 4,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 5,

        [ChannelOwnershipMacro]
        OwnAllUnownedChannels = 6,

        [ChannelOwnershipMacro]
        OwnOrTakeAllChannels = 7,

        [ChannelOwnershipMacro]
        ReleaseAllOwnedChannels = 8,

        [ReadOnly(true)]
        ChannelSwitchesEnabled = 9,

        [SwitchMacro(true)]
        RecalibrateAll = 10,

        [WelveZo.ParameterId(ParameterId.DeviceProtect)]
        [ReadOnly(true)]
        DeviceProtect = 11,

        /// <summary>
        /// Requires ownership but, unlike OperatingLevel, is not snapshotted.
        /// </summary>
        [SubjectToOwnership]
        DeviceReset = 12
    }

    /// <summary>
    /// Added in contract 2.0, while the other enums with an enum-level version are added in 1.0.
    /// </summary>
    [VersionTwoPointZeroFeature]
    public enum DiagnosticEventParameterId
    {
        [ReadOnly(true)]
        [WelveZo.ParameterId(ParameterId.EventCount)]
        Count = 0
    }

    [InitialVersionFeature]
    public enum DigitalInputParameterId
    {
        Name = 0,
        [ReadOnly(true)] Label = 1,
        [ReadOnly(true)] ResetLabel = 2,
        Level = 3,
        SignalClipFlag = 4,

        [WelveZo.ParameterId(ParameterId.DigitalInputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 5,

        [WelveZo.ParameterId(ParameterId.Owner)]
        OwnerName = 6,

        [WelveZo.ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 7
    }

    [InitialVersionFeature]
    public enum DigitalOutputParameterId
    {
        Name = 0,
        [ReadOnly(true)] Label = 1,
        [ReadOnly(true)] ResetLabel = 2,
        Level = 3,
        SignalClipFlag = 4,

        /// <summary>
        /// Digital output mute, like analogue output mute, has no ownership attribute.
        /// </summary>
        [Snapshotted]
        [WelveZo.ParameterId(ParameterId.DigitalOutputMute)]
        [Colour(LedColourType.Red)]
        Mute = 5
    }
}
