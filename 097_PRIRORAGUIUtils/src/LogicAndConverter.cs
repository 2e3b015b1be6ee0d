using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class LogicAndConverter : IMultiValueConverter
	{
		private static readonly LogicAndConverter ms_instance = new LogicAndConverter();

		public static LogicAndConverter Instance => ms_instance;

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// True only if every value is boxed true; an empty array gives true and a null element
			// gives false.
			return values.All((object r) => true.Equals(r));
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LogicAndConverter: ConvertBack not supported");
			return null;
		}
	}
}
