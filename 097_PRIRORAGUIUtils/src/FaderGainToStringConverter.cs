/*
 * Turns a double gain into display text: either infinity becomes "∞" and any other double becomes
 * its ToString text. A gain clamped to negative infinity by FaderGainConverter therefore shows as
 * "∞" with no minus sign. Any input that is not a double is traced as an error and yields
 * UnsetValue. The conversion is one-way, and a shared instance is exposed through Instance.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>
    /// Converts a double value into a string. If the value is positive or negative infinity
    /// the string is "∞" otherwise a string representation of the value.
    /// </para>
    /// </summary>
    public sealed class FaderGainToStringConverter : IValueConverter
    {
        #region Construction
        public FaderGainToStringConverter()
        {
        }
        #endregion // Construction

        #region Class data

        /// <summary>
        /// Shared instance returned by Instance.
        /// </summary>
        private static readonly FaderGainToStringConverter s_instance = new FaderGainToStringConverter();

        #endregion // Class data


        #region Methods - IValueConverter members
        public object Convert(object                               value,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            if (value is double doubleValue)
            {
                // IsInfinity covers both signs. ToString uses the current thread culture, not the
                // culture argument, so -12.5 may appear as "-12,5" where the comma is the decimal
                // separator; NaN appears as "NaN".
                return (double.IsInfinity(doubleValue)) ? "∞" : value.ToString();
            }
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "FaderGainToStringConverter: Cannot convert non-double value to fader gain string");
            // Covers null and any non-double value, including a gain that has already been
            // formatted as a string.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object                           value, 
                                  Type                             targetType, 
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            // No parsing of the text back to a gain: this logs and returns UnsetValue.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "FaderGainToStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
        #endregion // Methods - IValueConverter members

        #region Properties
        public static FaderGainToStringConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
