using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Builds function names under "DanteStageBox.AnalogueInput.".
    /// </summary>
    internal class ResourceHelperPluginEventArgs : AssignableControlAttribute
    {
        public ResourceHelperPluginEventArgs(string controlName, string functionName) : base(controlName, 
            "DanteStageBox.AnalogueInput." + functionName)
        {}

        /// <summary>
        /// Function name defaults to the control name.
        /// </summary>
        public ResourceHelperPluginEventArgs(string controlName) : this(controlName, controlName)
        { }
    }
}
