/*
 * Exposes a mute LED switch control for the implementing view model.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasMute
    {
        LedSwitchAssignerControlViewModel Mute { get; }
    }
}
