using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// An entry box for an IP address (the setup menu's backup surface settings, 150): <see cref="NumberUrl"/> is the
    /// address, bound both ways by default; the box shows it, and text typed into it becomes the address.
    /// </summary>
    public class IpDataEntry : PriroraTextBox
    {
        public static readonly DependencyProperty NumberUrlProperty =
            DependencyProperty.Register(nameof(NumberUrl), typeof(string), typeof(IpDataEntry),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IpDataEntry()
        {
            SetBinding(TextProperty, new Binding(nameof(NumberUrl)) { Source = this, Mode = BindingMode.TwoWay });
        }

        public string NumberUrl
        {
            get { return (string)GetValue(NumberUrlProperty); }
            set { SetValue(NumberUrlProperty, value); }
        }
    }
}
