/*
 * Binding converter that hands a sequence and a positive block count, taken from the parameter, to
 * the SelfInterleave extension and returns its result. Each input check traces its own error and
 * returns UnsetValue, and conversion back is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using PRIRORA.UtilsLib;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class SelfInterleaveCollectionConverter : IValueConverter
	{
		private static readonly SelfInterleaveCollectionConverter ms_instance = new SelfInterleaveCollectionConverter();

		public static SelfInterleaveCollectionConverter Instance => ms_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: value must be non-null");
				return DependencyProperty.UnsetValue;
			}
			// Only sequences of reference types match through covariance; a List<int> is rejected
			// here.
			IEnumerable<object> enumerables = value as IEnumerable<object>;
			if (enumerables == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: Collection element order conversion requires a collection value argument");
				return DependencyProperty.UnsetValue;
			}
			// This check comes before parsing, so a null parameter gets its own message instead of
			// failing in the cast below.
			if (parameter == null)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: Number of interleaving blocks must be specified in parameter");
				return DependencyProperty.UnsetValue;
			}
			int result;
			if (parameter is string)
			{
				// int.TryParse without a culture uses the current culture and integer style, so
				// "3" parses but "3.0" does not.
				if (!int.TryParse(parameter as string, out result))
				{
					ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: Parameter must specify the number of interleaving blocks. \"{0}\" cannot be cast to int", parameter);
					return DependencyProperty.UnsetValue;
				}
			}
			else
			{
				try
				{
					// Unboxing needs a boxed int exactly; a boxed long 3L or double 3.0 throws
					// InvalidCastException and is traced below.
					result = (int)parameter;
				}
				catch (InvalidCastException)
				{
					ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: Parameter must specify the number of interleaving blocks as a value that can be cast to int");
					return DependencyProperty.UnsetValue;
				}
			}
			// Zero and negative counts, such as "0" or "-2", are rejected after parsing.
			if (result <= 0)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: Number of interleaving blocks must be greater than 0");
				return DependencyProperty.UnsetValue;
			}
			return enumerables.SelfInterleave(result);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SelfInterleaveCollectionConverter: De-interleaving elements is not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
