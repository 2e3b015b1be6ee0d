/*
 * Reports whether a bound OscDeviceType equals the one given as the converter parameter, returning
 * a boxed bool. Any other combination of inputs gives UnsetValue, and back-conversion always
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
  public class DeviceTypeToBoolConverter : IValueConverter
  {
    /// <summary>
    /// Shared instance that callers can reuse instead of creating their own.
    /// </summary>
    public static DeviceTypeToBoolConverter Instance = new DeviceTypeToBoolConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Both must already be OscDeviceType values; a plain string parameter fails this test.
      if (value is NetTypes.OSC.OscDeviceType &&
          parameter is NetTypes.OSC.OscDeviceType) {
        NetTypes.OSC.OscDeviceType deviceType = (NetTypes.OSC.OscDeviceType) value;
        NetTypes.OSC.OscDeviceType TargetType = (NetTypes.OSC.OscDeviceType) parameter;

        return deviceType == TargetType;
      }

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return DependencyProperty.UnsetValue;
    }
  }
}
