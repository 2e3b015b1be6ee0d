/*
 * Attribute that passes its first string to the base attribute unchanged, plus a path prefixed
 * with "DanteStageBox.AnalogueInput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    class DirectorySitePaneEditor : AssignableControlAttribute
    {
        /// <summary>
        /// A null currentPath concatenates as empty, leaving just "DanteStageBox.AnalogueInput.".
        /// </summary>
        public DirectorySitePaneEditor(string valuesDisposed, string currentPath) : base(valuesDisposed, "DanteStageBox.AnalogueInput." + currentPath)
        {
        }

        /// <summary>
        /// Single-argument form uses the same string for both base values, so "Trim" becomes path
        /// "DanteStageBox.AnalogueInput.Trim".
        /// </summary>
        public DirectorySitePaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed)
        {

        }
    }
}
