/*
 * Code-behind for the delay parameters user control, whose constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Delay
{
    /// <summary>
    /// Interaction logic for DelayParametersView.xaml
    /// </summary>
    public partial class DelayParametersView : UserControl
    {
        public DelayParametersView()
        {
            InitializeComponent();
        }
    }
}
