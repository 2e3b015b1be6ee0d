/*
 * Binding converter that narrows a sequence to the slice described by an ElementRangeSpecifier
 * parameter, using its StartIndex and Length; conversion back is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public class ElementRangeSelectionConverter : IValueConverter
	{
		private static readonly ElementRangeSelectionConverter ms_instance = new ElementRangeSelectionConverter();

		public static ElementRangeSelectionConverter Instance => ms_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value returns UnsetValue without a trace, unlike a value that is not a
			// sequence.
			if (value == null)
			{
				return DependencyProperty.UnsetValue;
			}
			// Covariance lets sequences of reference types match, but a List<int> is not an
			// IEnumerable<object> and is rejected.
			IEnumerable<object> enumerable = value as IEnumerable<object>;
			if (enumerable == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: conversion requires an enumerable value argument", typeof(ElementRangeSelectionConverter));
				return DependencyProperty.UnsetValue;
			}
			if (!(parameter is ElementRangeSpecifier))
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: {1} must be specified in parameter", typeof(ElementRangeSelectionConverter), typeof(ElementRangeSpecifier));
				return DependencyProperty.UnsetValue;
			}
			ElementRangeSpecifier r = (ElementRangeSpecifier)parameter;
			// The result is a deferred query over the source, evaluated on each enumeration.
			// Example: StartIndex 2 and Length 3 over ten items yield items 2 to 4; past the end
			// fewer items come back.
			return from x in enumerable.Skip(r.StartIndex).Take(r.Length)
			select x;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: convert-back is not supported", typeof(ElementRangeSelectionConverter));
			return DependencyProperty.UnsetValue;
		}
	}
}
