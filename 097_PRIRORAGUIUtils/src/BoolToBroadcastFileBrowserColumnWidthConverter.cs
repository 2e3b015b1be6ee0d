/*
 * Turns four bound inputs of a file browser row (selection, auto-pause, live state and pane type)
 * into the width of one of three columns, with the column chosen by the converter parameter. The
 * three standard widths are set as properties before use, and every width returned is derived from
 * them. Only their numeric Value is read, so a star or auto standard width still yields a pixel
 * length. Unusable inputs produce DependencyProperty.UnsetValue, which is traced unless every
 * input is itself unset.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using PRIRORA.NetworkTypes;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class BoolToBroadcastFileBrowserColumnWidthConverter: IMultiValueConverter
    {
        GridLength m_dateTimeColumnStdWidth;
        GridLength m_checkBoxColumnStdWidth;
        GridLength m_summaryColumnStdWidth;
        /// <summary>
        /// These are the column names expected in the converter parameter; any other parameter,
        /// including null, ends in the default case.
        /// </summary>
        const string DateTimeColumnString = "DateTimeColumn";
        const string CheckBoxColumnString = "CheckBoxColumn";
        const string SummaryColumnString = "SummaryColumn";

        public BoolToBroadcastFileBrowserColumnWidthConverter()
        {
        }

        public GridLength DateTimeColumnStdWidth
        {
            get { return m_dateTimeColumnStdWidth; }
            set { m_dateTimeColumnStdWidth = value; }
        }
        
        public GridLength CheckBoxColumnStdWidth
        {
            get { return m_checkBoxColumnStdWidth; }
            set { m_checkBoxColumnStdWidth = value; }
        }
        
        public GridLength SummaryColumnStdWidth
        {
            get { return m_summaryColumnStdWidth; }
            set { m_summaryColumnStdWidth = value; }
        }

        #region TwoWay-Converter Implementation
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than four values cannot supply every input below, so the binding gets
            // UnsetValue; values beyond the fourth are ignored.
            if(values.Length < 4)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToBroadcastFileBrowserColumnWidthConverter: There should be 4 value inputs to this converter");
                return DependencyProperty.UnsetValue;
            }

            // Order of items in the array:
            // values[0]: is item selected
            // values[1]: has its autopause option been set
            // values[2]: is item live
            // values[3]: BrowserPaneType

            if(values[0] is bool isSelected && values[1] is bool isAutoPause && values[2] is bool isLive && values[3] is BrowserPaneType paneType)
            {
                // With DateTimeColumnStdWidth 120 and CheckBoxColumnStdWidth 24, an auto-paused
                // row gets 0, a selected row or any Navigator row gets 96, and other rows get 120.
                // The check box column takes 24 only when the row is selected, so a selected row
                // still spans 120 across the two columns.
                switch(parameter as string)
                {
                    case DateTimeColumnString:
                        if(isAutoPause)
                        {
                            return new GridLength(0);       // paused items display their paused timestamp in BroadcastFileSummary
                        }
                        if(isSelected || paneType == BrowserPaneType.Navigator)
                        {
                            return new GridLength(DateTimeColumnStdWidth.Value - CheckBoxColumnStdWidth.Value);
                        }
                        return new GridLength(DateTimeColumnStdWidth.Value);
                    case CheckBoxColumnString:
                        if(isSelected)
                        {
                            return new GridLength(CheckBoxColumnStdWidth.Value);
                        }
                        return new GridLength(0);
                    case SummaryColumnString:
                        // Auto-paused rows that are not live widen the summary by the check box
                        // width, so a summary width of 200 becomes 200 + 24 = 224.
                        if(isAutoPause && !isLive)
                        {
                            return new GridLength(SummaryColumnStdWidth.Value + CheckBoxColumnStdWidth.Value);
                        }
                        return new GridLength(SummaryColumnStdWidth.Value);
                    default:
                        ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, String.Format("BoolToBroadcastFileBrowserColumnWidthConverter.Convert: Cannot convert non-string value to GridLength. value is {0}", parameter));
                        return DependencyProperty.UnsetValue;
                }
            }


            // When every input is still unset, as while bindings are being set up, this returns
            // UnsetValue without logging; any other type mismatch is traced.
            if(values.All(_ => _ == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, String.Format("BoolToBroadcastFileBrowserColumnWidthConverter.Convert: Cannot convert the values array to GridLength. Values array is {0}", (object)values));
            return DependencyProperty.UnsetValue;
            
        }

        /// <summary>
        /// Conversion isn't needed. Do nothing
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Widths flow only from the sources to the target, so going back logs an error and
            // hands unset values to the binding.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "BoolToBroadcastFileBrowserColumnWidthConverter: ConvertBack not supported");
            return new object[] {DependencyProperty.UnsetValue, DependencyProperty.UnsetValue};            
        }
        #endregion
    }
}
