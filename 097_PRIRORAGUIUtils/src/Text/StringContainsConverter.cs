/*
 * Binding converter that yields true when the bound value's text contains the parameter's text. An
 * enum on either side is compared by its name.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.GUIUtils.Text
{
	public class StringContainsConverter : IValueConverter
	{
		private static readonly StringContainsConverter s_instance = new StringContainsConverter();
		public static StringContainsConverter Instance { get { return s_instance; } }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null on either side is traced and yields UnsetValue, so the binding falls back to
			// its FallbackValue.
			if (value == null)
			{
				global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StringContainsConverter | value must be non-null.");
				return System.Windows.DependencyProperty.UnsetValue;
			}
			if (parameter == null)
			{
				global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StringContainsConverter | parameter must be non-null.");
				return System.Windows.DependencyProperty.UnsetValue;
			}
			// An enum becomes its name, so value Red with parameter "Re" gives true. Every other
			// type must already be a string.
			var valueString = value.GetType().IsEnum ? value.ToString() : (string)value;
			var parameterString = parameter.GetType().IsEnum ? parameter.ToString() : (string)parameter;
			// The match is ordinal and case-sensitive, so "Abc" does not contain "a".
			return valueString.Contains(parameterString);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StringContainsConverter: ConvertBack not supported");
			return System.Windows.DependencyProperty.UnsetValue;
		}
	}
}
