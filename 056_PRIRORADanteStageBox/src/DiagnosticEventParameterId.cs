using System;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using System.ComponentModel;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Enum for the diagnostic event parameters of a <see cref="DanteStageBox"/>
    /// </summary>
    [VersionTwoPointZeroStageBoxFeature]
    public enum DiagnosticEventParameterId
    {
        /// <summary>
        /// Count.
        /// </summary>
        [ReadOnly(true)]
        [ParameterId(ParameterId.EventCount)]
        Count,
    }
}
