/*
 * Converts in both directions between bool and the InputValidity and OutputValidity enums. Given a
 * bool, Convert picks the enum from the binding's target type. Any other non-null value is handed
 * to ConvertBack, so the same converter also maps a validity value to bool. ConvertBack accepts
 * only object or bool as the target and reads only the fully valid states as true. Each failure is
 * traced and answered with DependencyProperty.UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class BoolValidityConverter : IValueConverter
    {
        public BoolValidityConverter() { }

        private static readonly BoolValidityConverter s_instance = new BoolValidityConverter();
        public static BoolValidityConverter Instance
        {
            get { return s_instance; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "BoolValidityConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            if (value is bool)
            {
                // The target type decides the enum: true becomes CompleteAndValid or Ready, and
                // false becomes CompleteButInvalid or Error; any other target, object included, is
                // unsupported.
                if (targetType == typeof(InputValidity))
                {
                    return (bool)value ? InputValidity.CompleteAndValid :
                                         InputValidity.CompleteButInvalid;
                }
                if (targetType == typeof(OutputValidity))
                {
                    return (bool)value ? OutputValidity.Ready :
                                         OutputValidity.Error;
                }

                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "BoolValidityConverter.Convert: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }

            // A non-bool value, such as an InputValidity bound to a bool property, is turned into
            // bool by the ConvertBack logic below.
            return ConvertBack(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "BoolValidityConverter.ConvertBack: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // This is checked before the value type, so even a valid enum is refused when the
            // target is, for example, string.
            if (targetType != typeof(object) && targetType != typeof(bool))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "BoolValidityConverter.ConvertBack: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }

            if (value is InputValidity)
            {
                switch ((InputValidity)value)
                {
                    // Empty and CompleteButInvalid both give false, so false does not tell a
                    // missing input from a wrong one.
                    case InputValidity.Empty:
                        return false;
                    case InputValidity.CompleteButInvalid:
                        return false;
                    case InputValidity.CompleteAndValid:
                        return true;
                    // Reached by an integer cast to InputValidity that matches none of the listed
                    // members.
                    default:
                        ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                            "BoolValidityConverter.ConvertBack: value out of range");
                        return DependencyProperty.UnsetValue;
                }
            }

            if (value is OutputValidity)
            {
                switch ((OutputValidity)value)
                {
                    // NotReady and Error both give false; only Ready gives true.
                    case OutputValidity.NotReady:
                        return false;
                    case OutputValidity.Error:
                        return false;
                    case OutputValidity.Ready:
                        return true;
                    default:
                        ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                            "BoolValidityConverter.ConvertBack: value out of range");
                        return DependencyProperty.UnsetValue;
                }
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "BoolValidityConverter.ConvertBack: Unsupported value type");
            return DependencyProperty.UnsetValue;
        }
    }
}
