/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class AssistantTreePaneEditor : AssignableControlAttribute
    {
        public AssistantTreePaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.AnalogueInputWithMic." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.AnalogueInputWithMic.Level".
        /// </summary>
        public AssistantTreePaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
