/*
 * Converts an LED colour value into the brush used to paint an icon, for one-way bindings. The
 * colour-to-brush table is built once in the static constructor: None and Energymode map to black,
 * and five colours come from application resources looked up by name. A colour whose resource was
 * not found then has no entry, so converting it yields DependencyProperty.UnsetValue, as does any
 * value that is not an LedColourType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.StatusStrip.Utils
{
	public sealed class LedColourToIconBrushConverter : IValueConverter
	{
		public static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LedColourToIconBrushConverter), SourceLevels.Information, !ProcessUtil.IsInDesignMode);
		private static readonly Dictionary<LedColourType, SolidColorBrush> s_iconBrushesByLedColour;
		/// <summary>
		/// One shared instance for bindings to reference; the table is static, so any instance
		/// converts the same way.
		/// </summary>
		public static LedColourToIconBrushConverter Instance { get; } = new LedColourToIconBrushConverter();

		static LedColourToIconBrushConverter()
		{
			s_iconBrushesByLedColour = new Dictionary<LedColourType, SolidColorBrush>
			{
				{LedColourType.None, Brushes.Black},
				{LedColourType.Energymode, Brushes.Black}
			};

			var x_brushResources = new List<Tuple<string, LedColourType>>()
			{
				new Tuple<string, LedColourType>("SolidBrush.IconRed", LedColourType.Red),
				new Tuple<string, LedColourType>("SolidBrush.IconYellow", LedColourType.Yellow),
				new Tuple<string, LedColourType>("SolidBrush.IconOrange", LedColourType.Orange),
				new Tuple<string, LedColourType>("SolidBrush.IconGreen", LedColourType.Green),
				new Tuple<string, LedColourType>("SolidBrush.IconWhite", LedColourType.White)
			};

			// Add found SolidColorBrush resources to s_iconBrushesByLedColour
			foreach ((string brushResourceName, LedColourType ledColourType) in x_brushResources)
			{
				// This relies on Application.Current and its resources existing when the static
				// constructor first runs; a resource of another type is treated as not found and
				// is only traced.
				if (Application.Current.TryFindResource(brushResourceName) is SolidColorBrush iconBrush)
				{
					s_iconBrushesByLedColour.Add(ledColourType, iconBrush);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, $"Could not find resource {brushResourceName}");
				}
			}
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((value is LedColourType x_ledColour) && s_iconBrushesByLedColour.TryGetValue(x_ledColour, out SolidColorBrush x_iconBrush))
				return x_iconBrush;
			// UnsetValue lets WPF use the binding's fallback value or the property default instead
			// of a brush.
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Do not support two way binding
			return DependencyProperty.UnsetValue;
		}
	}
}
