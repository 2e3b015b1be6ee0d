/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class DiskLayoutPaneEditor : AssignableControlAttribute
    {
        public DiskLayoutPaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.DigitalInput." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.DigitalInput.Level".
        /// </summary>
        public DiskLayoutPaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
