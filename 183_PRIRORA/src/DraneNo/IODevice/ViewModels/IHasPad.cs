/*
 * Exposes a pad enable LED switch for the implementing view model.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasPad
    {
        LedSwitchAssignerControlViewModel PadEnable { get; }
    }
}
