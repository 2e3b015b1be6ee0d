/*
 * Code-behind whose constructor only loads its XAML markup; no other logic.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    public partial class ChannelDetailsMenuButtonsView
    {
        public ChannelDetailsMenuButtonsView()
        {
            InitializeComponent();
        }
    }
}
