using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// The factories that build the SB 32.24's parameters (<see cref="ParameterRangeBuilder"/>), one lookup
    /// per parameter id enum. An id with no factory here is built by its driver from other parameters.
    /// </summary>
    internal static class ParameterFactoryLookups
    {
        public static ParameterFactoryLookup[] All => new ParameterFactoryLookup[]
        {
            new Lookup<DeviceParameterId>(new Dictionary<DeviceParameterId, Type>
            {
                { DeviceParameterId.OperatingLevel, typeof(IntParameterFactory) },
                { DeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.AttentionClearAll, typeof(MultiSwitchStateParameterFactory) },
                { DeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { DeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { DeviceParameterId.OwnAllUnownedChannels, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnOrTakeAllChannels, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.ReleaseAllOwnedChannels, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                // True while the Dante side offers fewer transmit channels than the box has inputs.
                { DeviceParameterId.ChannelSwitchesEnabled, typeof(ComparisonParameterFactory) },
                { DeviceParameterId.RecalibrateAll, typeof(MultiSwitchStateParameterFactory) },
                { DeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory) },
                { DeviceParameterId.DeviceReset, typeof(ResetDeviceMacroDeviceParameter.Factory) },
            }),
            new Lookup<CompensatedDeviceParameterId>(new Dictionary<CompensatedDeviceParameterId, Type>
            {
                { CompensatedDeviceParameterId.OperatingLevel, typeof(IntParameterFactory) },
                { CompensatedDeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory) },
            }),
            new Lookup<AnalogueInputParameterId>(new Dictionary<AnalogueInputParameterId, Type>
            {
                { AnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.Label, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { AnalogueInputParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { AnalogueInputParameterId.MicGain, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.LineGain, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.PhantomPower, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Pad, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.PadAmount, typeof(IntParameterFactory) },
                { AnalogueInputParameterId.Attention, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.MicGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.LineGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.UncompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
                { AnalogueInputParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
            }),
            new Lookup<CompensatedAnalogueInputParameterId>(new Dictionary<CompensatedAnalogueInputParameterId, Type>
            {
                { CompensatedAnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.Label, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { CompensatedAnalogueInputParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { CompensatedAnalogueInputParameterId.MicGain, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.LineGain, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.PhantomPower, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Pad, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Attention, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.MicGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.LineGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
            }),
            new Lookup<AnalogueOutputParameterId>(new Dictionary<AnalogueOutputParameterId, Type>
            {
                { AnalogueOutputParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.Label, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueOutputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { AnalogueOutputParameterId.SignalClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueOutputParameterId.Mute, typeof(SwitchParameterFactory) },
            }),
            new Lookup<DigitalInputParameterId>(new Dictionary<DigitalInputParameterId, Type>
            {
                { DigitalInputParameterId.Name, typeof(StringParameterFactory) },
                { DigitalInputParameterId.Label, typeof(StringParameterFactory) },
                { DigitalInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { DigitalInputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { DigitalInputParameterId.SignalClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { DigitalInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { DigitalInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { DigitalInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            }),
            new Lookup<DigitalOutputParameterId>(new Dictionary<DigitalOutputParameterId, Type>
            {
                { DigitalOutputParameterId.Name, typeof(StringParameterFactory) },
                { DigitalOutputParameterId.Label, typeof(StringParameterFactory) },
                { DigitalOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { DigitalOutputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { DigitalOutputParameterId.SignalClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { DigitalOutputParameterId.Mute, typeof(SwitchParameterFactory) },
            }),
            new Lookup<ChannelSwitchInputParameterId>(new Dictionary<ChannelSwitchInputParameterId, Type>
            {
                { ChannelSwitchInputParameterId.Enable, typeof(SwitchParameterFactory) },
                { ChannelSwitchInputParameterId.SrcInput, typeof(SwitchParameterFactory) },
            }),
            new Lookup<DanteModuleParameterId>(new Dictionary<DanteModuleParameterId, Type>
            {
                { DanteModuleParameterId.Fitted, typeof(SwitchParameterFactory) },
            }),
            new Lookup<DanteModuleWithSrcParameterId>(new Dictionary<DanteModuleWithSrcParameterId, Type>
            {
                { DanteModuleWithSrcParameterId.Fitted, typeof(SwitchParameterFactory) },
                { DanteModuleWithSrcParameterId.SrcEnabled, typeof(SwitchParameterFactory) },
            }),
        };

        private sealed class Lookup<TParameterId> : ParameterFactoryLookup<TParameterId> where TParameterId : struct
        {
            private readonly Dictionary<TParameterId, Type> factories;

            public Lookup(Dictionary<TParameterId, Type> factories)
            {
                this.factories = factories;
            }

            protected override Dictionary<TParameterId, Type> ParameterFactories => factories;
        }
    }
}
