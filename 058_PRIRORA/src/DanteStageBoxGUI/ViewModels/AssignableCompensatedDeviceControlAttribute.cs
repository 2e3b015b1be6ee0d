using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Builds function names under "DanteStageBox.Device.", the same prefix AssignableDeviceControlAttribute
    /// uses.
    /// </summary>
    internal sealed class AssignableCompensatedDeviceControlAttribute : AssignableControlAttribute
    {
        public AssignableCompensatedDeviceControlAttribute(string controlName, string functionName) : base(controlName,
            "DanteStageBox.Device." + functionName)
        { }

        /// <summary>
        /// Function name defaults to the control name.
        /// </summary>
        public AssignableCompensatedDeviceControlAttribute(string controlName) : this(controlName, controlName)
        { }
    }
}
