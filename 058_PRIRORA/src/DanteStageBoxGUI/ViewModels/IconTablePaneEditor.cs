/*
 * Sealed attribute that passes its first string to the base attribute unchanged, with the path
 * prefixed by "DanteStageBox.Device.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    sealed class IconTablePaneEditor : AssignableControlAttribute
    {
        public IconTablePaneEditor(string valuesDisposed, string currentPath) : base(valuesDisposed, "DanteStageBox.Device." + currentPath)
        {
        }

        /// <summary>
        /// The one-argument constructor uses the same string as the path: "Name" yields
        /// "DanteStageBox.Device.Name".
        /// </summary>
        public IconTablePaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed)
        {
            
        }
    }
}
