/*
 * Declares enable states for assigner functions and a generic callback for named variable changes.
 */
namespace PRIRORA.AssignerLib
{
    public enum FunctionEnableState
    {
        Disabled,
        Enabled,
        // Named by the graphics assigner (092).
        DisableHidden,
        /// <summary>
        /// Shares Enabled's value, so the two names compare equal.
        /// </summary>
        Enable = Enabled,
    }

    public delegate void AssignerVariableValueChanged<T>(string name, T value);
}
