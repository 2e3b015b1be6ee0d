/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class ProjectTypePaneEditor : AssignableControlAttribute
    {
        public ProjectTypePaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.DigitalInputPair." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.DigitalInputPair.Level".
        /// </summary>
        public ProjectTypePaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
