/*
 * Marks a view model that offers an Attention LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasAttention
    {
        LedSwitchAssignerControlViewModel Attention { get; }
    }
}
