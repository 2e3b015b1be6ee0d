/*
 * Marks a view model that offers an Audition LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasAudition
    {
        LedSwitchAssignerControlViewModel Audition { get; }
    }
}
