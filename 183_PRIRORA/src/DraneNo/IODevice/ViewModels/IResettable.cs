/*
 * Exposes a single Reset LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IResettable
    {
        LedSwitchAssignerControlViewModel Reset { get; }
    }
}
