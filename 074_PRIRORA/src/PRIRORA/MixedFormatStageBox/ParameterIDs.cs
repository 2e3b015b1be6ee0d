using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.PriroraVendor.Annotations;

namespace PRIRORA.MixedFormatStageBox
{
    #region Device

    /// <summary>
    /// Represents device-level parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum DeviceParameterId
    {
        /// <summary>
        /// Snapshotted and ownership-checked; allowed values and the default come from
        /// OperatingLevelsAttribute.
        /// </summary>
        [Snapshotted, SubjectToOwnership, ParameterId(ParameterId.OperatingLevel), OperatingLevels]
        OperatingLevel = 0,

        /// <summary>
        /// Read-only status flag; it is not snapshotted.
        /// </summary>
        [ReadOnly(true)]
        AnySignalClipped = 1,

        [ParameterId(ParameterId.Owner)]
        OwnerName = 2,

        /// <summary>
        /// Shares the Owner protocol id with OwnerName but supplies the local ownership state,
        /// and only this one is snapshotted.
        /// </summary>
        [Snapshotted, ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState]
        LocalOwnership = 3,

        /// <summary>
        /// Macro acting on every channel's ownership at once.
        /// </summary>
        [ChannelOwnershipMacro]
        OwnAllUnownedChannels = 4,

        [ChannelOwnershipMacro]
        OwnOrTakeAllChannels = 5,

        [ChannelOwnershipMacro]
        ReleaseAllOwnedChannels = 6,

        /// <summary>
        /// Same macros as above, applied to GPO ownership.
        /// </summary>
        [GpoOwnershipMacro]
        OwnAllUnownedGpos = 7,

        [GpoOwnershipMacro]
        OwnOrTakeAllGpos = 8,

        [GpoOwnershipMacro]
        ReleaseAllOwnedGpos = 9,

        [ReadOnly(true), ParameterId(ParameterId.DeviceProtect)]
        DeviceProtect = 10,

        /// <summary>
        /// Needs ownership to trigger but is not snapshotted, so a recalled snapshot never resets
        /// the device.
        /// </summary>
        [SubjectToOwnership]
        DeviceReset = 11
    }

    #endregion Device

    #region Analogue Inputs

    // 0. Name
    // 1. Label
    // 2. ResetLabel
    // 3. Level
    // 4. ClipFlag
    // 5. Mute
    // 6. OwnerName
    // 7. LocalOwnership
    // 8. SignalClipFlag

    /// <summary>
    /// Represents "standard" analogue input channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueInputParameterId
    {
        /// <summary>
        /// Members 0 to 5 line up with the other channel enums; keep the values stable, since they
        /// are taken from declaration order.
        /// </summary>
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        /// <summary>
        /// Level and LevelClipFlag have no attributes, so they are neither snapshotted nor
        /// ownership-checked.
        /// </summary>
        Level,
        LevelClipFlag,
        
        [ParameterId(ParameterId.InputMute), Snapshotted,
         SubjectToOwnership,
         Colour(LedColourType.Red)]
        Mute,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState,
         Snapshotted]
        LocalOwnership,
        
