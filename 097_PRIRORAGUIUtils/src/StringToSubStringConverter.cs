using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter extracts a substring from a string
    /// Used in IO Card to extract .exe branch number
    /// Used on External Inputs dialogue control to extract 
    /// Surround as substring from Surround as String
    /// </summary>
    public class StringToSubStringConverter : IValueConverter
    {
        private string _endSplitString;

        private string _startSplitString;

        public string EndSplitString { get => _endSplitString; set => _endSplitString = value; }

        public string StartSplitString { get => _startSplitString; set => _startSplitString = value; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Extract 29 from v1.24.1 29 In Preview
            if (value is string valueString)
            {
                // Both split strings must be set, or a null reaches IndexOf and throws. If the
                // start marker is missing, IndexOf gives -1 and the start becomes its length minus
                // one.
                int start = valueString.IndexOf(StartSplitString) + StartSplitString.Length;
                int end = valueString.IndexOf(EndSplitString);

                // A missing end marker gives -1, which is below any start, so the whole string is
                // returned.
                if (start >= end)
                    return valueString;

                // With StartSplitString "." and EndSplitString " In", "v1.24.1 29 In Preview"
                // would use the first "." found.
                return valueString.Substring(start, end - start);
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, string.Format("StringToSubStringConverter.Convert: Cannot convert non-string value. value is {0}", value));
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "StringToSubStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
