using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIRORA.IONet.Views
{
    /// <summary>
    /// The label shown for a value (an enum member, as the setup menu's device list sorting menu, 150, lists them): its
    /// name with its words apart, "DeviceType" as "Device Type"; no value, no label. Nothing is converted back.
    /// </summary>
    public class EnumToLabelConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : Regex.Replace(value.ToString(), "(?<=[a-z0-9])(?=[A-Z])", " ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
