using System;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using System.ComponentModel;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Enum for an <see cref="DanteStageBox"/> analogue input channel parameters
    /// </summary>
    [OriginalStageBoxFeature]
    public enum AnalogueInputParameterId
    {
        /// <summary>
        /// The analogue input's name
        /// </summary>
        Name,

        /// <summary>
        /// The analogue input's label
        /// </summary>
        [ReadOnly(true)]
        Label,

        /// <summary>
        /// Name to reset gain to on the stage box if compensation is engaged.
        /// This property trapped specifically until fixed
        /// </summary>
        [ReadOnly(true)]
        ResetLabel,

        /// <summary>
        /// Level of the signal (float)
        /// </summary>
        Level,

        /// <summary>
        /// Indicates whether the signal is clipping
        /// </summary>
        LevelClipFlag,

        /// <summary>
        /// Muted state (bool)
        /// </summary>
        [ParameterId(ParameterId.InputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        [Colour(LedColourType.Bright)]
        Mute,

        /// <summary>
        /// Mic or line mode state (bool)
        /// </summary>
        [ParameterId(ParameterId.AnalogueInputMode)]
        [SubjectToOwnership]
        [ReadOnlyDuringAudition]
        [Snapshotted]
        [ProvidesAnalogueInputMode]
        Mode,

        /// <summary>
        /// Mic gain level (float) ranging between -15 and +72dB,
        /// This property is only accessible when the device is in mic mode.
        /// </summary>
        [ParameterId(ParameterId.MicGain)]
        [SubjectToOwnership]
        [ReadOnlyDuringAudition]
        [Snapshotted]
        [Colour(LedColourType.Dim)]
        [MicGainRange]
        MicGain,

        /// <summary>
        /// Line gain level (float), ranging between -15 and +96dB,
        /// </summary>
        [ParameterId(ParameterId.LineGain)]
        [SubjectToOwnership]
        [Snapshotted]
        [LineGainRange]
        LineGain,

        /// <summary>
        /// Phantom power on or off
        /// </summary>
        [ParameterId(ParameterId.PhantomPowerState)]
        [SubjectToOwnership]
        [Snapshotted]
        [MicModeOnly]
        PhantomPower,

        /// <summary>
        /// Pad On or off
        /// This property is only accessible when the device is in mic mode.
        /// </summary>
        [ParameterId(ParameterId.PadState)]
        [SubjectToOwnership]
        [Snapshotted]
        [ReadOnlyDuringAudition]
        [ReadOnlyWhileAutoPadEngaged]
        [MicModeOnly]
        Pad,

        /// <summary>
        /// The value to take the gain down by when pad is engaged.
        /// This property has no external accessiblilty (there is no means to accept an external set), and will read either 0dB or -10dB.
        /// This property is only accessible when the device is in mic mode.
        /// </summary>
        [ReadOnly(true)]
        [MicModeOnly]
        [MicGainPadAmount]
        PadAmount,

        /// <summary>
        /// Whether the autopad is allowed to engage, i.e. it can be disengaged manually, but if the FC tells it to engage when this value is false
        /// it will not do so.
        /// Default value is true
        /// </summary>
        AutoPadEnable,
        
        /// <summary>
        /// Sidechain limiter in or not.
        /// </summary>
        [ParameterId(ParameterId.LimiterEnable)]
        [SubjectToOwnership]
        [Snapshotted]
        [VersionOneStageBoxFeature]
        LimiterIn,

        /// <summary>
        /// Whether the sidechain limiter is active.
        /// </summary>
        [ReadOnly(true)]
        [ParameterId(ParameterId.LimiterActive)]
        [VersionOneStageBoxFeature]
        LimiterActive,

        /// <summary>
        /// Displays the attention LED, colour is set to parameter value
        /// </summary>
        [ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Dim)]
        Attention,
        
        /// <summary>
        /// Puts the channel into audition mode
        /// This property is only accessible when the device is in mic mode.
        /// </summary>
        [ParameterId(ParameterId.AuditionState)]
        [SubjectToOwnership]
        [Colour(LedColourType.Dim)]
        [MicModeOnly]
        [ProvidesAuditionModeState]
        [VersionOneStageBoxFeature]
        Audition,

        /// <summary>
        /// Device owner name
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [VersionOneStageBoxFeature]
        OwnerName,

        /// <summary>
        /// Device local ownership status
        /// </summary>
        [ProvidesLocalOwnershipState]
        [ParameterId(ParameterId.Owner)]
        [Snapshotted]
        [ReadOnlyDuringAudition]
        [VersionOneStageBoxFeature]
        LocalOwnership,
        
        /// <summary>
        /// Microphone gain compensation position
        /// </summary>
        [ParameterId(ParameterId.MicCompensation)]
        [SubjectToOwnership]
        [MicGainCompensationRange]
        [VersionOneStageBoxFeature]
        [Snapshotted]
        MicGainCompensationPoint,
            
        /// <summary>
        /// Reset the mic gain compensation to the position it was in when the stage box sent an output level of 0dBu, mic gain 10dB
        /// </summary>
        [GainCompensationResetter(AnalogueInputParameterId.MicGain, AnalogueInputParameterId.MicGainCompensationPoint, gainBeforeCompensation: 10f)]
        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        ResetMicGainCompensation,
            
        /// <summary>
        /// If gain compensation is engaged, the extra trim applied above the operating level
        /// </summary>
        [ParameterId(ParameterId.MicTrim)]
        [GainCompensatingTrimRange]
        [GainCompensationNullOffset(10f)]
        [ReadOnly(true)]
        [VersionOneStageBoxFeature]
        MicGainCompensatingTrim,

        /// <summary>
        /// Line gain compensation position
        /// </summary>
        [ParameterId(ParameterId.LineCompensation)]
        [SubjectToOwnership]
        [LineGainRange]
        [VersionOneStageBoxFeature]
        [Snapshotted]
        LineGainCompensationPoint,
            
        /// <summary>
        /// If gain compensation is engaged, the extra trim applied above the operating level
        /// </summary>
        [ParameterId(ParameterId.LineTrim)]
        [GainCompensatingTrimRange]
        [ReadOnly(true)]
        [VersionOneStageBoxFeature]
        LineGainCompensatingTrim,

        /// <summary>
        /// Reset the line gain compensation to the position it was in when the stage box sent an output level of 0dBu, line gain 0dB
        /// </summary>
        [GainCompensationResetter(AnalogueInputParameterId.LineGain, AnalogueInputParameterId.LineGainCompensationPoint, gainBeforeCompensation: 0f)]
        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        ResetLineGainCompensation,

        /// <summary>
        /// Indicates whether the uncompensated signal before the gain compensation is clipping
        /// </summary>
        [ParameterId(ParameterId.AdcClip)]
        [VersionOnePointOneStageBoxFeature]
        UncompensatedSignalClipFlag,

        /// <summary>
        /// Indicates whether the compensated signal is clipping.
        /// </summary>
        [ParameterId(ParameterId.CompensatedInputClip)]
        [VersionOnePointOneStageBoxFeature]
        CompensatedSignalClipFlag,
    }
    
    /// <summary>
    /// Parameters for an analogue input channel of a compensated device
    /// </summary>
    [VersionOneStageBoxFeature]
    public enum CompensatedAudioInputChannelParameterId
    {
        /// <summary>
        /// <see cref="AnalogueInputParameterId.Name"/>
        /// </summary>
        Name = 0,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.Label"/>
        /// </summary>
        [ReadOnly(true)]
        Label,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.ResetLabel"/>
        /// </summary>
        [ReadOnly(true)]
        ResetLabel,

        /// <summary>
        /// Level of the signal (float)
        /// </summary>
        Level,

        /// <summary>
        /// Indicates whether the signal is clipping
        /// </summary>
        LevelClipFlag,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.Mute"/>
        /// </summary>
        [ParameterId(ParameterId.InputMute)]
        [ReadOnly(true)]
        [Colour(LedColourType.Bright)]
        Mute,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.Mode"/>
        /// </summary>
        [ParameterId(ParameterId.AnalogueInputMode)]
        [ReadOnly(true)]
        Mode,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.MicGain"/>
        /// </summary>
        [ParameterId(ParameterId.MicGain)]
        [ReadOnly(true)]
        [Colour(LedColourType.Dim)]
        [MicGainRange]
        MicGain,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.LineGain"/>
        /// </summary>
        [ParameterId(ParameterId.LineGain)]
        [ReadOnly(true)]
        [LineGainRange]
        LineGain,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.PhantomPower"/>
        /// </summary>
        [ParameterId(ParameterId.PhantomPowerState)]
        [ReadOnly(true)]
        PhantomPower,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.Pad"/>
        /// </summary>
        [ParameterId(ParameterId.PadState)]
        [ReadOnly(true)]
        Pad,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.AutoPadEnable"/>
        /// </summary>
        AutoPadEnable,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.LimiterIn"/>
        /// </summary>
        [ParameterId(ParameterId.LimiterEnable)]
        [ReadOnly(true)]
        LimiterIn,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.LimiterActive"/>
        /// </summary>
        [ParameterId(ParameterId.LimiterActive)]
        [ReadOnly(true)]
        LimiterActive,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.Attention"/>
        /// </summary>
        [ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Dim)]
        [ReadOnly(true)]
        Attention,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.OwnerName"/>
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.LocalOwnership"/>
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        LocalOwnership,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.MicGainCompensationPoint"/>
        /// </summary>
        [ParameterId(ParameterId.MicCompensation)]
        [MicGainCompensationRange]
        [ReadOnly(true)]
        MicGainCompensationPoint,
            
        /// <summary>
        /// <see cref="AnalogueInputParameterId.MicGainCompensatingTrim"/>
        /// </summary>
        [ParameterId(ParameterId.MicTrim)]
        [GainCompensatingTrimRange]
        [ReadOnly(true)]
        MicGainCompensatingTrim,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.LineGainCompensationPoint"/>
        /// </summary>
        [ParameterId(ParameterId.LineCompensation)]
        [LineGainRange]
        [ReadOnly(true)]
        LineGainCompensationPoint,
            
        /// <summary>
        /// <see cref="AnalogueInputParameterId.LineGainCompensatingTrim"/>
        /// </summary>
        [ParameterId(ParameterId.LineTrim)]
        [GainCompensatingTrimRange]
        [ReadOnly(true)]
        LineGainCompensatingTrim,

        /// <summary>
        /// <see cref="AnalogueInputParameterId.CompensatedSignalClipFlag"/>
        /// </summary>
        [ParameterId(ParameterId.CompensatedInputClip)]
        [VersionOnePointOneStageBoxFeature]
        CompensatedSignalClipFlag,
    }
}
