/*
 * Sealed attribute for assignable controls that passes the control name to the base and prefixes
 * the function name with "DanteStageBox.CompensatedAnalogueInput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal sealed class AssignableCompensatedAnalogueInputControlAttribute : AssignableControlAttribute
    {
        public AssignableCompensatedAnalogueInputControlAttribute(string controlName, string functionName) : base(controlName,
            "DanteStageBox.CompensatedAnalogueInput." + functionName)
        {}

        /// <summary>
        /// With one argument, the control name also serves as the function suffix.
        /// </summary>
        public AssignableCompensatedAnalogueInputControlAttribute(string controlName) : this(controlName, controlName)
        { }
    }
}
