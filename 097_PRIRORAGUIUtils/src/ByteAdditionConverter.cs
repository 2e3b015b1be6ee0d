/*
 * Binding converter that adds a byte parameter to a byte value and returns the byte sum;
 * conversion back is refused and returns null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class ByteAdditionConverter : IValueConverter
	{
		private static readonly ByteAdditionConverter ms_instance = new ByteAdditionConverter();

		public static ByteAdditionConverter Instance => ms_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ByteAdditionConverter.Convert: value must be non-null");
				return DependencyProperty.UnsetValue;
			}
			// Both must be boxed bytes, so a string parameter written in XAML such as "5" returns
			// UnsetValue here without a trace.
			if (value is byte && parameter is byte)
			{
				// The sum is cast back to byte, so in an unchecked context 200 plus 100 wraps to
				// 44.
				return (byte)((byte)value + (byte)parameter);
			}
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ByteAdditionConverter: ConvertBack not supported");
			return null;
		}
	}
}
