/*
 * Maps an automation state to a short badge text: empty for Off, and one letter for the write,
 * protect and safe states. Only the ShowProtectAsOff parameter is honoured, which blanks both
 * protect states; ShowReadyAndSafeAsOff is not checked here. Non-state inputs are traced and give
 * UnsetValue, and ConvertToText offers the same conversion to code.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using PRIRORA.DisplayUtils.DynamicAutomation;

namespace PRIRORA.GUIUtils {
    public class UiAutomationStateToTextConverter : UiAutomationStateConverter, IValueConverter {
        public UiAutomationStateToTextConverter() {
        }

        /// <summary>
        /// Single shared instance, also used by ConvertToText.
        /// </summary>
        public static UiAutomationStateToTextConverter Instance { get; } = new UiAutomationStateToTextConverter();

        /// <summary>
        /// Badge letters: A for ReadyToWrite and InWrite, P for both protect states, S for Safe.
        /// </summary>
        private const string DynAutoOnStr = "A";
        private const string DynAutoProtectStr = "P";
        private const string DynAutoSafeStr = "S";

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is UiAutomationState) {
                UiAutomationState state = (UiAutomationState) value;
                // Example: ProtectWithBlockedWrites with parameter "ShowProtectAsOff" becomes Off
                // and so shows an empty string.
                if (ShowProtectAsOffAndInProtect(parameter, state)) {
                    state = UiAutomationState.Off;
                }

                switch (state) {
                    case UiAutomationState.Off:
                        return "";
                    // ReadyToWrite shares the "A" badge with InWrite; the two states differ only in colour.
                    case UiAutomationState.ReadyToWrite:
                    case UiAutomationState.InWrite:
                        return DynAutoOnStr;
                    case UiAutomationState.Protect:
                    case UiAutomationState.ProtectWithBlockedWrites:
                        return DynAutoProtectStr;
                    case UiAutomationState.Safe:
                        return DynAutoSafeStr;
                    // Reached for an enum value outside the listed states, such as a cast integer;
                    // a visible question mark is returned after tracing.
                    default:
                        global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                                             0,
                                                             string.Format("UiAutomationStateToTextConverter: cannot find text for value {0}.",
                                                                           state)
                        );
                        return "?";
                }
            }

            // Null and values of other types come here.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                                 0,
                                                 "UiAutomationStateToTextConverter: Cannot convert this input value to a text string."
            );
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                                 0,
                                                 "UiAutomationStateToTextConverter: Cannot convert back.");
            return null;
        }

        #endregion

        public static string ConvertToText(UiAutomationState state,
                                           string param = null) {
            // The input here is always a UiAutomationState, so every branch yields a string and
            // never UnsetValue.
            return Instance.Convert(state, typeof(object), param, CultureInfo.CurrentCulture) as string;
        }
    }
}
