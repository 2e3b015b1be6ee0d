using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Builds function names under "DanteStageBox.AnalogueOutput.".
    /// </summary>
    internal class PackageTokenPluginEventArgs : AssignableControlAttribute
    {
        public PackageTokenPluginEventArgs(string controlName, string functionName) : base(controlName,
            "DanteStageBox.AnalogueOutput." + functionName)
        { }

        /// <summary>
        /// Function name defaults to the control name.
        /// </summary>
        public PackageTokenPluginEventArgs(string controlName) : this(controlName, controlName)
        { }
    }
}
