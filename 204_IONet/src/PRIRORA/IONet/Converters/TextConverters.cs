using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace PRIRORA.IONet.Converters
{
    /// <summary>
    /// The bound value as text; with no value, the parameter (the setup menu's setting tooltips: a setting's own name
    /// when it has one, else the field's header). Nothing is converted back.
    /// </summary>
    public class NullToStringConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() ?? parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// The features whose use the user's access level may deny, which a <see cref="BoolToTooltipConverter"/> names
    /// (the setup menu's remote device actions, 150).
    /// </summary>
    public enum TooltipPermissionLevel
    {
        DiagnosisMenuController,
        PowerOverEthernetCompatibilityMode,
        SnapshotMessageFilterMode,
        UseGeneralIoDeviceHelp,
    }

    /// <summary>
    /// A tooltip for a feature the user may or may not use: none while the bound value is true (it may be used), else
    /// a text naming the feature (the <see cref="TooltipPermissionLevel"/> given as parameter) that the current access
    /// level does not permit. Nothing is converted back.
    /// </summary>
    public class BoolToTooltipConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool permitted && permitted)
            {
                return null;
            }

            string feature = parameter is TooltipPermissionLevel level ? SplitWords(level.ToString()) : "This feature";
            return feature + " is not permitted at the current access level.";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        private static string SplitWords(string name)
        {
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }

    /// <summary>
    /// The key that a settings menu is listed under: its text (a menu given as text is its own key); no menu, no key.
    /// Nothing is converted back.
    /// </summary>
    public class SettingsMenuToKeyConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// A VLAN button's content from the VLAN number set (first value) and the VLANs that may be chosen (second value,
    /// items with a <c>Number</c>): the number, while it is one of them; else "-" (none set). Back: text that is a
    /// number becomes the VLAN number; the list is left as it is.
    /// </summary>
    public class VlanNumberToContentConverter : ConverterExtension, IMultiValueConverter
    {
        public const string NoVlan = "-";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object number = values != null && values.Length > 0 ? values[0] : null;
            var vlans = values != null && values.Length > 1 ? values[1] as IEnumerable : null;
            if (number == null || vlans == null)
            {
                return NoVlan;
            }

            string text = System.Convert.ToString(number, CultureInfo.InvariantCulture);
            bool listed = vlans.Cast<object>().Any(vlan =>
                string.Equals(System.Convert.ToString(vlan?.GetType().GetProperty("Number")?.GetValue(vlan), CultureInfo.InvariantCulture), text));
            return listed ? text : NoVlan;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var result = targetTypes.Select(type => Binding.DoNothing).ToArray();
            if (result.Length > 0 && int.TryParse(value as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            {
                result[0] = System.Convert.ChangeType(number, Nullable.GetUnderlyingType(targetTypes[0]) ?? targetTypes[0], CultureInfo.InvariantCulture);
            }

            return result;
        }
    }
}
