/*
 * Sealed attribute that passes its first string to the base attribute unchanged, plus a path
 * prefixed with "DanteStageBox.CompensatedAnalogueInput.".
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    sealed class ResourceSettingsPaneEditor : AssignableControlAttribute
    {
        public ResourceSettingsPaneEditor(string valuesDisposed, string currentPath) : base(valuesDisposed, "DanteStageBox.CompensatedAnalogueInput." + currentPath)
        {
        }

        /// <summary>
        /// The one-argument constructor reuses the first string as the path: "Gain" gives
        /// "DanteStageBox.CompensatedAnalogueInput.Gain".
        /// </summary>
        public ResourceSettingsPaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed)
        {
            
        }
    }
}
