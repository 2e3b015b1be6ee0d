using PRIRORA.UIFramework.Assigner.Annotations;

namespace MadiBridge.ViewModels
{
    class OutlineTypePaneEditor:AssignableControlAttribute
    {
        /// <summary>
        /// Path is filed under the "MadiBridge.Device." group; e.g. path "Gain" becomes
        /// "MadiBridge.Device.Gain".
        /// </summary>
        public OutlineTypePaneEditor(string name, string path) : base(name, "MadiBridge.Device."+path)
        {
            
        }

        /// <summary>
        /// Uses the name as the path too, so name "Mute" yields "MadiBridge.Device.Mute".
        /// </summary>
        public OutlineTypePaneEditor(string name) : this(name, name)
        {
            
        }

    }

    class NetworkInvokerPaneEditor:AssignableControlAttribute
    {
        /// <summary>
        /// Same scheme under "MadiBridge.GpioInput."; a null path concatenates as empty.
        /// </summary>
        public NetworkInvokerPaneEditor(string name, string path):base(name, "MadiBridge.GpioInput."+path)
        {
            
        }
        public NetworkInvokerPaneEditor(string name) : this(name, name)
        {
            
        }
    }


    class ConfigDictionaryPaneEditor:AssignableControlAttribute
    {
        /// <summary>
        /// Same scheme under "MadiBridge.GpioOutput.".
        /// </summary>
        public ConfigDictionaryPaneEditor(string name, string path):base(name, "MadiBridge.GpioOutput."+path)
        {
            
        }
        public ConfigDictionaryPaneEditor(string name) : this(name, name)
        {
            
        }
    }
}
