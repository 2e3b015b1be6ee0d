namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using PRIRORA.GUIUtils.Text;
    using PRIRORA.UtilsLib.Strings;

    /// <summary>
    /// This class acts as a Dspy <see cref="IMultiValueConverter" /> for the
    /// <see cref="String" /> class.
    /// </summary>
    public sealed class StringCompactConverter : IMultiValueConverter
    {
        /// <summary>
        /// Creates a new instance of the StringCompactConverter
        /// </summary>
        public StringCompactConverter()
        {
        }


        /// <summary>
        /// Returns the shared instance of the <see cref="StringCompactConverter"/>
        /// </summary>
        public static StringCompactConverter Instance { get; } = new StringCompactConverter();


        /// <summary>
        /// Converts a <see cref="String" /> to another, shortened version.
        /// </summary>
        /// <param name="values">A <see cref="String" /> value to abbreviate and the <see cref="Visual"/> it is displayed in.</param>
        /// <param name="targetType">The datatype to convert to.</param>
        /// <param name="parameter">The options of the conversion: "maximum width|font size|font weight|format string".</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>A shortened <see cref="String" />.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two inputs are required: the text and the Visual used to measure it.
            if (values.Length != 2)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringCompactConverter: incorrect number of input values");
                return DependencyProperty.UnsetValue;
            }

            string inputString = values[0] as string;
            Visual visual = values[1] as Visual;
            if (visual == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringCompactConverter: a Visual must be specified");
                return DependencyProperty.UnsetValue;
            }

            // A null or non-string text skips shortening and returns null.
            if (inputString != null)
            {
                var parameterAsString = parameter as string;

                // An empty parameter returns the text unchanged.
                if (!string.IsNullOrWhiteSpace(parameterAsString))
                {
                    // Get the parameter options
                    var parameters = parameterAsString.Split('|');
                    // Defaults: font size 11, normal weight, no width limit.
                    var fontSize = 11;
                    var fontWeight = FontWeights.Normal;
                    int maxWidth = int.MaxValue;

                    if (parameters.Length > 3)
                    {
                        // Format the input string
                        var formatString = parameters[3];
                        try
                        {
                            // A format string such as "[{0}]" is applied before measuring, so any
                            // extra characters count toward the width.
                            inputString = string.Format(CultureInfo.InvariantCulture, formatString, inputString);
                        }
                        catch (Exception)
                        {
                            // A bad format string leaves the text unformatted and the conversion
                            // goes on.
                            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Information, 0, $"StringCompactConverter: Invalid format string: {formatString}");
                        }
                    }

                    if (parameters.Length > 2)
                    {
                        // Select the font weight
                        switch (parameters[2])
                        {
                            case "Bold":
                                fontWeight = FontWeights.Bold;
                                break;
                            case "Regular":
                                fontWeight = FontWeights.Regular;
                                break;
                            default:
                                // Only "Bold" and "Regular" are recognised; anything else,
                                // including an empty field, keeps Normal.
                                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Information, 0, $"StringCompactConverter: Font weight of {parameters[2]} not handled, defaulting to Normal");
                                break;
                        }
                    }

                    if (parameters.Length > 1)
                    {
                        fontSize = GetIntParameter(parameters[1], "Font Size", fontSize);
                    }

                    // Split always returns at least one part, so this branch always runs and the
                    // else never does.
                    if (parameters.Length > 0)
                    {
                        maxWidth = GetIntParameter(parameters[0], "Maximum width", maxWidth);
                    }
                    else
                    {
                        global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Warning, 0, "StringCompactConverter: wrong number of parameters supplied");
                    }

                    //// Do the conversion
                    inputString = StringCompactConverter.Compact(visual, inputString, maxWidth, fontSize, fontWeight);
                }
            }

            return inputString;
        }

        /// <summary>
        /// Attempts to return the value as an integer, otherwise returns the default value
        /// </summary>
        /// <param name="value">The string to try</param>
        /// <param name="name">The name of the value to use in error messages</param>
        /// <param name="defaultValue">Default number to return if the value isn't an integer</param>
        /// <returns>value as an int, or the default value if this cannot be achieved</returns>
        private static int GetIntParameter(string value, string name, int defaultValue)
        {
            try
            {
                // Convert.ToInt32 returns 0 for a null string and throws for non-numeric text,
                // which falls back to the default.
                return System.Convert.ToInt32(value);
            }
            catch (Exception)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Information, 0, $"StringCompactConverter: {name} of {value} not handled, defaulting to {defaultValue}");
            }
            return defaultValue;
        }

        /// <summary>
        /// Compacts a string into a string that can fit in the specified width, by
        /// abbreviating words and removing vowels.
        /// </summary>
        /// <param name="visual">The visual the string is displayed in</param>
        /// <param name="displayString">A string to shorten</param>
        /// <param name="maxWidth">The max width that the string must fit in</param>
        /// <param name="fontSize">The font size that will be used</param>
        /// <param name="fontWeight">The font weight that will be used</param>
        /// <returns>The shorted string</returns>
        public static string Compact(Visual visual, string displayString, int maxWidth, int fontSize, FontWeight fontWeight)
        {
            string lastString = displayString;

            // Each pass measures the text and, if it is too wide, first tries word abbreviation
            // and then vowel removal.
            while (true)
            {
                // Check if we need to reduce
                var formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(visual,
                    displayString,
                    Brushes.Black,
                    fontSize);

                formattedText.SetFontWeight(fontWeight);

                // Width is measured with the given font size and weight, so the result depends on
                // the font actually displayed.
                if (formattedText.Width <= maxWidth)
                {
                    return displayString;
                }

                lastString = displayString;

                // Quit early if we only have one char
                if (displayString.Length <= 1)
                {
                    break;
                }

                // Try to abbreviate the string
                if (StringCompactLibrary.AbbreviateWords(lastString, out string result))
                {
                    // Try again
                    return StringCompactConverter.Compact(visual, result, maxWidth, fontSize, fontWeight);
                }

                // Cut off the vowels
                lastString = StringCompactLibrary.RemoveVowels(displayString, true);

                // Quit if we've removed all vowels
                if (string.IsNullOrEmpty(lastString))
                {
                    break;
                }

                displayString = lastString;
            }

            return lastString;
        }


        /// <summary>
        /// The conversion is one way so a backwards conversion isn't supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The unset value.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringCompactConverter: ConvertBack not supported");
            // Returns a one-element array whatever the number of target types.
            return new[] { DependencyProperty.UnsetValue };
        }
    }
}
