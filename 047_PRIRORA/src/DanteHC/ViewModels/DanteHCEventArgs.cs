/*
 * Defines two assigner-control attributes that put a fixed "DanteHC.Device." or
 * "DanteHC.GpioInput." prefix before the function name and pass the result to the base attribute.
 * Each one-argument constructor uses the control name as the function name as well.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DanteHC.ViewModels
{
    class AssignableDeviceControlAttribute : AssignableControlAttribute
    {
        public AssignableDeviceControlAttribute(string name, string function) : base(name, "DanteHC.Device." + function) { }
        /// <summary>
        /// With one argument, "OwnAllUnownedGpos" becomes the function
        /// "DanteHC.Device.OwnAllUnownedGpos".
        /// </summary>
        public AssignableDeviceControlAttribute(string name) : this(name, name) { }
    }

    class AssignableGpioInputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpioInputControlAttribute(string name, string function) : base(name, "DanteHC.GpioInput." + function) { }
        public AssignableGpioInputControlAttribute(string name) : this(name, name) { }
    }
}
