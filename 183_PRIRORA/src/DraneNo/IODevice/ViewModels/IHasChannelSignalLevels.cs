/*
 * Exposes one LED that reports whether any channel signal has clipped.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasChannelSignalLevels
    {
        LedAssignerControlViewModel AnySignalClipped { get; }
    }
}
