/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class ConditionHelperPaneEditor : AssignableControlAttribute
    {
        public ConditionHelperPaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.Device." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes "MixedFormatStageBox.Device.Level".
        /// </summary>
        public ConditionHelperPaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
