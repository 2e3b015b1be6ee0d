using System;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.DraneNo.PriroraVendor.Annotations;

namespace PRIRORA.DanteStageBox
{
    /// <summary> 
    /// Enum for the parameters of a <see cref="DanteStageBox"/>
    /// </summary>
    [OriginalStageBoxFeature]
    public enum GpiInputParameterId
    {
        /// <summary>
        /// GPI input port state status (current state read from hardware) (byte)
        /// </summary>
        [ParameterId(ParameterId.GpiState)]
        [ReadOnly(true)]
        State
    }

    /// <summary>
    /// Enum for the parameters of a <see cref="DanteStageBox"/>
    /// </summary>
    [OriginalStageBoxFeature]
    public enum GpiOutputParameterId
    {
        /// <summary>
        /// GPI output state setting (byte)
        /// </summary>
        [ParameterId(ParameterId.GpoState)]
        [SubjectToOwnership]
        [Snapshotted]
        State,

        /// <summary>
        /// Owner Name (string)
        /// </summary>
        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName,
	    
        /// <summary>
        /// Local ownership status (bool)
        /// </summary>
        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.Owner)]
        [Snapshotted]
        [ProvidesLocalOwnershipState]
        LocalOwnership,
    }
}
