/*
 * Tags an assignable control, giving the base its control name and a function name prefixed
 * "DanteStageBox.AnalogueInput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableAnalogueInputControlAttribute : AssignableControlAttribute
    {
        public AssignableAnalogueInputControlAttribute(string controlName, string functionName) : base(controlName, 
            "DanteStageBox.AnalogueInput." + functionName)
        {}

        /// <summary>
        /// Here the control name doubles as the function name.
        /// </summary>
        public AssignableAnalogueInputControlAttribute(string controlName) : this(controlName, controlName)
        { }
    }
}
