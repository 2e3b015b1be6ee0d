/*
 * Binding converter that returns the absolute value of a boxed signed number, keeping its numeric
 * type, through the shared Instance; conversion back is refused.
 */
using System;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class AbsConverter : IValueConverter
	{
		private static readonly AbsConverter s_instance = new AbsConverter();

		public static AbsConverter Instance => s_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null passes through as null and is not traced, unlike an unsupported type.
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			// Types are matched exactly, so byte, ushort, uint, ulong and non-numeric values reach
			// the traced UnsetValue result below. Example: a boxed double -3.5 gives the boxed
			// double 3.5.
			if (type == typeof(float))
			{
				return Math.Abs((float)value);
			}
			if (type == typeof(double))
			{
				return Math.Abs((double)value);
			}
			if (type == typeof(decimal))
			{
				return Math.Abs((decimal)value);
			}
			if (type == typeof(sbyte))
			{
				return Math.Abs((sbyte)value);
			}
			if (type == typeof(short))
			{
				return Math.Abs((short)value);
			}
			if (type == typeof(int))
			{
				return Math.Abs((int)value);
			}
			if (type == typeof(long))
			{
				return Math.Abs((long)value);
			}
			ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AbsConverter: Cannot perform Math.Abs() conversion on supplied value");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AbsConverter: Reversal of Math.Abs() is not valid");
			return DependencyProperty.UnsetValue;
		}
	}
}
