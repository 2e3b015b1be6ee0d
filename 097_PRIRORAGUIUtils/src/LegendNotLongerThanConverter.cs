namespace PRIRORA.GUIUtils
{
    using PRIRORA.NetworkTypes;

    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// This class acts as a Dspy <see cref="IValueConverter"/> for the 
    /// <see cref="PrepareEventArgs.LegendNotLongerThan" /> method.
    /// </summary>
    public sealed class LegendNotLongerThanConverter : IValueConverter
    {
        #region Instance

        /// <summary>
        /// One shared instance serves every binding; the converter keeps no state.
        /// </summary>
        private static readonly LegendNotLongerThanConverter s_instance = new LegendNotLongerThanConverter();

        public static LegendNotLongerThanConverter Instance => s_instance;

        #endregion Instance


        #region IValueConverter Members

        /// <summary>
        /// Converts a <see cref="string"/> array into a string.
        /// </summary>
        /// <param name="value">A <see cref="string" /> array, a null return value is a signal that no
        /// data has been set.</param>
        /// <param name="targetType">
        /// This is not used in the conversion
        /// </param>
        /// <param name="parameter">The maximum number of characters of the legend.</param>
        /// <param name="culture">This is not used in this conversion</param>
        /// <returns>If the value isn't null, the legend that is not longer than the maximum number
        /// of characters, an empty string is returned otherwise.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Check the source value
            if (value == null)
            {
                // A null value means no legend has been set, so an empty string is shown.
                return string.Empty;
            }

            // Check the parameter was set
            if (parameter == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LegendNotLongerThanConverter: max characters must be specified in parameter");
                return DependencyProperty.UnsetValue;
            }

            // Convert the source value;
            string[] labels;

            try
            {
                // The cast throws InvalidCastException for non-array values, so the catch below is
                // what handles a wrong type.
                labels = (string[])value;
            }
            catch (InvalidCastException)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LegendNotLongerThanConverter: value must specify legend strings that can be cast to string[]");
                return DependencyProperty.UnsetValue;
            }

            // Convert the parameter
            if (!Int32.TryParse(parameter.ToString(), out int maxNumberOfChars))
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LegendNotLongerThanConverter: parameter must specify a max number of characters that can be parsed to int");
                return DependencyProperty.UnsetValue;
            }

            return PrepareEventArgs.LegendNotLongerThan(labels, maxNumberOfChars, false);
        }

        /// <summary>
        /// This converter is one way, this method is not implemented and the
        /// <see cref="System.Windows.DependencyProperty.UnsetValue"/> is always returned.
        /// </summary>
        /// <param name="value">The value to be converted back to what it was.</param>
        /// <param name="targetType">The target type to convert back to.</param>
        /// <param name="parameter">Independent of the converter parameter.</param>
        /// <param name="culture">The culture that should be used - can be null.</param>
        /// <returns><see cref="System.Windows.DependencyProperty.UnsetValue" />, because the
        /// converter is one way only.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LegendNotLongerThanConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        #endregion IValueConverter Members
    }
}
