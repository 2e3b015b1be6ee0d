/*
 * Pairs a limiter-in switch with an LED showing whether the limiter is active.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasLimiter
    {
        LedSwitchAssignerControlViewModel LimiterIn { get; }
        LedAssignerControlViewModel LimiterActive { get; }
    }
}
