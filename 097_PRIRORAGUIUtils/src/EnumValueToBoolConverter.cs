/*
 * Answers whether a bound enum value equals the enum supplied as ConverterParameter. A null value,
 * a value or parameter that is not an enum, and mismatched enum types are each traced and return
 * UnsetValue, and ConvertBack is not supported.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class EnumValueToBoolConverter : IValueConverter
    {
        public EnumValueToBoolConverter() { }

        private static readonly EnumValueToBoolConverter s_instance = new EnumValueToBoolConverter();
        public static EnumValueToBoolConverter Instance
        {
            get { return s_instance; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "EnumValueToBoolConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            if (value is Enum == false)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "EnumValueToBoolConverter.Convert: value {0} provided is not an Enum entry.", value);
                return DependencyProperty.UnsetValue;
            }

            // The parameter must be an actual enum instance, such as one supplied with x:Static in
            // XAML; a plain string parameter is not converted and fails here.
            if (parameter is Enum == false)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "EnumValueToBoolConverter.Convert: parameter {0} is invalid.", parameter);
                return DependencyProperty.UnsetValue;
            }

            // The exact type comparison means members of two different enums with the same
            // underlying number are never treated as equal.
            if (value.GetType() != parameter.GetType())
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "EnumValueToBoolConverter.Convert: value {0} and parameter {1} are different enum type.", value, parameter);
                return DependencyProperty.UnsetValue;
            }

            // Boxed enum Equals compares both type and value, so member A compared with A gives
            // true and compared with B gives false.
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EnumValueToBoolConverter.ConvertBack: Unsupported value type");
            return DependencyProperty.UnsetValue;
        }
    }
}
