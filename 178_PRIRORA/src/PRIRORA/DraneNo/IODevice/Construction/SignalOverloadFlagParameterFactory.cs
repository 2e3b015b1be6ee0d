/*
 * Builds signal overload flag parameters that register with the overload listener registry. Each
 * parameter resets its latched overload through the slot updater, using its meter slot number. The
 * public typed Build passes no behaviours.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using PRIRORA.IODevice.Control;


namespace PRIRORA.DraneNo.IODevice.Construction
{
    public sealed class SignalOverloadFlagParameterFactory : ParameterFactory
    {
        public SignalOverloadFlagParameterFactory()
        {
        }
        public SignalOverloadFlagDeviceParameter Build(ParameterContext context)
        {
            // The `as` cast returns null if the overridden Build ever yields another parameter
            // type.
            return(Build(context, null) as SignalOverloadFlagDeviceParameter);
        }
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            return(new global::DraneNo.IODevice.RegisteredSignalOverloadFlagDeviceParameter(context, SignalOverloadListenerRegistry.Instance){ResetLatchedOverloadCallback = (ihso) => SlotUpdater.Instance.ResetLatchedOverload(ihso.MeterSlotNumber)});
        }
    }
}
