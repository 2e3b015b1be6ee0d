namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Generic converter class that converts a value (using a first degree function defined by constrants provided as parameters) into another value for binding.
    /// </summary>
    /// <remarks>
    /// The function is y = mx + c. m and c are given by the properties A and B (m may be overridden by the binding parameter) while x is derived from the binding.
    /// </remarks>
    public class FirstDegreeFunctionConverter : IValueConverter
    {
        /// <summary>
        /// Backing fields for the m and c constants.
        /// </summary>
        private double _m, _c;

        #region Public Properties

        /// <summary>
        /// Gets or sets m constant in function.
        /// </summary>
        /// <value>A value for m constant.</value>
        public double A
        {
            get
            {
                return this._m;
            }

            set
            {
                this._m = value;
            }
        }

        /// <summary>
        /// Gets or sets c constant in function.
        /// </summary>
        /// <value>A value for c constant.</value>
        public double B
        {
            get
            {
                return this._c;
            }

            set
            {
                this._c = value;
            }
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Function that converts a value to another value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter from within converter param.</param>
        /// <param name="culture">Culture to use.</param>
        /// <returns>Object of convert type with value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A convertible parameter replaces A for this call only. B is always taken from the
            // property. Example: A=2, B=1, value 3 gives 7.
            double m = this.ToDoubleOrDefault(parameter, this._m);
            double x = this.ToDoubleOrDefault(value, 0);

            // Always returns a double, whatever the targetType.
            return (m * x) + this._c;
        }

        /// <summary>
        /// Function that converts a value, back from another value.
        /// </summary>
        /// <param name="value">Value to convert back.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter from within converter param.</param>
        /// <param name="culture">Culture to use.</param>
        /// <returns>Object of convert type with value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double m = this.ToDoubleOrDefault(parameter, this._m);
            double y = this.ToDoubleOrDefault(value, 0);

            // This is the inverse of Convert. With m equal to 0, the double division gives
            // infinity or NaN rather than throwing.
            return (y - this._c) / m;
        }

        #endregion

        #region Non Public Methods

        /// <summary>
        /// Function to convert a value to a double, returning a default if the value is null or cannot be converted.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="defaultValue">Default value if checks failed.</param>
        /// <returns>Converted value.</returns>
        private double ToDoubleOrDefault(object value, double defaultValue)
        {
            double val;

            if (value != null)
            {
                try
                {
                    val = System.Convert.ToDouble(value);
                }
                catch (Exception)
                {
                    val = defaultValue;
                }
            }
            else
            {
                val = defaultValue;
            }

            return val;
        }

        #endregion
    }
}
