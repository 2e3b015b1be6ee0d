/*
 * Public attribute for assignable GPI output controls; the base receives the control name and a
 * function name prefixed "DanteStageBox.GpioOutput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels.Annotations
{
    public class AssignableGpiOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpiOutputControlAttribute(string controlName, string functionName) :
            base(controlName, "DanteStageBox.GpioOutput." + functionName)
        {
            
        }

        /// <summary>
        /// Uses the control name as the function suffix too, e.g. "Relay" gives
        /// "DanteStageBox.GpioOutput.Relay".
        /// </summary>
        public AssignableGpiOutputControlAttribute(string controlName) : this(controlName, controlName) { }
    }
}
