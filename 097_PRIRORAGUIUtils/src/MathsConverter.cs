namespace PRIRORA.GUIUtils
{
    using PRIRORA.Severity;

    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// A value converter that performs simple hard-coded arithmetic.
    /// </summary>
    public sealed class MathsConverter : IValueConverter
    {
        /// <summary>
        /// Only warnings and above are traced from this converter.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MathsConverter), System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Gets an instance of this maths converter.
        /// </summary>
        public static MathsConverter Instance => new MathsConverter();

        /// <summary>
        /// Converts a convert input by applying the formula specified in the
        /// <paramref name="parameter"/>.
        /// </summary>
        /// <param name="value">
        /// The datatype which is supplied to convert it using the arithmetic specified
        /// in the <paramref name="parameter"/>.
        /// </param>
        /// <param name="targetType">The type of binding target property.</param>
        /// <param name="parameter">The parameter to use for the conversion.
        /// The first character selects the arithmetic and the remainder is parsed as the
        /// operand applied to the <paramref name="value"/>. For example: "+2", "-4", "*8" and "/5"
        /// could be supplied as the parameter.</param>
        /// <param name="culture">The culture to use in the converter. This can be null.</param>
        /// <returns>
        /// The <paramref name="value"/> converted, which will either by a number,
        /// or <see cref="System.Windows.DependencyProperty.UnsetValue"/> if the <paramref name="value"/>
        /// couldn't be converted using the <paramref name="parameter"/>.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starts at 0, so a null, missing or one-character parameter returns 0 rather than the
            // unset value.
            double? returnValue = 0;

            // Cast the parameter to a string and get the
            // first character and parse the remainder of the parameter into a double
            string stringParameter = parameter as string;
            // At least two characters are needed: one operator and one operand, as in "+2".
            if (stringParameter != null && stringParameter.Length > 1)
            {
                double doubleValue;

                char firstChar = stringParameter[0];

                // Check if number is valid
                if (!double.TryParse(stringParameter.Substring(1, stringParameter.Length - 1), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleValue))
                {
                    // An operand that does not parse as a double gives the unset value, so "+x"
                    // never changes the value.
                    return System.Windows.DependencyProperty.UnsetValue;
                }

                try
                {
                    // Cast the input value to double
                    double doubleOriginalValue = System.Convert.ToDouble(value);

                    // Check the first character of the parameter to see what arithmetic to do
                    switch (firstChar)
                    {
                        case '+':
                            // Addition and subtraction return the magnitude, so 3 with "-5" gives
                            // 2, not -2.
                            returnValue = Math.Abs(doubleOriginalValue + doubleValue);
                            break;
                        case '-':
                            returnValue = Math.Abs(doubleOriginalValue - doubleValue);
                            break;
                        case '*':
                            returnValue = doubleOriginalValue * doubleValue;
                            break;
                        case '/':
                            // Division by zero does not throw for doubles; 4 with "/0" gives
                            // positive infinity.
                            returnValue = doubleOriginalValue / doubleValue;
                            break;
                        default:
                            // An unknown operator such as "%2" gives the unset value rather than
                            // 0.
                            return System.Windows.DependencyProperty.UnsetValue;
                    }
                }
                catch (Exception e)
                {
                    // After this warning the method still returns 0.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"{e.Message} due to invalid parameter");
                }
            }

            return returnValue;
        }

        /// <summary>
        /// This converter is one way, this method is not implemented and the
        /// <see cref="System.Windows.DependencyProperty.UnsetValue"/> is always returned.
        /// </summary>
        /// <param name="value">The value to be converted back to what it was.</param>
        /// <param name="targetType">The target type to convert back to.</param>
        /// <param name="parameter">Independent of the converter parameter.</param>
        /// <param name="culture">The culture that should be used - can be null.</param>
        /// <returns>
        /// <see cref="System.Windows.DependencyProperty.UnsetValue" />, because the
        /// converter is one way only.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Windows.DependencyProperty.UnsetValue;
    }
}
