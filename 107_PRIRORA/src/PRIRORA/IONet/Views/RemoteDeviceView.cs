using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIRORA.IONet.Views
{
    /// <summary>
    /// A remote device's entry in a device list (the setup menu's physical devices page, 150): the device's name, from
    /// its view model (the data context). <see cref="ShowSelected"/> is whether the entry shows its selection and
    /// <see cref="NoiseActivated"/> whether it shows the device's activity; the list's style draws both.
    /// </summary>
    public class RemoteDeviceView : ContentControl
    {
        public static readonly DependencyProperty NoiseActivatedProperty =
            DependencyProperty.Register(nameof(NoiseActivated), typeof(bool), typeof(RemoteDeviceView), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ShowSelectedProperty =
            DependencyProperty.Register(nameof(ShowSelected), typeof(bool), typeof(RemoteDeviceView), new FrameworkPropertyMetadata(false));

        public RemoteDeviceView()
        {
            var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            name.SetBinding(TextBlock.TextProperty, new Binding("DeviceDomain.Name"));
            Content = name;
        }

        public bool NoiseActivated
        {
            get { return (bool)GetValue(NoiseActivatedProperty); }
            set { SetValue(NoiseActivatedProperty, value); }
        }

        public bool ShowSelected
        {
            get { return (bool)GetValue(ShowSelectedProperty); }
            set { SetValue(ShowSelectedProperty, value); }
        }
    }
}
