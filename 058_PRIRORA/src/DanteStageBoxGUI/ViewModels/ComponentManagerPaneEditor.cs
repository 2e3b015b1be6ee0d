/*
 * Attribute that passes its first string to the base attribute unchanged, plus a path prefixed
 * with "DanteStageBox.AnalogueOutput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    class ComponentManagerPaneEditor : AssignableControlAttribute
    {
        public ComponentManagerPaneEditor(string valuesDisposed, string currentPath) : base(valuesDisposed, "DanteStageBox.AnalogueOutput." + currentPath)
        {
        }

        /// <summary>
        /// Reuses the first argument as the path, so "Gain" gives base path
        /// "DanteStageBox.AnalogueOutput.Gain".
        /// </summary>
        public ComponentManagerPaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed)
        {

        }
    }
}
