using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter to convert an int to a string for display purposes, if a parameter
    /// contains CHANNEL will assume this is a Solo Feed (Main, Solo, PFL) channel and add "CH" to it,
    /// The other option INF &lt;int&gt;, means the Control is a knob and if it is greater than the &lt;int&gt;
    /// the Knob will read INFINITY
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public sealed class IntStringFormatter : IValueConverter
    {
        private static readonly IntStringFormatter s_instance = new IntStringFormatter();

        public static IntStringFormatter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value should, by design, be an integer

            if (parameter != null)
            {
                string proposedIntFormat = parameter.ToString();

                // Handle INIFINITY replacement on Knobs containing 'INF' in the string
                int infThreshold = -1; // default conversion to string
                // "INF" and the digits after it are cut off before formatting, so "{0:0}INF100"
                // formats with "{0:0}" and threshold 100.
                if (proposedIntFormat.Contains("INF"))
                {
                    // A failed parse leaves the threshold at zero, which turns the INFINITY rule
                    // off.
                    _ = int.TryParse(proposedIntFormat.Substring(proposedIntFormat.IndexOf("INF", StringComparison.Ordinal) + "INF".Length), out infThreshold);
                    proposedIntFormat = proposedIntFormat.Substring(0, proposedIntFormat.IndexOf("INF", StringComparison.Ordinal));
                }

                // Handle CH special string addition, Format Strings with named modifiers not allowed in Multibinding Converter Parameters
                string specialStringPrefix = "";
                // "CHANNEL" and everything after it are cut off, so "{0:00}CHANNEL" formats with
                // "{0:00}".
                if (proposedIntFormat.Contains("CHANNEL"))
                {
                    specialStringPrefix = "CHANNEL";
                    proposedIntFormat = proposedIntFormat.Substring(0, proposedIntFormat.IndexOf("CHANNEL", StringComparison.Ordinal));
                }

                // If nothing is left after removing the markers, the value's own ToString is used.
                if (!string.IsNullOrWhiteSpace(proposedIntFormat))
                {
                    if (!string.IsNullOrEmpty(specialStringPrefix))
                    {
                        if (specialStringPrefix == "CHANNEL")
                        {
                            if (value is int val)
                            {
                                // Zero or negative channels show "CH ---"; 7 with "{0:00}" gives
                                // "CH 07".
                                return val <= 0 ? "CH ---" : "CH " + string.Format(culture, proposedIntFormat, val);
                            }

                            if (value is string valString)
                            {
                                // A string that does not parse leaves zero, so it also shows "CH
                                // ---".
                                _ = int.TryParse(valString, out int val2i);
                                return val2i <= 0 ? "CH ---" : "CH " + string.Format(culture, proposedIntFormat, val2i);
                            }

                            return "CH ---";
                        }
                    }
                    else
                    {
                        if (value is double double_value)
                        {
                            // The threshold compares with strict greater-than, so a value equal to
                            // the threshold is still printed as a number.
                            return infThreshold > 0 && double_value > infThreshold ? "INFINITY" : string.Format(culture, proposedIntFormat, double_value);
                        }

                        if (value is int int_value)
                        {
                            return infThreshold > 0 && int_value > infThreshold ? "INFINITY" : string.Format(culture, proposedIntFormat, int_value);
                        }
                    }
                }
            }

            // A null value throws here.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "IntStringFormatter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
