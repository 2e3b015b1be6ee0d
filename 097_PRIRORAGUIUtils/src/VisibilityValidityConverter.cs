/*
 * Converts both ways between Visibility and InputValidity or OutputValidity, picking the direction
 * from the value's runtime type rather than from which method WPF calls. A Visibility becomes
 * Valid when Visible and Invalid otherwise. A validity becomes Visible when Valid, and a
 * visibility set at construction when Invalid or Unknown. Two shared instances cover the Collapsed
 * and Hidden cases.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter to convert between visibility and validity
    /// Used in the Input Connection Configuration Box
    /// </summary>
    public sealed class VisibilityValidityConverter : IValueConverter
    {
        /// <summary>
        /// Visibility returned for Invalid or Unknown validity; it is fixed when the converter is
        /// built.
        /// </summary>
        private readonly Visibility _invalidOrUnknownVisibility;

        public VisibilityValidityConverter(Visibility invalidOrUnknownVisibility = Visibility.Collapsed)
        {
            _invalidOrUnknownVisibility = invalidOrUnknownVisibility;
        }

        /// <summary>
        /// Instance collapses invalid items so they take no layout space, while HiddenInstance
        /// keeps their space but hides them.
        /// </summary>
        private static readonly VisibilityValidityConverter s_instance = new VisibilityValidityConverter(Visibility.Collapsed);

        private static readonly VisibilityValidityConverter s_hiddenInstance = new VisibilityValidityConverter(Visibility.Hidden);


        public static VisibilityValidityConverter Instance => s_instance;
        public static VisibilityValidityConverter HiddenInstance => s_hiddenInstance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "VisibilityValidityConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // A Visibility value means the call runs from Visibility to validity, and targetType
            // picks which validity enum to return; both Hidden and Collapsed give Invalid.
            if (value is Visibility validity) // Visibility
            {
                if (targetType == typeof(InputValidity))
                {
                    // Visible = Validity.Valid else Validity.Invalid
                    return validity == Visibility.Visible ? InputValidity.Valid : InputValidity.Invalid;
                }
                else if (targetType == typeof(OutputValidity))
                {
                    // Visible = Validity.Valid else Validity.Invalid
                    return validity == Visibility.Visible ? OutputValidity.Valid : OutputValidity.Invalid;
                }

                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "VisibilityValidityConverter.Convert: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }

            // Any other non-null value is handed to ConvertBack, so a validity bound in the
            // forward direction still converts to Visibility, provided targetType is Visibility.
            return ConvertBack(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // Checked before the value's type, so a validity bound to a property that is not a
            // Visibility is rejected.
            if (targetType != typeof(Visibility))
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }

            // Validity.Valid or Unknown
            if (value is InputValidity)
            {
                InputValidity cast_value = (InputValidity)value;

                // With HiddenInstance, Unknown gives Hidden; with Instance it gives Collapsed.
                if (cast_value == InputValidity.Invalid || cast_value == InputValidity.Unknown)
                    return _invalidOrUnknownVisibility;
                if (cast_value == InputValidity.Valid)
                    return Visibility.Visible;
            }
            else if (value is OutputValidity)
            {
                OutputValidity cast_value = (OutputValidity)value;

                if (cast_value == OutputValidity.Invalid || cast_value == OutputValidity.Unknown)
                    return _invalidOrUnknownVisibility;
                if (cast_value == OutputValidity.Valid)
                    return Visibility.Visible;
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: Cannot convert back value");
            // Reached for types other than the two validity enums, and for any enum value other
            // than Valid, Invalid and Unknown.
            return DependencyProperty.UnsetValue;
        }
    }
}
