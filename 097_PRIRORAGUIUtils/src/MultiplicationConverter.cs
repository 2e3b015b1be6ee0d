/*
 * Binding converter that multiplies a number by a factor given in the parameter, through two
 * shared instances: Instance works on boxed doubles and IntInstance on boxed ints. Bad input is
 * traced and returns UnsetValue, and conversion back is refused.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class MultiplicationConverter : IValueConverter
	{
		private readonly bool m_isIntegerMultiplication;

		private static readonly MultiplicationConverter ms_instance = new MultiplicationConverter();

		private static readonly MultiplicationConverter ms_intInstance = new MultiplicationConverter(isIntegerMultiplication: true);

		public static MultiplicationConverter Instance => ms_instance;

		public static MultiplicationConverter IntInstance => ms_intInstance;

		/// <summary>
		/// Private, so the two static instances are the only ones.
		/// </summary>
		private MultiplicationConverter(bool isIntegerMultiplication = false)
		{
			m_isIntegerMultiplication = isIntegerMultiplication;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The boxed type must match the mode exactly: a null value, or an int given to
			// Instance, is rejected.
			if (m_isIntegerMultiplication && !(value is int))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter.IntInstance: value must be an int");
				return DependencyProperty.UnsetValue;
			}
			if (!m_isIntegerMultiplication && !(value is double))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: value must be a double");
				return DependencyProperty.UnsetValue;
			}
			// The factor is read with the invariant culture, as XAML writes it; a null parameter
			// cannot be parsed and is traced.
			if (double.TryParse(System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double result))
			{
				if (!m_isIntegerMultiplication)
				{
					// Example: 3.0 with parameter "1.5" gives 4.5.
					return (double)value * result;
				}
				// The factor is truncated toward zero before multiplying, so value 5 with
				// parameter "2.7" gives 10, not 13.5.
				return (int)value * (int)result;
			}
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: Cannot parse parameter to double");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
