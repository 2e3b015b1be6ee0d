/*
 * Binding converter that passes a boxed signed number to RangeLimitHelper.RangeLimit, with the
 * bounds 0 and 100 in that number's own type, and passes values back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using PRIRORA.UtilsLib.Ranges;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class PercentageRangeLimitConverter : IValueConverter
	{
		private const sbyte MinPercentage = 0;

		private const sbyte MaxPercentage = 100;

		private static readonly PercentageRangeLimitConverter s_instance = new PercentageRangeLimitConverter();

		public static PercentageRangeLimitConverter Instance => s_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null returns null without a trace.
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			// Types are matched exactly, so byte, ushort, uint, ulong and non-numeric values reach
			// the traced UnsetValue result; a boxed int 150 goes to the int overload with bounds 0
			// and 100.
			if (type == typeof(float))
			{
				return RangeLimitHelper.RangeLimit((float)value, 0f, 100f);
			}
			if (type == typeof(double))
			{
				return RangeLimitHelper.RangeLimit((double)value, 0.0, 100.0);
			}
			if (type == typeof(decimal))
			{
				return RangeLimitHelper.RangeLimit((decimal)value, 0m, 100m);
			}
			if (type == typeof(sbyte))
			{
				return RangeLimitHelper.RangeLimit((sbyte)value, (sbyte)0, (sbyte)100);
			}
			if (type == typeof(short))
			{
				return RangeLimitHelper.RangeLimit((short)value, (short)0, (short)100);
			}
			if (type == typeof(int))
			{
				return RangeLimitHelper.RangeLimit((int)value, 0, 100);
			}
			if (type == typeof(long))
			{
				return RangeLimitHelper.RangeLimit((long)value, 0L, 100L);
			}
			ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "PercentageRangeLimitConverter: Cannot perform RangeLimit() conversion on supplied value");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value is returned as is, without applying the bounds again.
			return value;
		}
	}
}
