/*
 * Declared in Interfaces.Device; exposes a switch enabling SRC on the second Dante module.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    namespace Interfaces.Device
    {
        public interface IHasSrcOnSecondDanteModule
        {
            LedSwitchAssignerControlViewModel SrcOnSecondDanteModuleEnabled { get; }
        }
    }
}
