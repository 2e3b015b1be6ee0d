/*
 * Defines attribute classes that tag view-model controls with a control name and a function name.
 * Each class prepends a fixed per-area prefix to the function name before passing both to
 * AssignableControlAttribute. Every class has a two-argument constructor that takes the suffix and
 * a one-argument constructor that reuses the control name as the suffix. All the classes are
 * internal, so only code in this assembly can apply them. The stage-box base view model and the
 * operating-level view model use DeviceFunctionAssignableControlAttribute.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Each attribute here adds a fixed "PRIRORA.MixedFormatStageBox.&lt;area&gt;ParameterId." prefix to the function
    /// name, so controls of the same name in different areas bind to different functions.
    /// </summary>
    internal class AnalogueInputWithMicAssignableControlAttribute : AssignableControlAttribute
    {
        /// <summary>
        /// The function name is appended verbatim; "Gain" gives
        /// "PRIRORA.MixedFormatStageBox.AnalogueInputWithMicParameterId.Gain".
        /// </summary>
        public AnalogueInputWithMicAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.AnalogueInputWithMicParameterId." + functionName)
        {
        }

        /// <summary>
        /// Reuses the control name as the function name, so passing only "Gain" gives the same key
        /// as passing "Gain" for both arguments.
        /// </summary>
        public AnalogueInputWithMicAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// The prefix has "Gain" after "WithLine", so a "Trim" function binds as
    /// "PRIRORA.MixedFormatStageBox.AnalogueInputWithLineGainParameterId.Trim".
    /// </summary>
    internal class AnalogueInputWithLineAssignableControlAttribute : AssignableControlAttribute
    {
        public AnalogueInputWithLineAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.AnalogueInputWithLineGainParameterId." + functionName)
        {
        }

        public AnalogueInputWithLineAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// Has the same shape as the classes above, and only the area in the prefix changes. Here that
    /// area is AnalogueInputParameterId, with no mic or line qualifier.
    /// </summary>
    internal class AnalogueInputAssignableControlAttribute : AssignableControlAttribute
    {
        public AnalogueInputAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.AnalogueInputParameterId." + functionName)
        {
        }

        public AnalogueInputAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// Output controls bind under AnalogueOutputParameterId, so an output control named like an
    /// input control still gets a different key.
    /// </summary>
    internal class AnalogueOutputAssignableControlAttribute : AssignableControlAttribute
    {
        public AnalogueOutputAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.AnalogueOutputParameterId." + functionName)
        {
        }

        public AnalogueOutputAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    internal class DigitalInputAssignableControlAttribute : AssignableControlAttribute
    {
        public DigitalInputAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.DigitalInputParameterId." + functionName)
        {
        }

        public DigitalInputAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    /// <summary>
    /// The prefix area is DigitalInputPair, separate from DigitalInput. A pair control and a
    /// single-input control with the same name therefore bind to different keys.
    /// </summary>
    internal class DigitalInputPairAssignableControlAttribute : AssignableControlAttribute
    {
        public DigitalInputPairAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.DigitalInputPairParameterId." + functionName)
        {
        }

        public DigitalInputPairAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    internal class DigitalOutputAssignableControlAttribute : AssignableControlAttribute
    {
        public DigitalOutputAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.DigitalOutputParameterId." + functionName)
        {
        }

        public DigitalOutputAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }

    internal class DeviceFunctionAssignableControlAttribute : AssignableControlAttribute
    {
        /// <summary>
        /// "DeviceReset" gives "PRIRORA.MixedFormatStageBox.DeviceParameterId.DeviceReset".
        /// </summary>
        public DeviceFunctionAssignableControlAttribute(string controlName, string functionName)
            : base(controlName, @"PRIRORA.MixedFormatStageBox.DeviceParameterId." + functionName)
        {
        }

        /// <summary>
        /// In this one-argument form, passing only "DeviceReset" would produce the same key as the
        /// two-argument form used on the stage-box reset control.
        /// </summary>
        public DeviceFunctionAssignableControlAttribute(string controlName)
            : this(controlName, controlName)
        {
        }
    }
}
