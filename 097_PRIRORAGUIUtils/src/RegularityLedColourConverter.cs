namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// This class acts as a Dspy <see cref="IValueConverter"/> for the 
    /// <see cref="AssignerRegularity" /> enum. 
    /// </summary>
    public sealed class RegularityLedColourConverter : IValueConverter
    {
        /// <summary>
        /// Returns a new instance of the RegularityLedColourConverter
        /// </summary>
        public RegularityLedColourConverter()
        {             
        }
        
        /// <summary>
        /// Gets the only instance of the <see cref="RegularityLedColourConverter"/>.
        /// </summary>
        private static readonly RegularityLedColourConverter s_instance = new RegularityLedColourConverter();

        /// <summary>
        /// Returns the shared instance of the <see cref="RegularityLedColourConverter"/>.
        /// </summary>
        public static RegularityLedColourConverter Instance => s_instance;


        /// <summary>
        /// Converts the <paramref name="value"/> into a <see cref="LedColourType"/>, or the unset value
        /// if the <paramref name="value"/> couldn't be cast to <see cref="AssignerRegularity"/>.
        /// </summary>
        /// <param name="value">An <see cref="AssignerRegularity"/> value with the regularity provided 
        ///            by the device this is used with.</param>
        /// <param name="targetType">This is not used in the conversion.</param>
        /// <param name="parameter">This is not used in the conversion.</param>
        /// <param name="culture">This is not used in the conversion.</param>
        /// <returns>A <see cref="LedColourType"/> that represents the colour to display,
        /// or the unset value if the value is incorrect.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AssignerRegularity regularity)
            {
                if (regularity == AssignerRegularity.BothGroupAndSelectSpecific || regularity == AssignerRegularity.OwnerGroupSingle)
                {
                    // These two regularities share one LED colour instead of each taking its own
                    // regularity colour.
                    return LedColourType.RegularityFilterSource;
                }
                else
                {
                    return ColourConstants.GetRegularityColour(regularity);
                }
            }

            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "RegularityLedColourConverter: Cannot convert a non-AssignerRegularity value");
            // Null or any non-AssignerRegularity value leaves the target unset.
            return DependencyProperty.UnsetValue;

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
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "RegularityLedColourConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
