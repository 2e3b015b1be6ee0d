/*
 * Binding converter that divides a boxed double value by a divisor given in the parameter, tracing
 * an error and returning UnsetValue for any missing or unusable input; conversion back is refused.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class DivisionConverter : IValueConverter
	{
		private static readonly DivisionConverter ms_instance = new DivisionConverter();

		public static DivisionConverter Instance => ms_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: value must be non-null");
				return DependencyProperty.UnsetValue;
			}
			// A null parameter is reported apart from one that cannot be parsed.
			if (parameter == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: The divisor must be specified in parameter");
				return DependencyProperty.UnsetValue;
			}
			// Only a boxed double matches; a boxed int such as 10 is rejected here.
			if (!(value is double d))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: value must specify a dividend - the number to be divided - that can be cast to double");
				return DependencyProperty.UnsetValue;
			}
			// Read with the invariant culture, as XAML writes it, so "2.5" is two and a half
			// whatever the decimal separator. Example: value 10.0 and parameter "4" give 2.5.
			if (!double.TryParse(System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double result))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: parameter must specify a divisor - the number by which the value will be divided - that can be parsed to double");
				return DependencyProperty.UnsetValue;
			}
			// Equals with 0.0 is also true for negative zero, so "-0" is rejected too; a parameter
			// such as "NaN" parses and yields NaN.
			if (result.Equals(0.0))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: parameter must specify a divisor - the number by which the value will be divided - and cannot be 0.0");
				return DependencyProperty.UnsetValue;
			}
			// Example: value 7.0 with parameter "1,000" gives 0.007, since thousands separators
			// are allowed.
			return d / result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
