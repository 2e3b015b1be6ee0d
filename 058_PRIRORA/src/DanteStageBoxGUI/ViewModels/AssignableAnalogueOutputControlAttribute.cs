/*
 * Marks an assignable control whose function name gets the "DanteStageBox.AnalogueOutput." prefix
 * before going to the base attribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    internal class AssignableAnalogueOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableAnalogueOutputControlAttribute(string controlName, string functionName) : base(controlName,
            "DanteStageBox.AnalogueOutput." + functionName)
        { }

        /// <summary>
        /// The control name is reused as the function name, e.g. "Mute" yields
        /// "DanteStageBox.AnalogueOutput.Mute".
        /// </summary>
        public AssignableAnalogueOutputControlAttribute(string controlName) : this(controlName, controlName)
        { }
    }
}
