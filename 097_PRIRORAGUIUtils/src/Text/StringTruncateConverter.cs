/*
 * Binding converter that cuts a number of characters, given by the parameter, off the end of a
 * string.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace PRIRORA.GUIUtils.Text
{
	public sealed class StringTruncateConverter : IValueConverter
	{
		public static StringTruncateConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var stringValue = value as string;
			if (stringValue != null)
			{
				// Empty text, a missing parameter, a non-integer parameter or a count longer than
				// the string all return the text unchanged. Values that are not strings pass
				// through as they are.
				if (stringValue.Length == 0 || parameter == null)
				{
					return stringValue;
				}

				int numOfCharToTruncate;
				if (!int.TryParse(parameter.ToString(), out numOfCharToTruncate))
				{
					return stringValue;
				}

				if (numOfCharToTruncate > stringValue.Length)
				{
					return stringValue;
				}

				// For example, "Channel" with parameter 3 keeps 7 - 3 = 4 characters and gives
				// "Chan". A count equal to the length gives empty text.
				var numOfCharStay = stringValue.Length - numOfCharToTruncate;
				stringValue = stringValue.Substring(0, numOfCharStay);
			}

			return stringValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StringTruncateConverter: ConvertBack not supported");
			return System.Windows.DependencyProperty.UnsetValue;
		}

		private static readonly StringTruncateConverter s_instance = new StringTruncateConverter();
	}
}
