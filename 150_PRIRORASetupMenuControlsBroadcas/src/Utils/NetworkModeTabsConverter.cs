using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Utils
{
    /// <summary>
    /// The tabs of the physical devices page's remote settings view, from (in this order) whether the user has
    /// authority over the network settings, the selected device, the IO setup module type, whether the console is a
    /// broadcast one, whether it is the master captain, the selected device's engine's system template holder, whether
    /// that engine has an advanced configuration controller and the device's frame layout. The settings are the
    /// selected device's, and only a user with authority edits them: with both, one tab showing the selected device;
    /// else none. Nothing is converted back.
    /// </summary>
    public class NetworkModeTabsConverter : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool userHasAuthority = values != null && values.Length > 0 && values[0] is bool authority && authority;
            object selectedItem = values != null && values.Length > 1 ? values[1] : null;
            if (!userHasAuthority || selectedItem == null || selectedItem == System.Windows.DependencyProperty.UnsetValue)
            {
                return new object[0];
            }

            return new[] { selectedItem };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(type => Binding.DoNothing).ToArray();
        }
    }
}
