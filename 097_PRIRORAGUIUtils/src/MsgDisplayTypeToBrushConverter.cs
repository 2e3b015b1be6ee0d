namespace PRIRORA.GUIUtils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    using PRIRORA.DisplayUtils;

    /// <summary>
    /// This class acts as a Dspy <see cref="IValueConverter"/> for the 
    /// <see cref="MsgDisplayType"/> class.
    /// </summary>
    public sealed class MsgDisplayTypeToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Used for Standard and for any MsgDisplayType that has no entry in the table.
        /// </summary>
        private readonly Brush m_defaultBrush;
        private readonly Dictionary<MsgDisplayType, Brush> m_brushes;

        /// <summary>
        /// Returns a new <see cref="MsgDisplayTypeToBrushConverter"/> that will convert
        /// the supplied <see cref="MsgDisplayType"/> data to foreground values.
        /// </summary>
        public static MsgDisplayTypeToBrushConverter ForegroundInstance { get; } = new MsgDisplayTypeToBrushConverter(Brushes.White);

        /// <summary>
        /// Returns a new <see cref="MsgDisplayTypeToBrushConverter"/> that will convert
        /// the supplied <see cref="MsgDisplayType"/> data to background values.
        /// </summary>
        public static MsgDisplayTypeToBrushConverter BackgroundInstance { get; } = new MsgDisplayTypeToBrushConverter(Brushes.Transparent);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="defaultBrush">The brush to assign to the standard <see cref="MsgDisplayType"/></param>
        public MsgDisplayTypeToBrushConverter(Brush defaultBrush)
        {
            m_defaultBrush = defaultBrush;

            // Each instance builds its own table so that Standard maps to this instance's default
            // brush.
            m_brushes = new Dictionary<MsgDisplayType, Brush>
            {
                [MsgDisplayType.Alert] = Brushes.Red,
                [MsgDisplayType.Failure] = Brushes.DarkOrange,
                [MsgDisplayType.Global] = Brushes.CornflowerBlue,
                [MsgDisplayType.Prompt] = Brushes.ForestGreen,
                [MsgDisplayType.Status] = Brushes.BlueViolet,
                [MsgDisplayType.None] = Brushes.Transparent,
                [MsgDisplayType.Standard] = m_defaultBrush
            };
        }

        /// <summary>
        /// Converts a <see cref="MsgDisplayType"/> into the brush used to display it.
        /// </summary>
        /// <param name="value">The <see cref="MsgDisplayType"/> to convert.</param>
        /// <param name="targetType">The type of binding target property.</param>
        /// <param name="parameter">The parameter to use for the conversion.
        /// Any parameter value isn't currently used.</param>
        /// <param name="culture">The culture to use in the converter. This can be null.</param>
        /// <returns>The <see cref="Brush"/> for the <paramref name="value"/>, the default brush
        /// if there is no specific brush for it, or <see cref="System.Windows.DependencyProperty.UnsetValue"/>
        /// if the <paramref name="value"/> isn't a <see cref="MsgDisplayType"/>.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws for null or for any other type, and the catch returns
                // the unset value.
                MsgDisplayType displayType = (MsgDisplayType)value;
                if (m_brushes.ContainsKey(displayType))
                {
                    return m_brushes[displayType];
                }

                // Reached only for enum values that have no entry in the table.
                return m_defaultBrush;
            }
            catch (Exception)
            {
                global::GUIUtils.ConvertersTraceSource.Instance.TraceEvent(TraceEventType.Error, 0, "MsgDisplayTypeToBrushConverter: Cannot convert non-MsgDisplayType value!");
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }


        /// <summary>
        /// This converter is one way, this method is not implemented and
        /// null is always returned.
        /// </summary>
        /// <param name="value">The value to be converted back to what it was.</param>
        /// <param name="targetType">The target type to convert back to.</param>
        /// <param name="parameter">Independent of the converter parameter.</param>
        /// <param name="culture">The culture that should be used - can be null.</param>
        /// <returns>null, because the converter is one way only.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConvertersTraceSource.Instance.TraceEvent(TraceEventType.Error, 0, "MsgDisplayTypeToBrushConverter: Cannot convert backwards!");
            // Returns null, unlike the other converters, which return the unset value.
            return null;
        }
    }
}
