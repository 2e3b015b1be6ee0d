/*
 * Converts between double and GridLength in either direction, choosing the direction only from
 * targetType, so Convert and ConvertBack behave the same. Inputs that do not match the expected
 * source type become Auto or NaN, and a target of any other type gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <see cref="GridLength"/> conversion to and from numbers and <see cref="GridLength.Auto"/>
    /// </summary>
    /// <example>
    /// <myControls:CollapsablePanel DockPanel.Dock="Left" Width="{Binding Path=SomeColumnWidth, Mode=OneWay, Converter={x:Static converter:GridLengthConverter.Instance}}">
    /// <ws4s:CollapsablePanel DockPanel.Dock="Right"  Visibility="{Binding RightTabletVisibility}" Width="{Binding Path=SomeColumnWidth, Converter={x:Static converter:GridLengthConverter.Instance}}">        
    /// </example>
    public class GridLengthConverter : IValueConverter
    {
        #region Construction
        public GridLengthConverter() { }
        #endregion // Construction


        #region Class Data

        /// <summary>
        /// Shared instance returned by Instance.
        /// </summary>
        private static readonly GridLengthConverter s_instance = new GridLengthConverter();

        #endregion // Class Data


        #region Instance

        public static GridLengthConverter Instance
        {
            get { return s_instance; }
        }

        #endregion // Instance

        #region IValueConverter Converters

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // double => GridLength
            if (targetType == typeof(GridLength))
            {
                // A null source gives Auto rather than a zero width.
                if (value == null)
                {
                    return GridLength.Auto;
                }
                // Only a boxed double is accepted: 120.0 becomes a 120-pixel GridLength, while an
                // int 120 or the string "120" becomes Auto.
                return value is double ? new GridLength((double)value) : GridLength.Auto;
            }

            // GridLength => double
            if (targetType == typeof(double))
            {
                // Value drops the unit, so both 2* and 2 pixels give 2; any non-GridLength input
                // gives NaN.
                return value is GridLength ? ((GridLength)value).Value : Double.NaN;
            }

            // Any other target type is not handled and gives null.
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Delegates, so the same targetType test decides the direction for both binding
            // directions.
            return ConvertBack(value, targetType, parameter, culture);
        }

        #endregion // IValueConverter Converters
    }
}