        [ParameterId(ParameterId.AdcClip)]
        SignalClipFlag
    }

    /// <summary>
    /// Represents analogue input channel parameters which can switch between
    /// line level and mic level mode.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueInputWithMicParameterId
    {
        /// <summary>
        /// Mode, MicGain, PhantomPower, Pad and PadAmount come after Mute, which shifts OwnerName
        /// and later members to higher values than in AnalogueInputParameterId.
        /// </summary>
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        Level,
        LevelClipFlag,

        [ParameterId(ParameterId.InputMute), Snapshotted,
         SubjectToOwnership,
         Colour(LedColourType.Red)]
        Mute,

        [Snapshotted, SubjectToOwnership,
         ProvidesAnalogueInputMode, ParameterId(ParameterId.AnalogueInputMode)]
        Mode,

        [ParameterId(ParameterId.MicGain), Snapshotted, SubjectToOwnership, MicGainRange,
         Colour(LedColourType.AmberHigh)]
        MicGain,

        /// <summary>
        /// MicModeOnly ties this setting to the mic position of Mode.
        /// </summary>
        [ParameterId(ParameterId.PhantomPowerState), Snapshotted, SubjectToOwnership, MicModeOnly]
        PhantomPower,

        [ParameterId(ParameterId.PadState), Snapshotted, SubjectToOwnership, MicModeOnly]
        Pad,

        /// <summary>
        /// Read-only value fixed by MicGainPadAmountAttribute, so it reports 30.
        /// </summary>
        [ReadOnly(true), MicGainPadAmount, MicModeOnly]
        PadAmount,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState, Snapshotted]
        LocalOwnership,
        
        [ParameterId(ParameterId.AdcClip)]
        SignalClipFlag
    }

    // 0. Name
    // 1. Label
    // 2. ResetLabel
    // 3. Level
    // 4. ClipFlag
    // 5. Mute
    // 6. LineGain

    /// <summary>
    /// Represents analogue input channel parameters with adjustable gain.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueInputWithLineGainParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        Level,
        LevelClipFlag,

        [ParameterId(ParameterId.InputMute), Snapshotted,
         SubjectToOwnership,
         Colour(LedColourType.Red)]
        Mute,

        /// <summary>
        /// Range and initial value come from LineGainRangeAttribute: -28 to +6 dB, starting at 0.
        /// </summary>
        [ParameterId(ParameterId.LineGain), Snapshotted, SubjectToOwnership, LineGainRange]
        LineGain,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState, Snapshotted]
        LocalOwnership,
        
        [ParameterId(ParameterId.AdcClip)]
        SignalClipFlag
    }
    #endregion Analogue Inputs

    #region Analogue Outputs

    // 0. Name
    // 1. Label
    // 2. ResetLabel
    // 3. Level
    // 4. ClipFlag
    // 5. Mute
    /// <summary>
    /// Represents analogue output channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum AnalogueOutputParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        Level,
        
        /// <summary>
        /// Here the clip flag comes before Mute, so Mute is 5; it is snapshotted but not subject to
        /// ownership. The clip flag is the level's, with no protocol id: AdcClip is the analogue inputs'.
        /// </summary>
        SignalClipFlag,

        [ParameterId(ParameterId.OutputMute), Snapshotted, Colour(LedColourType.Red)]
        Mute
    }

    #endregion Analogue Outputs

    #region GPIOs

    /// <summary>
    /// Represents GPIO input channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum GpioInputParameterId
    {
        [ParameterId(ParameterId.GpiState), ReadOnly(true)]
        State = 0
    }

    /// <summary>
    /// Represents GPIO output channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum GpioOutputParameterId
    {
        /// <summary>
        /// Output GPIO state is ownership-checked; its OwnerName below is read-only, unlike the
        /// channel enums.
        /// </summary>
        [Snapshotted, SubjectToOwnership, ParameterId(ParameterId.GpoState)]
        State = 0,

        [ParameterId(ParameterId.Owner), ReadOnly(true)]
        OwnerName,

        [ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState, Snapshotted]
        LocalOwnership
    }

    /// <summary>
    /// Represents GPIO output channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum GpioOutputWithoutOwnershipParameterId
    {
        /// <summary>
        /// Same State value 0 with no ownership check, for outputs that have no owner.
        /// </summary>
        [Snapshotted, ParameterId(ParameterId.GpoState)]
        State = 0
    }

    #endregion GPIOs

    #region Digital Inputs

    // 0. Name
    // 1. Label
    // 2. ResetLabel
    // 3. Level
    // 4. SignalClipFlag
    // 5. Mute
    // 6. OwnerName
    // 7. LocalOwnership

    /// <summary>
    /// Represents digital input channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum DigitalInputParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        Level,
        SignalClipFlag,

        /// <summary>
        /// Uses DigitalInputMute rather than the InputMute used by the analogue inputs.
        /// </summary>
        [ParameterId(ParameterId.DigitalInputMute), Snapshotted, SubjectToOwnership, Colour(LedColourType.Red)]
        Mute,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner), ProvidesLocalOwnershipState, Snapshotted]
        LocalOwnership
    }

    #endregion Digital Inputs

    #region Digital Outputs

    // 0. Name
    // 1. Label
    // 2. ResetLabel
    // 3. Level
    // 4. ClipFlag
    // 5. Mute
    /// <summary>
    /// Represents digital output channel parameters.
    /// </summary>
    [InitialVersionFeature]
    public enum DigitalOutputParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label,
        
        [ReadOnly(true)]
        ResetLabel,
        Level,
        SignalClipFlag,

        [ParameterId(ParameterId.DigitalOutputMute), Snapshotted, Colour(LedColourType.Red)]
        Mute
    }

    #endregion Digital Outputs
    #region Digital Input Pair


    /// <summary>
    /// Represents parameters on a pair of digital inputs.
    /// </summary>
    [InitialVersionFeature]
    public enum DigitalInputPairParameterId
    {
        /// <summary>
        /// The input pair's SRC switch, snapshotted and ownership-checked.
        /// </summary>
        [Snapshotted, SubjectToOwnership, ParameterId(ParameterId.InputSrc)]
        SrcInput = 0
    }

    #endregion Digital Input Pair
}
