/*
 * Exposes RF power level and battery status as integer-valued controls.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasWirelessStatus
    {
        RealAsIntAssignerControlViewModel RfPowerLevel { get; }
        RealAsIntAssignerControlViewModel BatteryStatus { get; }
    }
}
