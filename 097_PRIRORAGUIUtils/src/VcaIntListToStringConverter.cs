namespace PRIRORA.GUIUtils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// This class acts as a Dspy <see cref="IValueConverter"/> for the 
    /// List{int} class. 
    /// </summary>
    public class VcaIntListToStringConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// The default maximum display count when one isn't provided
        /// to the converter.
        /// </summary>
        private const int DefaultMaxDisplayCount = 1;

        /// <summary>
        /// Creates a new instance of the VcaIntListToStringConverter
        /// </summary>
        public VcaIntListToStringConverter()
        {
        }

        #endregion


        #region Instance

        /// <summary>
        /// The shared instance of the <see cref="VcaIntListToStringConverter"/>.
        /// </summary>
        private static readonly VcaIntListToStringConverter s_instance = new VcaIntListToStringConverter();

        /// <summary>
        /// Returns the shared instance of the <see cref="VcaIntListToStringConverter"/>.
        /// </summary>
        public static VcaIntListToStringConverter Instance => s_instance;

        #endregion


        #region IValueConverter Members

        /// <summary>
        /// Converts a <see cref="List{int}"/> into a string.
        /// </summary>
        /// <param name="value">A <see cref="List{int}"/> value, a null return value is a signal that no
        /// data has been set.</param>
        /// <param name="targetType">
        /// This is not used in the conversion
        /// </param>
        /// <param name="parameter">This is the maximum amount of items that can be displayed, 
        /// currently this can be cast to an int or a string that evaluates to an int, see
        /// <see cref="Int32.TryParse(string, out int)"/></param>
        /// <param name="culture">This is not used in this conversion</param>
        /// <returns>If the value isn't null, a string typically set out like "1 2 3+", where
        /// 3 is the max display amount and the + is added if there are values left in the list.
        /// <see cref="DependencyProperty.UnsetValue"/> is returned if the value is null.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value is List<int> listValue == false)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "VcaIntListToStringConverter: Cannot convert this value '{0}' to string", value.GetType());
                return DependencyProperty.UnsetValue;
            }

            var maxDisplayCount = GetMaxDisplayNumberToUse(parameter);

            // The count is capped at the list length, so asking for 5 from [1,2] gives "1 2" with
            // no "+".
            maxDisplayCount = maxDisplayCount < listValue.Count ? maxDisplayCount : listValue.Count;

            return ConvertListToString(listValue, maxDisplayCount);
        }

        /// <summary>
        /// Determines the maximum number of display items that should be used with the conversion.
        /// </summary>
        /// <param name="parameter">The maximum number of items that the conversion should display,
        /// which is stored in the parameter</param>
        /// <returns>A number set to the parameter to use, if the parameter cannot be cast there is a fall back
        /// to the default value.</returns>
        private int GetMaxDisplayNumberToUse(object parameter)
        {
            // Without a usable parameter only one item is shown, so [4,7] becomes "4+".
            int calculatedMaxDisplayCount = DefaultMaxDisplayCount;

            if (parameter == null)
            {
                return calculatedMaxDisplayCount;
            }
            else if (parameter is string stringParameter)
            {
                // If it was provided as a string then we try parsing it into an int 
                if (Int32.TryParse(stringParameter, out calculatedMaxDisplayCount) == false)
                {
                    global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, $"VcaIntListToStringConverter: Parameter must specify the page size. \"{parameter}\" cannot be cast to int");
                }
            }
            else
            {
                // Otherwise if it's supplied as an int then try parsing it that way
                // if that fails we use the default
                try
                {
                    // Unboxing succeeds only for a boxed int; a boxed long or double fails and
                    // keeps the default of 1.
                    calculatedMaxDisplayCount = (int)parameter;
                }
                catch (InvalidCastException)
                {
                    global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "VcaIntListToStringConverter: Parameter must specify the page size as a value that can be cast to int");
                }
            }

            return calculatedMaxDisplayCount;
        }

        /// <summary>
        /// This method takes a list of int's and puts the first <paramref name="numberToList"/>
        /// of them, delimited with a space character, into a string.
        /// </summary>
        /// <param name="intList">The list of int's to convert.</param>
        /// <param name="numberToList">The number of items to display from the list.</param>
        /// <returns>The <paramref name="intList"/> converted to a string, with a "+" appended
        /// if there are items in the list that are not being displayed.</returns>
        private string ConvertListToString(List<int> intList, int numberToList)
        {
            StringBuilder result = new StringBuilder();
            var actualList = intList.ToArray();

            int length = actualList.Length;

            // A "+" marks hidden items: [1,2,3,4] with a limit of 3 gives "1 2 3+".
            bool extraValuesToAdd = numberToList < length ? true : false;

            // A zero or negative count skips the loop, leaving only "+" for a non-empty list or ""
            // for an empty one.
            for (int i = 0; i < numberToList; i++)
            {
                result.Append(actualList[i]);

                // A space goes between items only, never after the last.
                if (i + 1 < numberToList)
                {
                    result.Append(" ");
                }
            }

            // add an extra if there are extra items for VCA groups
            if (extraValuesToAdd)
            {
                result.Append("+");
            }

            return result.ToString();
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
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "VcaIntListToStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        #endregion IValueConverter Members
    }
}
