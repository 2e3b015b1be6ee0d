using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils.Collections
{
	/// <summary>
	/// Retrieve the element at index of parameter from the collection passed in as the value to be converted.
	/// If the element type needs boxing, it's boxed here since the boxing is transparent to XAML.
	/// </summary>
	public abstract class ElementAtIndexConverter<TValueType> : ElementAtIndexConverter<TValueType, TValueType>
	{
		protected sealed override TValueType ConvertValue(TValueType value)
		{
			return value;
		}
	}

	/// <summary>
	/// Retrieve the element at index of parameter from the collection passed in as the value to be converted.
	/// </summary>
	public abstract class ElementAtIndexConverter<TElementValueType, TReturnValue> : IValueConverter
	{
		protected abstract TReturnValue ConvertValue(TElementValueType value);

		/// <summary>
		/// This is mostly useful for the case of things like bool when false is not useful as default value so we can return null instead.
		/// </summary>
		protected virtual TReturnValue DefaultValue()
		{
			return default(TReturnValue);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return DependencyProperty.UnsetValue;
			}
			// Element type must match exactly through IEnumerable covariance; a list of value
			// types such as int does not pass as IEnumerable of object.
			var enumerable = value as IEnumerable<TElementValueType>;
			if (enumerable == null)
			{
				global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: conversion requires an enumerable value argument", "GetType");
				return DependencyProperty.UnsetValue;
			}

			// The index may be a string parsable as Int16 or a boxed short; a boxed int is
			// rejected.
			short index;
			var indexStr = parameter as string;
			if (indexStr == null || !short.TryParse(indexStr, out index))
			{
				if (parameter is short)
				{
					index = (short)parameter;
				}
				else
				{
					global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: {1} must be specified in parameter", "GetType", "Int16");
					return DependencyProperty.UnsetValue;
				}
			}
			// The whole sequence is copied on every call, so cost grows with the collection size.
			var valueList = enumerable.ToList();
			if (index < 0 || index >= valueList.Count)
			{
				// Out-of-range indexes return the default instead of failing, so shrinking
				// collections do not break bindings.
				return DefaultValue();
			}

			return ConvertValue(valueList[index]);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ElementAtIndexConverter: convert-back is not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
