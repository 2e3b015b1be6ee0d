/*
 * Attribute that passes its first string to the base attribute unchanged, with the path prefixed
 * by "DanteStageBox.Device.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    class PcitureProviderPaneEditor : AssignableControlAttribute
    {
        public PcitureProviderPaneEditor(string valuesDisposed, string currentPath) : base(valuesDisposed, "DanteStageBox.Device." + currentPath)
        {
        }

        /// <summary>
        /// The one-argument constructor uses the same string as the path, so "Model" yields
        /// "DanteStageBox.Device.Model".
        /// </summary>
        public PcitureProviderPaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed)
        {

        }
    }
}
