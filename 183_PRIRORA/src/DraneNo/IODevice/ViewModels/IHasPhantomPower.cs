/*
 * Exposes a phantom power LED switch for the implementing view model.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasPhantomPower
    {
        LedSwitchAssignerControlViewModel PhantomPower { get; }
    }
}
