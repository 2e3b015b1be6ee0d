using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace PRIRORA.GUIUtils.Operator
{
    /// <summary>
    /// Converter that selects one of two styles depending on a boolean value.
    /// </summary>
    public class BoolToStyleConverter : IValueConverter
    {
        private Style _trueStyle;
        private Style _falseStyle;

        #region Public properties

        /// <summary>
        /// Gets or sets the style returned for a true value.
        /// </summary>
        /// <value>The style for true.</value>
        public Style TrueStyle
        {
            get { return _trueStyle; }
            set { _trueStyle = value; }
        }

        /// <summary>
        /// Gets or sets the style returned for a false value.
        /// </summary>
        /// <value>The style for false.</value>
        public Style FalseStyle
        {
            get { return _falseStyle; }
            set { _falseStyle = value; }
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Does the actual convert.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Style of specified type.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool bValue;

            // Anything that is not a boxed bool, including null, is rejected, and UnsetValue tells
            // the binding to fall back to its default.
            if ((value != null) && (value is Boolean))
            {
                bValue = (bool)value;
            }
            else
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | value must be non-null.");
                return DependencyProperty.UnsetValue;
            }

            // Both styles are required even though only one is returned, so a missing style is
            // reported whichever way the value goes.
            if (this.TrueStyle == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | TrueStyle must be non-null.");
                return DependencyProperty.UnsetValue;
            }


            if (this.FalseStyle == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | FalseStyle must be non-null.");
                return DependencyProperty.UnsetValue;
            }


            return (bValue == false ? this.FalseStyle : this.TrueStyle);
        }

        /// <summary>
        /// Does the oppsite of a normal convert, called when updating source in a two way binding.
        /// Not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Nothing.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter: ConvertBack not supported");
            // Returning UnsetValue leaves the source unchanged in a two-way binding.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
