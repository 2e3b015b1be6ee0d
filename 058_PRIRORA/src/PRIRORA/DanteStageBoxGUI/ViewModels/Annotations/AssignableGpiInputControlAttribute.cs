/*
 * Public attribute for assignable GPI input controls; the function name goes to the base with the
 * prefix "DanteStageBox.GpioInput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels.Annotations
{
    public class AssignableGpiInputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpiInputControlAttribute(string controlName, string functionName) :
            base(controlName, "DanteStageBox.GpioInput." + functionName)
        {
            
        }

        /// <summary>
        /// The control name doubles as the function name after the "DanteStageBox.GpioInput."
        /// prefix.
        /// </summary>
        public AssignableGpiInputControlAttribute(string controlName) : this(controlName, controlName) { }
    }
}
