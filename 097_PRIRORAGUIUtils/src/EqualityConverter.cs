using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter takes two values in an array of objects and converts
    /// Based on Enum type passed as parameter
    /// 2 if equal to true else false
    /// </summary>
    public sealed class EqualityConverter : IMultiValueConverter
    {
        public static EqualityConverter Instance { get; } = new EqualityConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "EqualityConverter: There should be 2 or more value inputs to this converter");
                return DependencyProperty.UnsetValue;
            }

            // A null on either side gives false, not UnsetValue.
            if (values[0] == null || values[1] == null)
                return false;

            if (parameter != null)
            {
                // A parameter that is not an enum Type skips to the plain comparison below.
                if (parameter is Type enum_type && enum_type.IsEnum)
                {
                    if (values[0].GetType().IsEnum || values[1].GetType().IsEnum)
                    {
                        if (values[0].GetType().IsEnum && values[1].GetType().IsEnum)
                        {
                            // Compares by name within the parameter enum, so values from two enum
                            // types with the same underlying number match.
                            string first_enum_value = Enum.GetName(enum_type, values[0]);
                            string second_enum_value = Enum.GetName(enum_type, values[1]);

                            // Two undefined values both give null names and therefore count as
                            // equal.
                            return first_enum_value == second_enum_value || first_enum_value != null && first_enum_value.Equals(second_enum_value);
                        }
                        else if (values[0] is int || values[1] is int)  // check if the enum value is handed as parameter in the XAML
                        {
                            // Convert the EffectCategory parameter into a string that holds the enum name value
                            // The enum value is specified in the XAML. For example Path in the EffectPathListControl.xaml
                            // Compare the string
                            string effect_category_string = Enum.GetName(parameter as Type, values[0]);
                            return effect_category_string != null && effect_category_string.Equals(Enum.GetName(parameter as Type, values[1]));
                        }
                    }

                    // An enum parameter with neither value an enum gives UnsetValue.
                    return DependencyProperty.UnsetValue;
                }
            }

            // Falls back to text comparison, so 5 and "5" count as equal.
            return values[0].Equals(values[1]) || values[0].ToString().Equals(values[1].ToString());
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "EqualityConverter: ConvertBack not supported");
            return null;
        }
    }
}
