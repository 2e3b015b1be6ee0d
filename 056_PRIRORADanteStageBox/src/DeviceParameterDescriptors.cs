using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using System;
using System.ComponentModel;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Enum for the parameters of a <see cref="DanteStageBox"/>
    /// </summary>
    [OriginalStageBoxFeature]
    public enum DeviceParameterId
    {
        /// <summary>
        /// Operating level of the device 
        /// </summary>
        [Snapshotted]
        [OperatingLevels]
        [ParameterId(ParameterId.OperatingLevel)]
        [SubjectToOwnership]
        OperatingLevel,

        /// <summary>
        /// Auto pad enable for the whole device
        /// </summary>
        [Snapshotted]
        [SubjectToOwnership]
        [ParameterId(ParameterId.AutoPadEnable)]
        AutoPadEnable,

        /// <summary>
        /// Used to determine whether any input signals are clipping
        /// </summary>
	    [ReadOnly(true)]
        AnySignalClipped,

        /// <summary>
        /// Pressing this switch macro will clear all attention LEDs on the module and set the local owner as none
        /// </summary>
        [SwitchMacro(false)]
        AttentionClearAll,

        /// <summary>
        /// Used to determine whether any channels have attention LEDs engaged
        /// </summary>
        [ReadOnly(true)]
        AnyAttentionEngaged,

        /// <summary>
        /// Display the owner name for all channels (optional feature)
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [VersionOneStageBoxFeature]
        OwnerName,
	    
        /// <summary>
        /// Local ownership status (optional feature)
        /// </summary>
        [ProvidesLocalOwnershipState]
        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.Owner)]
        [Snapshotted]
        LocalOwnership,
        
        /// <summary>
        /// Own all channels on the module which are not owned (optional feature)
        /// </summary>
        [VersionOneStageBoxFeature]
        [ChannelOwnershipMacro]
        OwnAllUnownedChannels,
        
        /// <summary>
        /// Own or take all channels off states on the module (optional feature)
        /// </summary>
        [VersionOneStageBoxFeature]
        [ChannelOwnershipMacro]
        OwnOrTakeAllChannels,
        
        /// <summary>
        /// Release all channels this surface owns (optional feature)
        /// </summary>
        [VersionOneStageBoxFeature] 
        [ChannelOwnershipMacro]
        ReleaseAllOwnedChannels,
        
        /// <summary>
        /// Reset all gain compensation (optional feature)
        /// </summary>
        [VersionOneStageBoxFeature]
        [SwitchMacro(true)]
        ResetAllGainCompensation,
        
        /// <summary>
        /// Recalibrate the module (optional feature)
        /// </summary>
        [VersionOneStageBoxFeature]
        [SwitchMacro(true)]
        RecalibrateAll,
        
        /// <summary>
        /// Own all GPO outputs that are unowned (optional feature)
        /// </summary>
        [VersionOnePointOneStageBoxFeature]
        [GpoOwnershipMacro]
        OwnAllUnownedGpos,
        
        /// <summary>
        /// Own or take all GPO outputs (optional feature)
        /// </summary>
        [VersionOnePointOneStageBoxFeature]
        [GpoOwnershipMacro]
        OwnOrTakeAllGpos,
        
        /// <summary>
        /// Release all owned GPO outputs (optional feature)
        /// </summary>
        [VersionOnePointOneStageBoxFeature]
        [GpoOwnershipMacro]
        ReleaseAllOwnedGpos,
        
        /// <summary>
        /// Device protect state
        /// </summary>
        [ReadOnly(true)]
        [ParameterId(ParameterId.DeviceProtect)]
        DeviceProtect,
        
        /// <summary>
        /// Device reset function
        /// </summary>
        [SubjectToOwnership]
        DeviceReset,
    }
    
    /// <summary>
    /// The parameter Ids for Compensated devices.
    /// </summary>
    [VersionOneStageBoxFeature]
    public enum CompensatedDeviceParameterId
    {
        /// <summary>
        /// <see cref="DeviceParameterId.OperatingLevel"/>
        /// </summary>
        [ParameterId(ParameterId.OperatingLevel)]
        [ReadOnly(true)]
        [OperatingLevels]
        OperatingLevel = 0,

        /// <summary>
        /// <see cref="DeviceParameterId.AutoPadEnable"/>
        /// </summary>
        [ParameterId(ParameterId.AutoPadEnable)]
        [ReadOnly(true)]
        AutoPadEnable = 1,
        
        /// <summary>
        /// Used to determine whether any input signals are clipping
        /// </summary>
        [ReadOnly(true)]
        AnySignalClipped = 2,
        
        /// <summary>
        /// Used to determine whether any input channels have attention LEDs engaged
        /// </summary>
        [ReadOnly(true)]
        AnyAttentionEngaged = 3,
        
        /// <summary>
        /// The owner name for all channels
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 4,
	    
        /// <summary>
        /// Local ownership status
        /// </summary>
        [ProvidesLocalOwnershipState]
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        LocalOwnership = 5,
        
        /// <summary>
        /// Device protect state
        /// </summary>
        [ReadOnly(true)]
        [ParameterId(ParameterId.DeviceProtect)]
        DeviceProtect = 6,
    }
}
