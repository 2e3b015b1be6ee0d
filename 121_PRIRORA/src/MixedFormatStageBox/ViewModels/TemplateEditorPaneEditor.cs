/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class TemplateEditorPaneEditor : AssignableControlAttribute
    {
        public TemplateEditorPaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.AnalogueInputWithLine." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.AnalogueInputWithLine.Level".
        /// </summary>
        public TemplateEditorPaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
