/*
 * Code-behind with no logic of its own: the constructor only builds the control's content from its
 * XAML definition.
 */
using System.Windows.Controls;
using System.Windows;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for ChannelDetailsInputView.xaml
    /// </summary>
    public partial class ChannelDetailsInputView : UserControl
    {

        public ChannelDetailsInputView()
        {
            InitializeComponent();
        }
    }
}
