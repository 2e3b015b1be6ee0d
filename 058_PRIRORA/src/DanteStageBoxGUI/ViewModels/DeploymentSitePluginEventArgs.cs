using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Builds function names under "DanteStageBox.CompensatedAnalogueInput.".
    /// </summary>
    internal sealed class DeploymentSitePluginEventArgs : AssignableControlAttribute
    {
        public DeploymentSitePluginEventArgs(string controlName, string functionName) : base(controlName,
            "DanteStageBox.CompensatedAnalogueInput." + functionName)
        {}

        /// <summary>
        /// Function name defaults to the control name.
        /// </summary>
        public DeploymentSitePluginEventArgs(string controlName) : this(controlName, controlName)
        { }
    }
}
