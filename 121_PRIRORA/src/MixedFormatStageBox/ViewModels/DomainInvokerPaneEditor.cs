/*
 * Attribute that prefixes its second string before handing both strings to
 * AssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    class DomainInvokerPaneEditor : AssignableControlAttribute
    {
        public DomainInvokerPaneEditor(string valuesDisposed, string currentPath)
            : base(valuesDisposed, "MixedFormatStageBox.AnalogueInput." + currentPath) { }

        /// <summary>
        /// One string serves both arguments, so "Level" becomes
        /// "MixedFormatStageBox.AnalogueInput.Level".
        /// </summary>
        public DomainInvokerPaneEditor(string valuesDisposed)
            : this(valuesDisposed, valuesDisposed) { }
    }
}
