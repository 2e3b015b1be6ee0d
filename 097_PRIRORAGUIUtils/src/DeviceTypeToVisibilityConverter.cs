/*
 * Compares a bound OscDeviceType with the one given as the parameter and maps a match to Visible
 * and a mismatch to Hidden. Inputs of other types give UnsetValue, and back-conversion always
 * yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NetTypes = PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace PRIRORA.GUIUtils
{
    public class DeviceTypeToVisibilityConverter : IValueConverter{
        public static DeviceTypeToVisibilityConverter Instance = new DeviceTypeToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is NetTypes.OSC.OscDeviceType &&
                parameter is NetTypes.OSC.OscDeviceType) {
                NetTypes.OSC.OscDeviceType deviceType = (NetTypes.OSC.OscDeviceType) value;
                NetTypes.OSC.OscDeviceType TargetType = (NetTypes.OSC.OscDeviceType) parameter;

                // Hidden rather than Collapsed, so the element keeps its layout space while
                // invisible.
                return deviceType == TargetType ? Visibility.Visible : Visibility.Hidden;
            }

        // Reached when value or parameter is not an OscDeviceType, including null.
        return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
