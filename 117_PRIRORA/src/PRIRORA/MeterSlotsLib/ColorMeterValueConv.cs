using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Multiplies a meter's brush by a number: from a brush and an opacity (0 to 1) it gives the same brush with its
    /// opacity multiplied by that number. Anything else gives the first value back.
    /// </summary>
    public class ColorMeterValueConv : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length >= 2 && values[0] is Brush brush && values[1] is double factor)
            {
                Brush result = brush.Clone();
                result.Opacity = brush.Opacity * factor;
                result.Freeze();
                return result;
            }

            return values.Length > 0 ? values[0] : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
