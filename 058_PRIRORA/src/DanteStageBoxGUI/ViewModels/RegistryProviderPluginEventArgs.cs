using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Builds function names under "DanteStageBox.Device.", the same prefix EmulatorPluginEventArgs
    /// uses.
    /// </summary>
    internal sealed class RegistryProviderPluginEventArgs : AssignableControlAttribute
    {
        public RegistryProviderPluginEventArgs(string controlName, string functionName) : base(controlName,
            "DanteStageBox.Device." + functionName)
        { }

        /// <summary>
        /// Function name defaults to the control name.
        /// </summary>
        public RegistryProviderPluginEventArgs(string controlName) : this(controlName, controlName)
        { }
    }
}
