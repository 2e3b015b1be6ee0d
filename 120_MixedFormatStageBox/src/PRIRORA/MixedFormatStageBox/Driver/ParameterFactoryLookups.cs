using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// The factories that build the mixed-format stage boxes' parameters (<see cref="ParameterRangeBuilder"/>),
    /// one lookup per parameter id enum; <see cref="DriverComposer"/> registers them.
    /// </summary>
    internal static class ParameterFactoryLookups
    {
        public static ParameterFactoryLookup[] All => new ParameterFactoryLookup[]
        {
            new Lookup<DeviceParameterId>(new Dictionary<DeviceParameterId, Type>
            {
                { DeviceParameterId.OperatingLevel, typeof(IntParameterFactory) },
                { DeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { DeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { DeviceParameterId.OwnAllUnownedChannels, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnOrTakeAllChannels, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.ReleaseAllOwnedChannels, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnAllUnownedGpos, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnOrTakeAllGpos, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.ReleaseAllOwnedGpos, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory) },
                { DeviceParameterId.DeviceReset, typeof(ResetDeviceMacroDeviceParameter.Factory) },
            }),
            new Lookup<AnalogueInputParameterId>(new Dictionary<AnalogueInputParameterId, Type>
            {
                { AnalogueInputParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.Label, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputParameterId.Level, typeof(MeterSlotParameterFactory) },
                { AnalogueInputParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputParameterId.SignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
            }),
            new Lookup<AnalogueInputWithMicParameterId>(new Dictionary<AnalogueInputWithMicParameterId, Type>
            {
                { AnalogueInputWithMicParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueInputWithMicParameterId.Label, typeof(StringParameterFactory) },
                { AnalogueInputWithMicParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.Level, typeof(MeterSlotParameterFactory) },
                { AnalogueInputWithMicParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputWithMicParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { AnalogueInputWithMicParameterId.MicGain, typeof(GainParameterFactory) },
                { AnalogueInputWithMicParameterId.PhantomPower, typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.Pad, typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.PadAmount, typeof(IntParameterFactory) },
                { AnalogueInputWithMicParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.SignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
            }),
            new Lookup<AnalogueInputWithLineGainParameterId>(new Dictionary<AnalogueInputWithLineGainParameterId, Type>
            {
                { AnalogueInputWithLineGainParameterId.Name, typeof(StringParameterFactory) },
                { AnalogueInputWithLineGainParameterId.Label, typeof(StringParameterFactory) },
                { AnalogueInputWithLineGainParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.Level, typeof(MeterSlotParameterFactory) },
                { AnalogueInputWithLineGainParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputWithLineGainParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputWithLineGainParameterId.LineGain, typeof(GainParameterFactory) },
                { AnalogueInputWithLineGainParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.SignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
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
            new Lookup<DigitalInputPairParameterId>(new Dictionary<DigitalInputPairParameterId, Type>
            {
                { DigitalInputPairParameterId.SrcInput, typeof(SwitchParameterFactory) },
            }),
            new Lookup<GpioInputParameterId>(new Dictionary<GpioInputParameterId, Type>
            {
                { GpioInputParameterId.State, typeof(SwitchParameterFactory) },
            }),
            new Lookup<GpioOutputParameterId>(new Dictionary<GpioOutputParameterId, Type>
            {
                { GpioOutputParameterId.State, typeof(SwitchParameterFactory) },
                { GpioOutputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { GpioOutputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            }),
            new Lookup<GpioOutputWithoutOwnershipParameterId>(new Dictionary<GpioOutputWithoutOwnershipParameterId, Type>
            {
                { GpioOutputWithoutOwnershipParameterId.State, typeof(SwitchParameterFactory) },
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
