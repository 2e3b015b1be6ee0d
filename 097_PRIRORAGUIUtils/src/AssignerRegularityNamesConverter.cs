/*
 * Turns AssignerRegularity values into display names for WPF bindings and turns names back into
 * values, both through AssignerRegularityNamesHelper. Each instance fixes at construction whether
 * Convert uses the full or the shorter full display name. Instance and ShorterNameInstance are the
 * two shared instances, so a binding can pick either form without creating its own converter.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
namespace PRIRORA.GUIUtils
{
    public sealed class AssignerRegularityNamesConverter : IValueConverter
    {
        public AssignerRegularityNamesConverter(bool preferShorterName = false)
        {
            m_preferShorterName = preferShorterName;
        }
        public static AssignerRegularityNamesConverter Instance => s_instance;

        public static AssignerRegularityNamesConverter ShorterNameInstance => s_shorterNameInstance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // The check compares the exact runtime type, so only a boxed AssignerRegularity
            // passes. Anything else is traced and yields UnsetValue, so the binding falls back to
            // its default.
            if (value.GetType() != typeof(AssignerRegularity))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "AssignerRegularityNamesConverter.Convert: Unexpected value type");
                return DependencyProperty.UnsetValue;
            }

            var regularity = (AssignerRegularity)value;
            return !m_preferShorterName
                ? AssignerRegularityNamesHelper.FullDisplayName(regularity)
                : AssignerRegularityNamesHelper.ShorterFullDisplayName(regularity);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // Only string input is parsed, and the result comes straight from GetRegularity.
            if (value.GetType() != typeof(string))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "AssignerRegularityNamesConverter.ConvertBack: Unexpected value type");
                return DependencyProperty.UnsetValue;
            }

            return AssignerRegularityNamesHelper.GetRegularity((string)value);
        }

        /// <summary>
        /// Set once in the constructor. False selects FullDisplayName and true selects
        /// ShorterFullDisplayName.
        /// </summary>
        private readonly bool m_preferShorterName;
        private static readonly AssignerRegularityNamesConverter s_instance = new AssignerRegularityNamesConverter();

        private static readonly AssignerRegularityNamesConverter s_shorterNameInstance =
            new AssignerRegularityNamesConverter(true);
    }
}
