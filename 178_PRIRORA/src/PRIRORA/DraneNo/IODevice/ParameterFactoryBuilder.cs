/*
 * Registers the full set of parameter factories with the shared ParameterFactoryRepository when
 * this bootstrap component is constructed. The export and shared creation policy let the
 * composition container discover it as an IServerBootstrapComponent and create one instance per
 * container. Every extra construction repeats the registration call.
 */
using System.ComponentModel.Composition;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DraneNo.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IServerBootstrapComponent))]
    public class ParameterFactoryBuilder : ServerBootstrapComponent
    {
        public ParameterFactoryBuilder()
        {
            // The list covers generic value parameters, their serial variants, device-specific
            // parameters and the ownership controls. Only OwnerNameDeviceParameter's factory takes
            // a dependency: a new OwnershipResolver.
            ParameterFactoryRepository.Instance.RegisterParameterFactories
            (
                new ComparisonParameterFactory(),
                new CompensatedGainParameterFactory(),
                new CompensatingTrimGainParameterFactory(),
                new GainParameterFactory(),
                new IntParameterFactory(),
                new LogicalOrParameterFactory(),
                new MeterSlotParameterFactory(),
                new MultiSwitchStateParameterFactory(),
                new SignalOverloadFlagParameterFactory(),
                new StringParameterFactory(),
                new SwitchParameterFactory(),
                new SwitchWithMomentaryParameterFactory(),
                new BoolSerialParameterFactory(),
                new StringSerialParameterFactory(),
                new IntSerialParameterFactory(),
                new GainSerialParameterFactory(),
                new EventCountDeviceParameter.Factory(),
                new LatchingFlagDeviceParameter.Factory(),
                new LedColourDeviceParameter.Factory(),
                new AnalogueInputModeDeviceParameter.ParameterFactory(),
                new ColourDeviceParameter.ParameterFactory(),
                new ResetDeviceMacroDeviceParameter.Factory(),
                new ResetLabelMacroDeviceParameter.Factory(),
                new LocalOwnershipStateDeviceParameter.Factory(),
                new OwnAllUnownedDomainsDeviceParameter.Factory(),
                new OwnerNameDeviceParameter.Factory(new OwnershipResolver()),
                new OwnOrTakeAllDomainsDeviceParameter.Factory(),
                new ReleaseAllOwnedDomainsDeviceParameter.Factory()
            );
        }
    }
}
