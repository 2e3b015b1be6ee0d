/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class MethodAttributePaneEditor : AssignableControlAttribute
    {
        public MethodAttributePaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.AnalogueOutput." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.AnalogueOutput.Level".
        /// </summary>
        public MethodAttributePaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
