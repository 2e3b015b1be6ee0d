/*
 * Marks a device-level assignable control, handing the base its control name and a function name
 * prefixed "DanteStageBox.Device.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableDeviceControlAttribute : AssignableControlAttribute
    {
        public AssignableDeviceControlAttribute(string controlName, string functionName) : base(controlName,
            "DanteStageBox.Device." + functionName)
        {
        }

        /// <summary>
        /// Reuses the control name as the function name, so "DeviceReset" gives
        /// "DanteStageBox.Device.DeviceReset".
        /// </summary>
        public AssignableDeviceControlAttribute(string controlName) : this(controlName, controlName)
        {
        }
    }
}
