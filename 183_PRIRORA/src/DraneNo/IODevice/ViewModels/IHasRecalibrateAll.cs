/*
 * Declared in the nested Interfaces.Device namespace; exposes one switch that recalibrates all.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    namespace Interfaces.Device
    {
        public interface IHasRecalibrateAll
        {
            LedSwitchAssignerControlViewModel RecalibrateAll { get; }
        }
    }
}
