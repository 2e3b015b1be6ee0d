/*
 * Exposes a recalibrate-all parameter of type MultiSwitchStateDeviceParameter.
 */
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IHasRecalibrateAllParameter
    {
        MultiSwitchStateDeviceParameter RecalibrateAllParameter { get; }
    }
}
