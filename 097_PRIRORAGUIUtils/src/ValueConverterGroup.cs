/*
 * Value converter that chains the converters it holds, feeding each one's output to the next in
 * list order. An empty group returns the value unchanged, and any exception is traced and yields
 * UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class ValueConverterGroup : List<IValueConverter>, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Every stage receives the final targetType and the same parameter, and an
				// UnsetValue from one stage is passed on to the next.
				return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
			}
			catch (Exception ex)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ValueConverterGroup: Convert failed with {0}", new object[1] { ex.ToString() });
				return DependencyProperty.UnsetValue;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ValueConverterGroup: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
