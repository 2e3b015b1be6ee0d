/*
 * Provides the abstract base for stage-box device view models, adding a reset switch on top of the
 * Dante device view model. It also defines the three GPIO attribute classes used by the GPIO view
 * models. The reset control binds through DeviceFunctionAssignableControlAttribute from the
 * MixedFormatStageBox.ViewModels namespace, which is why that namespace is imported. The GPIO
 * attributes follow the same prefix scheme as the analogue and digital ones, but they are public.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public abstract class MixedFormatStageBoxViewModel : DanteDeviceViewModel, IResettable {
	    protected MixedFormatStageBoxViewModel()
	    {
            // The protected constructor runs before any derived constructor body. Every derived
            // device therefore already has the reset switch as a child when its own setup begins.
            AddChildren(Reset = new LedSwitchAssignerControlViewModel());
	    }

        #region Device Local Functions 

        /// <summary>
        /// Published as function "PRIRORA.MixedFormatStageBox.DeviceParameterId.DeviceReset", so renaming the second
        /// argument changes the binding key.
        /// </summary>
        [DeviceFunctionAssignableControl("DeviceReset", "DeviceReset")]
        public LedSwitchAssignerControlViewModel Reset { get; private set; }
        #endregion
    }
}

namespace PRIRORA.MixedFormatStageBox.ViewModels.Annotations
{
    #region Namespace level annotation classes

    /// <summary>
    /// Prefixes the function name with "PRIRORA.MixedFormatStageBox.GpioInputParameterId.", e.g. "State" becomes
    /// "PRIRORA.MixedFormatStageBox.GpioInputParameterId.State".
    /// </summary>
    public class AssignableGpioInputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpioInputControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.GpioInputParameterId." + functionName)
        {
        }

        /// <summary>
        /// This one-argument form is what the GPIO input uses: "State" serves as both the control
        /// name and the suffix.
        /// </summary>
        public AssignableGpioInputControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// Applied to an owned output's state and to its ownership controls, so all of those share the
    /// GpioOutputParameterId prefix.
    /// </summary>
    public class AssignableGpioOutputControlAttribute : AssignableControlAttribute
    {
        public AssignableGpioOutputControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.GpioOutputParameterId." + functionName)
        {
        }

        public AssignableGpioOutputControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// Applied to the state of outputs without ownership, giving
    /// "PRIRORA.MixedFormatStageBox.GpioOutputWithoutOwnershipParameterId.State".
    /// </summary>
    public class AssignableGpioOutputWithoutOwnershipControlAttribute : AssignableControlAttribute
    {
        public AssignableGpioOutputWithoutOwnershipControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.GpioOutputWithoutOwnershipParameterId." + functionName)
        {
        }

        public AssignableGpioOutputWithoutOwnershipControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }
    #endregion


}
