/*
 * Derives a file browser row's date-time or check box column width from two bound flags, selection
 * and live state, with the column chosen by the converter parameter. The date-time standard width
 * is a plain double, while the check box standard width is a GridLength of which only the numeric
 * Value is used. Both are set before use. Results are pixel GridLengths, and any input that does
 * not fit yields DependencyProperty.UnsetValue after a trace.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class BoolToLiveFileBrowserColumnWidthConverter: IMultiValueConverter
    {
        double m_dateTimeColumnStdWidth;
        GridLength m_checkBoxColumnStdWidth;
        const string DateTimeColumnString = "DateTimeColumn";
        const string CheckBoxColumnString = "CheckBoxColumn";

        public BoolToLiveFileBrowserColumnWidthConverter()
        {
        }

        public double DateTimeColumnStdWidth
        {
            get { return m_dateTimeColumnStdWidth; }
            set { m_dateTimeColumnStdWidth = value; }
        }
        
        public GridLength CheckBoxColumnStdWidth
        {
            get { return m_checkBoxColumnStdWidth; }
            set { m_checkBoxColumnStdWidth = value; }
        }
        
        #region TwoWay-Converter Implementation
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0]: is item selected
            // values[1]: is item live (or has its autopause option been set)
            if(values[0] is bool isSelected && values[1] is bool isLive)
            {
                var columnName = parameter as string;
                // A null or non-string parameter skips the switch and reaches the same final
                // trace.
                if(columnName != null)
                {
                    switch(columnName)
                    {
                        case DateTimeColumnString:
                            // With DateTimeColumnStdWidth 150 and CheckBoxColumnStdWidth 24, a
                            // live row gets 0, an unselected row gets 150 and a selected row gets
                            // 126. Together with the 24-wide check box, a selected row still spans
                            // 150.
                            if(isLive)
                            {
                                return new GridLength(0);       // Don't show date & time for a live item
                            }
                            if(!isSelected)
                            {
                                return new GridLength(DateTimeColumnStdWidth);      // for non-selected items, the DateTime Column is wider, and the checkbox col isn't seen
                            }
                            return new GridLength(DateTimeColumnStdWidth - CheckBoxColumnStdWidth.Value);
                        case CheckBoxColumnString:
                            // The check box column appears only on selected rows, whether live or
                            // not.
                            if(isSelected)
                            {
                                return new GridLength(CheckBoxColumnStdWidth.Value);
                            }
                            return new GridLength(0);
                        default:
                            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, String.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert non-string value to GridLength. value is {0}", parameter));
                            return DependencyProperty.UnsetValue;
                    }
                }
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, String.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert the values array to GridLength. Values array is {0}", (object)values));
            return DependencyProperty.UnsetValue;
            
        }

        /// <summary>
        /// Conversion isn't needed. Do nothing
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToFileBrowserColumnWidthConverter: ConvertBack not supported");
            return new object[] {DependencyProperty.UnsetValue, DependencyProperty.UnsetValue};            
        }
        #endregion
    }
}
