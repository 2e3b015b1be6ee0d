using System;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using System.ComponentModel;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Enum for the parameters of a <see cref="DanteStageBox"/>
    /// </summary>
    [OriginalStageBoxFeature]
    public enum AnalogueOutputParameterId
    {
        /// <summary>
        /// The analogue output's name
        /// </summary>
        Name,

        /// <summary>
        /// Basic parameter 
        /// </summary>
        [ReadOnly(true)] Label,

        /// <summary>
        /// This name is read by the stage box for the output gain pad name. For some reason this property has had to be hidden after many iterations of release. - never displayed on BL
        /// </summary>
        [ReadOnly(true)] ResetLabel,

        /// <summary>
        /// Level of the signal (float)
        /// </summary>
        Level,

        /// <summary>
        /// Indicates whether the signal is clipping
        /// </summary>
        SignalClipFlag,

        /// <summary>
        /// Displays the attention LED, colour is set to parameter value
        /// </summary>
        [ParameterId(ParameterId.OutputAttention)]
        [Colour(LedColourType.Dim)]
        Attention,

        /// <summary>
        /// Muted state (bool)
        /// </summary>
        [Snapshotted]
        [Colour(LedColourType.Bright)]
        [ParameterId(ParameterId.OutputMute)]
        Mute,
    }
}
