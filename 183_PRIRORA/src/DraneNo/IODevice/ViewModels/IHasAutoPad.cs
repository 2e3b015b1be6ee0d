/*
 * Marks a view model that exposes an auto pad enable LED switch.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasAutoPad
    {
        LedSwitchAssignerControlViewModel AutoPadEnable { get; }
    }
}
