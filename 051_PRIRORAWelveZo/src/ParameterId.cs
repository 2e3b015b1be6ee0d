using System;
using System.ComponentModel;


using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Enumerates the parameter IDs defined by the protocol.
    /// </summary>
    [OriginalFeature]
    public enum ParameterId
    {
        /// <summary>
        /// Bulk status
        /// </summary>
        [Description("Bulk status")]
        BulkStatus = 0,

        /// <summary>
        /// No specific parameter: a request for every parameter, which is the bulk status.
        /// </summary>
        [Description("Bulk status")]
        NoParameterId = BulkStatus,

        /// <summary>
        ///     Data signal clip status for an analogue input channel.
        /// </summary>
        [Description("ADC signal clip")]
        [PerChannel, Type(typeof (Boolean))]
        AdcClip = 1,

        /// <summary>
        ///     Channel label's colour.
        /// </summary>
        [Description("Channel colour")]
        [PerChannel, Type(typeof (Colour))]
        ChannelColour = 2,

        /// <summary>
        ///     General Purpose Input state.
        /// </summary>
        [Description("GPI state")]
        [PerChannel, Type(typeof (Boolean))]
        GpiState = 4,

        /// <summary>
        ///     General Purpose Output state.
        /// </summary>
        [Description("GPO state")]
        [PerChannel, Resettable, BypassBuffering, Type(typeof (Boolean))] GpoState = 5,

        /// <summary>
        ///     Automatically controls hardware GPIO lock based on input volume.
        /// </summary>
        /// <seealso cref="ChannelLock"/>
        [DeprecatedInVersionOne]
        [Description("GPIO lock")]
        [Type(typeof (Boolean))]
        GpioLock = 6,

        /// <summary>
        ///     Input mode.
        /// </summary>
        [PerChannel, Type(typeof (AnalogueInputMode)), Resettable]
        [Description("Analogue input mode")]
        AnalogueInputMode = 7,

        /// <summary>
        ///     Microphone input gain.
        /// </summary>
        [Description("Mic gain")]
        [Type(typeof (float))]
        [WorkCost(100)]
        [PerChannel, Resettable]
        [Dependency(OperatingLevel)]
        [Dependency(PadState)]
        [Dependency(AutoPadEnable)]
        MicGain = 8,

        /// <summary>
        ///     Line input gain.
        /// </summary>
        [Description("Line gain")]
        [Type(typeof (float))]
        [WorkCost(100)]
        [PerChannel, Resettable]
        [Dependency(OperatingLevel)]
        LineGain = 9,

        /// <summary>
        ///     Phantom power state.
        /// </summary>
        [Description("Phantom power")]
        [PerChannel, Resettable]
        [WorkCost(75)]
        [Type(typeof (Boolean))]
        PhantomPowerState = 10,

        /// <summary>
        ///     Pad state.
        /// </summary>
        [PerChannel, Resettable]
        [WorkCost(110)]
        [Type(typeof(Boolean))]
        [Description("Pad")]
        PadState = 11,

        /// <summary>
        ///     Input limiter enable.
        /// </summary>
        [Description("Limiter enable")]
        [Type(typeof (Boolean))]
        [PerChannel, Resettable]
        LimiterEnable = 12,

        /// <summary>
        ///     Input limiter state.
        /// </summary>
        [Description("Limiter active")]
        [Type(typeof (Boolean))]
        [PerChannel]
        LimiterActive = 13,

        /// <summary>
        ///     Operating level.
        /// </summary>
        [Description("Operating level")]
        [Type(typeof (Int32))]
        [WorkCost(100)]
        OperatingLevel = 14,

        /// <summary>
        ///     Input attention state.
        /// </summary>
        [PerChannel, Resettable]
        [WorkCost(25)]
        [Type(typeof (Boolean))]
        [Description("Input attention")]
        InputAttention = 15,

        /// <summary>
        ///     Output attention.
        /// </summary>
        [Description("Output attention")]
        [Type(typeof (Boolean))]
        [PerChannel, Resettable]
        OutputAttention = 16,

        /// <summary>
        ///     Locks/Unlocks hardware GPIO based on the external lock control.
        /// </summary>
        /// <seealso cref="GpioLock"/>
        [DeprecatedInVersionOne]
        [Description("Channel lock")]
        [PerChannel]
        [Type(typeof (Boolean))]
        ChannelLock = 17,

        /// <summary>
        ///     If true, the device is protected against changes made by a control interface.
        /// </summary>
        [Type(typeof (Boolean))]
        [Description("Device protected")]
        DeviceProtect = 18,

        /// <summary>
        ///     Automatic pad enable if required for phantom voltage.
        /// </summary>
        [Description("Automatic pad enable")]
        [Type(typeof(Boolean)), Resettable]
        AutoPadEnable = 19,

        /// <summary>
        ///     PSU status.
        /// </summary>
        [PerChannel]
        [Description("PSU status")]
        [Type(typeof(Boolean))]
        PsuStatus = 20,

        /// <summary>
        ///     Temperature.
        /// </summary>
        [Description("Temperature")]
        [PerChannel]
        [Type(typeof(Int32))]
        Temperature = 21,

        /// <summary>
        ///     Fan speed.
        /// </summary>
        [PerChannel]
        [Description("Fan speed")]
        [Type(typeof(UInt32))]
        FanSpeed = 22,

        /// <summary>
        ///     Fan status.
        /// </summary>
        [Description("Fan status")]
        [PerChannel]
        [Type(typeof(Boolean))]
        FanStatus = 23,

        /// <summary>
        ///     Input mute state.
        /// </summary>
        [Description("Input mute")]
        [PerChannel, Resettable]
        [WorkCost(25)]
        [Type(typeof (Boolean))]
        InputMute = 24,

        /// <summary>
        ///     Output mute state.
        /// </summary>
        [Description("Output mute")]
        [PerChannel, Resettable]
        [WorkCost(25)]
        [Type(typeof (Boolean))]
        OutputMute = 25,
        
        /// <summary>
        /// Audition state.
        /// </summary>
        [VersionOneFeature]
        [Description("Audition")]
        [PerChannel, Resettable]
        [Type(typeof(Boolean))]
        AuditionState = 26,

        /// <summary>
        /// The owner of a given domain.
        /// </summary>
        [VersionOneFeature]
        [Description("Owner")]
        [Type(typeof(Owner))]
        [DereferencedByOwnershipDomain]
        [WorkCost(125)]
        [Resettable]
        Owner = 27,

        /// <summary>
        /// The attention control has driven the input signal into compensated input as a result.
        /// </summary>
        [VersionOneFeature]
        [Description("Compensated input signal clip")]
        [PerChannel, Type(typeof (Boolean))]
        CompensatedInputClip = 28,

        /// <summary>
        ///     The password that unlocks a protected device (see <see cref="DeviceProtect"/>); a value requested
        ///     while the device was offline is never replayed.
        /// </summary>
        [Description("Device secure password")]
        [Type(typeof(byte[]))]
        DeviceSecurePassword = 29,

        /// <summary>
        /// Raw serial data.
        /// </summary>
        [Description("Serial data")]
        [Type(typeof(byte[]))]
        [BypassBuffering, StatelessStream]
        SerialData = 32,

        /// <summary>
        /// Microphone compensation gain.
        /// </summary>
        [VersionOneFeature]
        [PerChannel, Resettable]
        [Description("Mic compensation")]
        [Type(typeof(float))]
        [WorkCost(100)]
        [Dependency(OperatingLevel)]
        [Dependency(PadState)]
        [Dependency(AutoPadEnable)]
        MicCompensation = 33,

        /// <summary>
        /// Microphone trim.
        /// </summary>
        [VersionOneFeature]
        [PerChannel]
        [Description("Mic trim")]
        [Type(typeof(float))]
        MicTrim = 34,

        /// <summary>
        /// Line compensation gain.
        /// </summary>
        [VersionOneFeature]
        [PerChannel, Resettable]
        [Description("Line compensation")]
        [Type(typeof(float))]
        [WorkCost(100)]
        [Dependency(OperatingLevel)]
        LineCompensation = 35,

        /// <summary>
        /// Line input trim.
        /// </summary>
        [VersionOneFeature]
        [PerChannel]
        [Description("Line trim")]
        [Type(typeof (float))]
        LineTrim = 36,

        /// <summary>
        ///     Digital Input mute state.
        /// </summary>
        [Description("Digital Input mute")]
        [PerChannel, Resettable]
        [WorkCost(25)]
        [VersionOneDotOneFeature]
        [Type(typeof (Boolean))]
        DigitalInputMute = 37,

        /// <summary>
        ///     Digital Output mute state.
        /// </summary>
        [Description("Digital Output mute")]
        [PerChannel, Resettable]
        [WorkCost(25)]
        [VersionOneDotOneFeature]
        [Type(typeof(Boolean))]
        DigitalOutputMute = 38,

        /// <summary>
        /// Input SRC enable state.
        /// </summary>
        [VersionOneDotOneFeature]
        [PerChannel, Resettable]
        [Description("Input SRC")]
        [Type(typeof(Boolean))]
        InputSrc = 39,

        /// <summary>
        /// Output SRC enable state.
        /// </summary>
        [VersionOneDotOneFeature]
        [PerChannel, Resettable]
        [Description("Output SRC")]
        [Type(typeof(Boolean))]
        OutputSrc = 40,

        /// <summary>
        /// Device SRC enable state.
        /// </summary>
        [VersionOneDotOneFeature]
        [PerChannel]
        [Description("Device SRC")]
        [Type(typeof(Boolean))]
        DeviceSrc = 41,

        /// <summary>
        /// Input SRC clock source (0=Internal, 1=External).
        /// </summary>
        [VersionOneDotOneFeature]
        [PerChannel, Resettable]
        [Description("Input SRC Clock Source")]
        [Type(typeof(Boolean))]
        InputSrcClockSource = 42,

        /// <summary>
        /// Digital Input enable state.
        /// </summary>
        [VersionOneDotOneFeature]
        [WorkCost(100)]
        [Description("Digital Input Enable")]
        [PerChannel, Resettable]
        [Type(typeof(Boolean))]
        DigitalInputEnable = 44,
        
        /// <summary>
        /// Network Switch Link Enable
        /// </summary>
        [VersionOneDotOneFeature]
        [Description("Network Switch Link Enable")]
        [Type(typeof(Boolean))]
        NetworkSwitchLinkEnable = 47,

        /// <summary>
        /// Brooklyn Fitted
        /// </summary>
        [VersionOneDotOneFeature]
        [Description("Brooklyn Fitted")]
        [PerChannel]
        [Type(typeof(Boolean))]
        BrooklynFitted = 48,

        /// <summary>
        /// GPIO Fitted
        /// </summary>
        [VersionOneDotTwoFeature]
        [Description("GPIO Fitted")]
        [Type(typeof(Boolean))]
        GpioFitted = 49,

        /// <summary>
        /// A counter, indicating that an event has occurred.
        /// Every random event (including device reset) causes this counter to trigger.
        /// </summary>
        [VersionOneDotThreeFeature]
        [Description("Event Count")]
        [PerChannel]
        [Type(typeof(UInt32))]
        EventCount = 50,

    }
}
