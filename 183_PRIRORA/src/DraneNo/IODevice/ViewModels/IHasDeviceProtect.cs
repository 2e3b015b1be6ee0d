/*
 * Declared in the nested Interfaces.Device namespace; exposes a device protect mode LED.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    namespace Interfaces.Device
    {
        public interface IHasDeviceProtect
        {
            LedAssignerControlViewModel DeviceProtectMode { get; }
        }
    }
}
