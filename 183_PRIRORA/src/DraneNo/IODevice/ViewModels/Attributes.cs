/*
 * Three sealed attributes that pass a display name and a parameter id straight to
 * AssignableControlAttribute. Each accepts only its own id enum (fan, PSU or temperature sensor),
 * so an id from the wrong kind of part fails to compile.
 */
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.PriroraVendor;

namespace DraneNo.IODevice.ViewModels
{
    internal sealed class FanAssignableControlAttribute : AssignableControlAttribute
    {
        public FanAssignableControlAttribute(string name, FanParameterId parameterId)
            : base(name, parameterId)
        {
        }
    }

    internal sealed class PsuAssignableControlAttribute : AssignableControlAttribute
    {
        public PsuAssignableControlAttribute(string name, PsuParameterId parameterId)
            : base(name, parameterId)
        {
        }
    }

    internal sealed class TemperatureSensorAssignableControlAttribute : AssignableControlAttribute
    {
        public TemperatureSensorAssignableControlAttribute(string name, TemperatureSensorParameterId parameterId)
            : base(name, parameterId)
        {
        }
    }
}
