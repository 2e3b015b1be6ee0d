using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.NetworkTypes;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.WelveZo;

namespace PRIRORA.SB_16_12
{
    // The parameters of the SB 16.12 and of its channels, one id per parameter that its drivers hold.
    // Each id names the factory that builds its parameter (ParameterRangeBuilder) and, where the box
    // holds the value, the ConMon parameter it travels as. Ids without a factory are built by the
    // channel from other parameters.

    /// <summary>Device-wide parameters of the SB 16.12.</summary>
    [InitialVersionFeature]
    public enum DeviceParameterId
    {
        [Factory(typeof(IntParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.OperatingLevel)]
        [OperatingLevels]
        [SubjectToOwnership]
        [Snapshotted]
        OperatingLevel = 0,

        [Factory(typeof(LogicalOrParameterFactory))]
        [ReadOnly(true)]
        AnySignalClipped = 1,

        [Factory(typeof(MultiSwitchStateParameterFactory))]
        [SwitchMacro(false)]
        AttentionClearAll = 2,

        [Factory(typeof(LogicalOrParameterFactory))]
        [ReadOnly(true)]
        AnyAttentionEngaged = 3,

        [Factory(typeof(LocalOwnershipStateDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 4,

        [Factory(typeof(OwnAllUnownedDomainsDeviceParameter.Factory))]
        [ChannelOwnershipMacro]
        OwnAllUnownedChannels = 5,

        [Factory(typeof(OwnOrTakeAllDomainsDeviceParameter.Factory))]
        [ChannelOwnershipMacro]
        OwnOrTakeAllChannels = 6,

        [Factory(typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory))]
        [ChannelOwnershipMacro]
        ReleaseAllOwnedChannels = 7,

        [Factory(typeof(MultiSwitchStateParameterFactory))]
        [SwitchMacro(true)]
        RecalibrateAll = 8,
    }

    /// <summary>Device-wide parameters of the SB 16.12 B: the box compensates its gains, so its level is shown, not set.</summary>
    [InitialVersionFeature]
    public enum CompensatedDeviceParameterId
    {
        [Factory(typeof(IntParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.OperatingLevel)]
        [OperatingLevels]
        [ReadOnly(true)]
        OperatingLevel = 0,

        [Factory(typeof(LogicalOrParameterFactory))]
        [ReadOnly(true)]
        AnySignalClipped = 1,

        [Factory(typeof(LogicalOrParameterFactory))]
        [ReadOnly(true)]
        AnyAttentionEngaged = 2,

        [Factory(typeof(LocalOwnershipStateDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [ReadOnly(true)]
        LocalOwnership = 3,
    }

    /// <summary>An analogue input of the SB 16.12: mic or line, each with its gain and compensation point.</summary>
    [InitialVersionFeature]
    public enum AnalogueInputParameterId
    {
        [Factory(typeof(StringParameterFactory))]
        Name = 0,

        [Factory(typeof(StringParameterFactory))]
        [ReadOnly(true)]
        Label = 1,

        [Factory(typeof(MeterSlotParameterFactory))]
        Level = 2,

        [Factory(typeof(SignalOverloadFlagParameterFactory))]
        LevelClipFlag = 3,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.InputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 4,

        [Factory(typeof(AnalogueInputModeDeviceParameter.ParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.AnalogueInputMode)]
        [ProvidesAnalogueInputMode]
        [SubjectToOwnership]
        [Snapshotted]
        Mode = 5,

        [Factory(typeof(GainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.MicGain)]
        [MicGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Green)]
        MicGain = 6,

        [Factory(typeof(GainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.LineGain)]
        [LineGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        LineGain = 7,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.PhantomPowerState)]
        [MicModeOnly]
        [SubjectToOwnership]
        [Snapshotted]
        PhantomPower = 8,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.PadState)]
        [MicModeOnly]
        [SubjectToOwnership]
        [Snapshotted]
        Pad = 9,

        [Factory(typeof(LocalOwnershipStateDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 10,

        [Factory(typeof(CompensatedGainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.MicCompensation)]
        [MicGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        MicGainCompensationPoint = 11,

        [Factory(typeof(CompensatedGainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.LineCompensation)]
        [LineGainRange]
        [SubjectToOwnership]
        [Snapshotted]
        LineGainCompensationPoint = 12,

        /// <summary>Built by the channel over MicGain and MicGainCompensationPoint.</summary>
        [SubjectToOwnership]
        ResetMicGainCompensation = 13,

        /// <summary>Built by the channel over LineGain and LineGainCompensationPoint.</summary>
        [SubjectToOwnership]
        ResetLineGainCompensation = 14,

        [Factory(typeof(LatchingFlagDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.CompensatedInputClip)]
        CompensatedSignalClipFlag = 15,
    }

    /// <summary>
    /// An input of the SB 16.12 B, whose gains the box compensates: the channel shows them and keeps
    /// no ownership of its own.
    /// </summary>
    [InitialVersionFeature]
    public enum CompensatedAnalogueInputParameterId
    {
        [Factory(typeof(StringParameterFactory))]
        Name = 0,

        [Factory(typeof(StringParameterFactory))]
        [ReadOnly(true)]
        Label = 1,

        [Factory(typeof(MeterSlotParameterFactory))]
        Level = 2,

        [Factory(typeof(SignalOverloadFlagParameterFactory))]
        LevelClipFlag = 3,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.InputMute)]
        [ReadOnly(true)]
        [Colour(LedColourType.Red)]
        Mute = 4,

        [Factory(typeof(GainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.MicGain)]
        [MicGainRange]
        [ReadOnly(true)]
        MicGain = 5,

        [Factory(typeof(GainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.LineGain)]
        [LineGainRange]
        [ReadOnly(true)]
        LineGain = 6,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.PadState)]
        [ReadOnly(true)]
        Pad = 7,

        [Factory(typeof(CompensatedGainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.MicCompensation)]
        [MicGainRange]
        [ReadOnly(true)]
        MicGainCompensationPoint = 8,

        [Factory(typeof(CompensatedGainParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.LineCompensation)]
        [LineGainRange]
        [ReadOnly(true)]
        LineGainCompensationPoint = 9,

        [Factory(typeof(LatchingFlagDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.CompensatedInputClip)]
        CompensatedSignalClipFlag = 10,
    }

    [InitialVersionFeature]
    public enum AnalogueOutputParameterId
    {
        [Factory(typeof(StringParameterFactory))]
        Name = 0,

        [Factory(typeof(StringParameterFactory))]
        [ReadOnly(true)]
        Label = 1,

        [Factory(typeof(MeterSlotParameterFactory))]
        Level = 2,

        [Factory(typeof(SignalOverloadFlagParameterFactory))]
        SignalClipFlag = 3,
    }

    [InitialVersionFeature]
    public enum DigitalInputParameterId
    {
        [Factory(typeof(StringParameterFactory))]
        Name = 0,

        [Factory(typeof(StringParameterFactory))]
        [ReadOnly(true)]
        Label = 1,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.DigitalInputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 2,

        [Factory(typeof(LocalOwnershipStateDeviceParameter.Factory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnership = 3,
    }

    [InitialVersionFeature]
    public enum DigitalOutputParameterId
    {
        [Factory(typeof(StringParameterFactory))]
        Name = 0,

        [Factory(typeof(StringParameterFactory))]
        [ReadOnly(true)]
        Label = 1,

        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.DigitalOutputMute)]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 2,
    }

    /// <summary>
    /// Switches an AES input pair onto the network in place of the last analogue inputs; owned with
    /// the device, as it has no ownership domain of its own.
    /// </summary>
    [InitialVersionFeature]
    public enum ChannelSwitchInputParameterId
    {
        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.DigitalInputEnable)]
        [SubjectToOwnership]
        [Snapshotted]
        Enable = 0,
    }

    /// <summary>
    /// The second Dante module, whose sample rate converter can be switched in; owned with the device,
    /// as it has no ownership domain of its own.
    /// </summary>
    [InitialVersionFeature]
    public enum DanteModuleWithSrcParameterId
    {
        [Factory(typeof(SwitchParameterFactory))]
        [WelveZo.ParameterId(WelveZo.ParameterId.DeviceSrc)]
        [SubjectToOwnership]
        [Snapshotted]
        SrcEnabled = 0,
    }
}
