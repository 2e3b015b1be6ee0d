/*
 * Clamps a fader gain for display: a double below -85 becomes negative infinity, and any other
 * double passes through as the same boxed object. Any input that is not a double is logged to the
 * shared converter trace source and yields UnsetValue, so the binding falls back instead of
 * failing. Writing back is refused the same way, and one shared instance is exposed through
 * Instance.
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
    /// Converts a double value into a value from same (when
    /// it is not less than -85), or negative infinity otherwise.
    /// </para>
    /// </summary>
    public sealed class FaderGainConverter : IValueConverter
    {
        #region Construction
        public FaderGainConverter()
        {
        }
        #endregion // Construction

        #region Class data

        /// <summary>
        /// Shared instance returned by Instance.
        /// </summary>
        private static readonly FaderGainConverter s_instance = new FaderGainConverter();

        #endregion // Class data


        #region Methods - IValueConverter members
        public object Convert(object                               value,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Only a boxed double matches, so an int, float or string gain goes to the error path.
            if (value is double doubleValue)
            {
                // The comparison is strict: -85 is returned unchanged, while -85.5 becomes
                // negative infinity. NaN compares false, so NaN is passed through unchanged.
                return (doubleValue < -85) ? double.NegativeInfinity : value;
            }
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "FaderGainConverter: Cannot convert non-double value to fader gain");
            // UnsetValue makes WPF use the binding's FallbackValue, or the target property's
            // default if none is set.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object                           value, 
                                  Type                             targetType, 
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            // Logs and returns UnsetValue instead of throwing, so a two-way binding does not
            // raise.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "FaderGainConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
        #endregion // Methods - IValueConverter members

        #region Properties
        public static FaderGainConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
