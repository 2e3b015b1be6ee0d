using PRIRORA.IONet.GenericControl.Annotations;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastAudioServer.IO
{
    /// <summary>
    /// The members keep their declared order. Inserting or reordering them shifts the values of
    /// every later member.
    /// </summary>
    public enum NetIoMicAmpParameterControllerId
    {
        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Pad,
        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Attention,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        AttentionClearAll,

        /// <summary>
        /// Channel Gain, 0.1dBu
        /// </summary>
        [DisplayAs(DisplayAs.Level)]
        MicGain,

        /// <summary>
        /// Shown as a level, like MicGain, the gain it compensates.
        /// </summary>
        [DisplayAs(DisplayAs.Level)]
        MicGainCompensationPoint,

        [DisplayAs(DisplayAs.Level)]
        MicGainCompensatingTrim,

        [DisplayAs(DisplayAs.Simple)]
        ResetMicGainCompensation,

        /// <summary>
        /// Channel Gain, 0.1dBu
        /// </summary>
        [DisplayAs(DisplayAs.Level)]
        LineGain,

        [DisplayAs(DisplayAs.Level)]
        LineGainCompensationPoint,

        [DisplayAs(DisplayAs.Level)]
        LineGainCompensatingTrim,

        [DisplayAs(DisplayAs.Simple)]
        ResetLineGainCompensation,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Mode,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Mute,
        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        LimiterIn,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Lock,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        PhantomPower,

        /// <summary>
        /// Micamp IO. On (1), Off (0)
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        Audition,

        /// <summary>
        /// The name of the client that owns the channel, shown as text.
        /// </summary>
        [DisplayAs(DisplayAs.String)]
        OwnerName,

        /// <summary>
        /// Local ownership of a channel. Value Local(1), and Remote(0)
        /// Remote ownership means that channel is owned by an other client
        /// Local ownership could be the one of that client or another clients but connected to this client
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        LocalOwnership,

        /// <summary>
        /// Shown as a string rather than a simple on/off value.
        /// </summary>
        [DisplayAs(DisplayAs.String)]
        LocalOwnershipAction,

        /// <summary>
        /// Analog microphone amplifier gain, 0.1dBu
        /// </summary>
        [DisplayAs(DisplayAs.Level)]
        Gain,

        /// <summary>
        /// Shown as a level, like Gain, the gain it compensates.
        /// </summary>
        [DisplayAs(DisplayAs.Level)]
        GainCompensationPoint,

        [DisplayAs(DisplayAs.Level)]
        GainCompensatingTrim,

        [DisplayAs(DisplayAs.Simple)]
        ResetGainCompensation,

        /// <summary>
        /// Simple
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        NudgeDecrementGainCompensationPoint,

        /// <summary>
        /// Simple
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        NudgeIncrementGainCompensationPoint,

        /// <summary>
        /// Uncompensated and compensated clip flags are separate, so each signal path reports
        /// clipping on its own.
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        UncompensatedSignalClipFlag,

        [DisplayAs(DisplayAs.Simple)]
        CompensatedSignalClipFlag,

        [DisplayAs(DisplayAs.Simple)]
        LedStatusGainCompensatingTrim,

        /// <summary>
        /// Simple
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        MomentaryAudition,

        /// <summary>
        /// 16 Bit
        /// </summary>
        [DisplayAs(DisplayAs.Spinner)]
        PadAmount,

        /// <summary>
        /// Shown as a simple on/off value, unlike PadAmount, which uses a spinner.
        /// </summary>
        [DisplayAs(DisplayAs.Simple)]
        AutoPadEngage,

        /// <summary>
        /// Number of Bars with State
        /// 0 no bar
        /// 1 1 bar
        /// 2 2 bars
        /// 3 3 bars off
        /// 4 3 bars on
        /// 5 4 bars off
        /// 6 4 bars on
        /// 7 error	Filled Represents Green Solid? LEDs only
        /// 8 Red LED
        /// </summary>
        [DisplayAs(DisplayAs.Spinner)]
        RFPowerBars,

        /// <summary>
        /// Number of Bars with State
        /// 0 no bar
        /// 1 1 bar
        /// 2 2 bars
        /// 3 3 bars off
        /// 4 3 bars on
        /// 5 4 bars off
        /// 6 4 bars on
        /// 7 error	Filled Represents Green Solid? LEDs only
        /// 8 Red LED
        /// </summary>
        [DisplayAs(DisplayAs.Spinner)]
        BatteryBars,
    }
}
