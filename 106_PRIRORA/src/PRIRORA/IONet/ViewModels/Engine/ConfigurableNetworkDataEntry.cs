using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIRORA.IONet.ViewModels.Engine
{
    /// <summary>
    /// The entry of a device's network address and mask (the setup menu's engine IO page, 150): two boxes showing
    /// <see cref="NumberUrl"/> (the address) and <see cref="SubnetUrl"/> (the mask), both bound both ways by default,
    /// so text typed into them becomes the address and mask. <see cref="Networks"/> are the networks the device may be
    /// on, listed beside them.
    /// </summary>
    public class ConfigurableNetworkDataEntry : UserControl
    {
        public static readonly DependencyProperty NumberUrlProperty =
            DependencyProperty.Register(nameof(NumberUrl), typeof(string), typeof(ConfigurableNetworkDataEntry),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SubnetUrlProperty =
            DependencyProperty.Register(nameof(SubnetUrl), typeof(string), typeof(ConfigurableNetworkDataEntry),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty NetworksProperty =
            DependencyProperty.Register(nameof(Networks), typeof(IEnumerable), typeof(ConfigurableNetworkDataEntry),
                new FrameworkPropertyMetadata(null));

        public ConfigurableNetworkDataEntry()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(MakeBox(NumberUrlProperty));
            panel.Children.Add(MakeBox(SubnetUrlProperty));
            var networks = new ItemsControl();
            networks.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(Networks)) { Source = this });
            panel.Children.Add(networks);
            Content = panel;
        }

        public string NumberUrl
        {
            get { return (string)GetValue(NumberUrlProperty); }
            set { SetValue(NumberUrlProperty, value); }
        }

        public string SubnetUrl
        {
            get { return (string)GetValue(SubnetUrlProperty); }
            set { SetValue(SubnetUrlProperty, value); }
        }

        public IEnumerable Networks
        {
            get { return (IEnumerable)GetValue(NetworksProperty); }
            set { SetValue(NetworksProperty, value); }
        }

        private TextBox MakeBox(DependencyProperty property)
        {
            var box = new TextBox { MinWidth = 100 };
            box.SetBinding(TextBox.TextProperty, new Binding(property.Name) { Source = this, Mode = BindingMode.TwoWay });
            return box;
        }
    }
}
