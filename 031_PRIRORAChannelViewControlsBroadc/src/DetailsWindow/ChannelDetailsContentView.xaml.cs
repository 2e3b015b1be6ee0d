/*
 * Code-behind for a content control whose constructor only loads its XAML-defined layout; it holds
 * no logic or state.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    public partial class ChannelDetailsContentView : ContentControl
    {
        public ChannelDetailsContentView()
        {
            InitializeComponent();
        }
    }
}
