/*
 * Pairs a signal level meter with a clip flag LED switch.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasSignalLevel
    {
        MeterViewModel SignalLevel { get; }
        LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; }
    }
}
