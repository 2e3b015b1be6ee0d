/*
 * Marks GPIO output controls by passing the base attribute a function name that starts with
 * "DanteHC.GpioOutput.", so these functions are kept apart from the device and input ones.
 */
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels.Annotations
{
    public class AssignableGpioOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpioOutputControlAttribute(string controlName, string functionName)
            : base(controlName, "DanteHC.GpioOutput." + functionName)
        {
        }

        /// <summary>
        /// With one argument, "OwnerName" gives the function "DanteHC.GpioOutput.OwnerName".
        /// </summary>
        public AssignableGpioOutputControlAttribute(string controlName) : this(controlName, controlName)
        {
        }
    }
}
