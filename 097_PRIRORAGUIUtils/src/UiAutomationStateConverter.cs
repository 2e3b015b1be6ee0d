/*
 * Base class with shared checks that the automation state converters use to decide whether a state
 * should be shown as Off, based on a string converter parameter.
 */
using PRIRORA.DisplayUtils.DynamicAutomation;

namespace PRIRORA.GUIUtils {
    public abstract class UiAutomationStateConverter {
        protected UiAutomationStateConverter() {
        }

        /// <summary>
        /// True only when the state is ReadyToWrite or Safe and the parameter names
        /// ShowReadyAndSafeAsOff.
        /// </summary>
        protected static bool ShowReadyAndSafeAsOffAndInReadyOrSafe(object parameter, UiAutomationState state) {
            return
                (state == UiAutomationState.ReadyToWrite || state == UiAutomationState.Safe)
                && StringParameterExists(parameter, nameof(UiAutomationStateParametersEnum.ShowReadyAndSafeAsOff));
        }

        protected static bool ShowProtectAsOffAndInProtect(object parameter, UiAutomationState state) {
            // Applies only in Protect or ProtectWithBlockedWrites, and only when the parameter names
            // ShowProtectAsOff.
            return (state == UiAutomationState.Protect || state == UiAutomationState.ProtectWithBlockedWrites)
                   && StringParameterExists(parameter,
                nameof(UiAutomationStateParametersEnum.ShowProtectAsOff));
        }

        /// <summary>
        /// Matches when param is a non-blank string equal to the name, ignoring case under the
        /// invariant culture. For example, "showprotectasoff" matches ShowProtectAsOff, while null
        /// or a non-string never matches.
        /// </summary>
        protected static bool StringParameterExists(object param, string stringParamName)
        {
            return (param is string str && 
                    !string.IsNullOrWhiteSpace(str) && string.Equals(str, stringParamName,System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
