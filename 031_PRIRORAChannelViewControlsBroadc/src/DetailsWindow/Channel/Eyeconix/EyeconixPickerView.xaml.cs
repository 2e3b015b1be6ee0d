/*
 * WPF user control code-behind with no logic beyond loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Eyeconix
{
    /// <summary>
    /// Interaction logic for EyeconixPickerView.xaml
    /// </summary>
    public partial class EyeconixPickerView : UserControl
    {
        public EyeconixPickerView()
        {
            // Without this call the control renders empty.
            this.InitializeComponent();
        }
    }
}
