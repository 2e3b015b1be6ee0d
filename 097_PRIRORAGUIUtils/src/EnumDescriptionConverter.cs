/*
 * Binding converter that shows an enum value as the text of its DescriptionAttribute, or else as
 * the member name. The enum type comes from the value itself, or from the parameter when that is a
 * Type. Failures are traced and return UnsetValue, and conversion back is refused.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class EnumDescriptionConverter : IValueConverter
	{
		private static readonly EnumDescriptionConverter ms_instance = new EnumDescriptionConverter();

		public static EnumDescriptionConverter Instance => ms_instance;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == DependencyProperty.UnsetValue)
			{
				return DependencyProperty.UnsetValue;
			}
			try
			{
				if (value != null)
				{
					if (parameter == null)
					{
						// ToString gives the member name for defined values; a combined flags
						// value or an undefined number has no matching field, and the resulting
						// exception is caught below.
						string obj = value.ToString();
						DescriptionAttribute descriptionAttribute = (DescriptionAttribute)value.GetType().GetField(obj).GetCustomAttributes(typeof(DescriptionAttribute), inherit: false)
							.FirstOrDefault();
						if (descriptionAttribute != null)
						{
							return descriptionAttribute.Description;
						}
						return obj;
					}
					// A parameter that is not an enum Type, like a null value, skips both branches
					// and reaches the final trace.
					Type type = parameter as Type;
					if (type != null && type.IsEnum)
					{
						// The value may be the enum or its underlying integer; an undefined one
						// gives a null name, which GetField rejects.
						string name = Enum.GetName(type, value);
						DescriptionAttribute descriptionAttribute2 = (DescriptionAttribute)type.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), inherit: false)
							.FirstOrDefault();
						if (descriptionAttribute2 != null)
						{
							return descriptionAttribute2.Description;
						}
						return name;
					}
				}
			}
			catch (Exception ex)
			{
				ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: Unable to convert value to Enum description with {0}", new object[1] { ex });
				return DependencyProperty.UnsetValue;
			}
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: Unable to convert value to Enum description");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}
	}
}
