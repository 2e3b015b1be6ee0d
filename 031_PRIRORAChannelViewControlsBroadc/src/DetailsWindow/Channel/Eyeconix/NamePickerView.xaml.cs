/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Eyeconix
{
    /// <summary>
    /// Interaction logic for NamePickerView.xaml
    /// </summary>
    public partial class NamePickerView : UserControl
    {
        public NamePickerView()
        {
            // Builds and connects the elements declared in the markup.
            this.InitializeComponent();
        }
    }
}
