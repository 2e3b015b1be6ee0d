// The factories of the stage box's parameters: each parameter id of 056 names the factory that
// ParameterRangeBuilder builds its parameter with (ids left out are built by the channel from other
// parameters). The first commit's ids carry no factory, and the drivers' fields hold the parameters
// these build.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>Registers the stage box's parameter factory lookups when the server starts.</summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    public sealed class StageBoxParameterFactoryLookupBuilder : ServerBootstrapComponent
    {
        public StageBoxParameterFactoryLookupBuilder()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(
                new DeviceParameterFactoryLookup(),
                new CompensatedDeviceParameterFactoryLookup(),
                new AnalogueInputParameterFactoryLookup(),
                new CompensatedAnalogueInputParameterFactoryLookup(),
                new AnalogueOutputParameterFactoryLookup(),
                new GpiInputParameterFactoryLookup(),
                new GpiOutputParameterFactoryLookup(),
                new DiagnosticEventParameterFactoryLookup());
        }
    }

    internal sealed class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        private static readonly Dictionary<DeviceParameterId, Type> factories = new Dictionary<DeviceParameterId, Type>
        {
            { DeviceParameterId.OperatingLevel, typeof(IntParameterFactory) },
            { DeviceParameterId.AutoPadEnable, typeof(SwitchParameterFactory) },
            { DeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.AttentionClearAll, typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { DeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { DeviceParameterId.OwnAllUnownedChannels, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.OwnOrTakeAllChannels, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ReleaseAllOwnedChannels, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ResetAllGainCompensation, typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.RecalibrateAll, typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.OwnAllUnownedGpos, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.OwnOrTakeAllGpos, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ReleaseAllOwnedGpos, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory) },
            { DeviceParameterId.DeviceReset, typeof(ResetDeviceMacroDeviceParameter.Factory) },
        };

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class CompensatedDeviceParameterFactoryLookup : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> factories = new Dictionary<CompensatedDeviceParameterId, Type>
        {
            { CompensatedDeviceParameterId.OperatingLevel, typeof(IntParameterFactory) },
            { CompensatedDeviceParameterId.AutoPadEnable, typeof(SwitchParameterFactory) },
            { CompensatedDeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories => factories;
    }

    /// <summary>The resets of the gain compensation are built by the channel over the gain and its point.</summary>
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        private static readonly Dictionary<AnalogueInputParameterId, Type> factories = new Dictionary<AnalogueInputParameterId, Type>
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
            { AnalogueInputParameterId.AutoPadEnable, typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.LimiterIn, typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.LimiterActive, typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.Attention, typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.Audition, typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { AnalogueInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { AnalogueInputParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
            { AnalogueInputParameterId.MicGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
            { AnalogueInputParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
            { AnalogueInputParameterId.LineGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
            { AnalogueInputParameterId.UncompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
            { AnalogueInputParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
        };

        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class CompensatedAnalogueInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAudioInputChannelParameterId>
    {
        private static readonly Dictionary<CompensatedAudioInputChannelParameterId, Type> factories = new Dictionary<CompensatedAudioInputChannelParameterId, Type>
        {
            { CompensatedAudioInputChannelParameterId.Name, typeof(StringParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Label, typeof(StringParameterFactory) },
            { CompensatedAudioInputChannelParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.Level, typeof(MeterSlotParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Mute, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
            { CompensatedAudioInputChannelParameterId.MicGain, typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LineGain, typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.PhantomPower, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Pad, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.AutoPadEnable, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LimiterIn, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LimiterActive, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Attention, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.MicGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.LineGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory) },
        };

        protected override Dictionary<CompensatedAudioInputChannelParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        private static readonly Dictionary<AnalogueOutputParameterId, Type> factories = new Dictionary<AnalogueOutputParameterId, Type>
        {
            { AnalogueOutputParameterId.Name, typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.Label, typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
            { AnalogueOutputParameterId.Level, typeof(MeterSlotParameterFactory) },
            { AnalogueOutputParameterId.SignalClipFlag, typeof(SignalOverloadFlagParameterFactory) },
            { AnalogueOutputParameterId.Attention, typeof(SwitchParameterFactory) },
            { AnalogueOutputParameterId.Mute, typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class GpiInputParameterFactoryLookup : ParameterFactoryLookup<GpiInputParameterId>
    {
        private static readonly Dictionary<GpiInputParameterId, Type> factories = new Dictionary<GpiInputParameterId, Type>
        {
            { GpiInputParameterId.State, typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<GpiInputParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class GpiOutputParameterFactoryLookup : ParameterFactoryLookup<GpiOutputParameterId>
    {
        private static readonly Dictionary<GpiOutputParameterId, Type> factories = new Dictionary<GpiOutputParameterId, Type>
        {
            { GpiOutputParameterId.State, typeof(SwitchParameterFactory) },
            { GpiOutputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { GpiOutputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory) },
        };

        protected override Dictionary<GpiOutputParameterId, Type> ParameterFactories => factories;
    }

    internal sealed class DiagnosticEventParameterFactoryLookup : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        private static readonly Dictionary<DiagnosticEventParameterId, Type> factories = new Dictionary<DiagnosticEventParameterId, Type>
        {
            { DiagnosticEventParameterId.Count, typeof(EventCountDeviceParameter.Factory) },
        };

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories => factories;
    }
}
