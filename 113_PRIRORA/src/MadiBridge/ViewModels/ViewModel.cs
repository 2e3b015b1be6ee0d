/*
 * Three attribute types pass a name and a prefixed path to AssignableControlAttribute, each with
 * its own fixed prefix: device, GPIO input or GPIO output.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MadiBridge.ViewModels
{
    class AssignableDeviceControlAttribute:AssignableControlAttribute
    {
        /// <summary>
        /// The path is appended unchanged, so path "Input.Gain" becomes
        /// "MadiBridge.Device.Input.Gain"; an empty path leaves just the prefix.
        /// </summary>
        public AssignableDeviceControlAttribute(string name, string path) : base(name, "MadiBridge.Device."+path)
        {
            
        }

        /// <summary>
        /// The name doubles as the path, so "Mute" yields "MadiBridge.Device.Mute".
        /// </summary>
        public AssignableDeviceControlAttribute(string name) : this(name, name)
        {
            
        }

    }

    class AssignableGpioInputControlAttribute:AssignableControlAttribute
    {
        public AssignableGpioInputControlAttribute(string name, string path):base(name, "MadiBridge.GpioInput."+path)
        {
            
        }
        /// <summary>
        /// Same name-as-path rule, giving "MadiBridge.GpioInput." plus the name.
        /// </summary>
        public AssignableGpioInputControlAttribute(string name) : this(name, name)
        {
            
        }
    }


    class AssignableGpioOutputControlAttribute:AssignableControlAttribute
    {
        public AssignableGpioOutputControlAttribute(string name, string path):base(name, "MadiBridge.GpioOutput."+path)
        {
            
        }
        /// <summary>
        /// Same rule under the "MadiBridge.GpioOutput." prefix.
        /// </summary>
        public AssignableGpioOutputControlAttribute(string name) : this(name, name)
        {
            
        }
    }
}
