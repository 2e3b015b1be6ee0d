/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class DiskAttributePaneEditor : AssignableControlAttribute
    {
        public DiskAttributePaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.DigitalOutput." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.DigitalOutput.Level".
        /// </summary>
        public DiskAttributePaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
