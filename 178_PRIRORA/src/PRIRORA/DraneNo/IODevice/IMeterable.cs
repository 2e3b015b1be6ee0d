/*
 * Exposes a component's meter-slot parameter and its signal-overload flag parameter.
 */
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IMeterable
    {
        MeterSlotDeviceParameter MeterSlotParameter { get; }
        SignalOverloadFlagDeviceParameter SignalOverloadFlagParameter { get; }
    }
}
