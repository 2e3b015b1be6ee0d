namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows.Data;

    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes.MidiLib;


    /// <summary>
    /// This converter returns the same string as is used in the <see cref="MidiMessage"/> class
    /// for the individual <see cref="MidiMessage.Command"/> divisions
    /// </summary>
    public sealed class MidiMessageCommandNamesConverter : IValueConverter
    {
        /// <summary>
        /// One shared instance serves every binding, which is possible because the converter holds
        /// no state.
        /// </summary>
        private static readonly MidiMessageCommandNamesConverter s_instance = new MidiMessageCommandNamesConverter();


        /// <summary>
        /// Gets the only instance of this converter
        /// </summary>
        public static MidiMessageCommandNamesConverter Instance => s_instance;


        /// <summary>
        /// Converts the <see cref="MidiMessage.Command"/> into a string by using the known names.
        /// </summary>
        /// <param name="value">
        /// A <see cref="MidiMessage.Command"/> value, a null return value is a signal that no
        /// data has been set.
        /// </param>
        /// <param name="targetType">
        /// This is not used in the conversion
        /// </param>
        /// <param name="parameter">This is not used in the conversion</param>
        /// <param name="culture">This is not used in this conversion</param>
        /// <returns>
        /// If the value isn't null, a predefined string representing the
        /// <see cref="MidiMessage.Command"/> is returned, if the value is null then
        /// an empty string is returned.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value means no data has been set, so an empty label is shown.
            if (value == null)
            {
                return string.Empty;
            }
            else if (value.GetType() != typeof(MidiMessage.Command))
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MidiMessageCommandNamesConverter: Unexpected value type");
                // The type is compared exactly, so only a boxed MidiMessage.Command is accepted.
                return System.Windows.DependencyProperty.UnsetValue;
            }
            
            return MidiMessageCommandNames.FullDisplayName((MidiMessage.Command)value);
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MidiMessageCommandNamesConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
