/*
 * Multi-value converter that runs the bound values through its items in list order, feeding each
 * result to the next item. Items that are neither kind of converter are skipped, and an exception
 * from any stage is traced and yields UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.UtilsLib;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class MultiValueConverterGroup : List<object>, IMultiValueConverter
	{
		/// <summary>
		/// The same targetType, parameter and culture go to every stage, and an empty group returns
		/// the input array itself.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				object o = value;
				foreach (object item in this)
				{
					if (item is IMultiValueConverter multiValueConverter)
					{
						// A multi-value stage gets the previous result as object[], or null when
						// that result is not an array.
						o = multiValueConverter.Convert(o as object[], targetType, parameter, culture);
						continue;
					}
					IValueConverter valueConverter = item as IValueConverter;
					if (valueConverter != null)
					{
						o = valueConverter.Convert(o, targetType, parameter, culture);
					}
				}
				return o;
			}
			catch (Exception ex)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiValueConverterGroup: Convert failed with {0}", new object[1] { ex.ToString() });
				return DependencyProperty.UnsetValue;
			}
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiValueConverterGroup: ConvertBack not supported");
			return null;
		}
	}
}
