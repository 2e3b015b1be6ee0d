/*
 * Code-behind for a details-window user control whose only work is having the constructor build
 * its content from the matching XAML definition.
 */
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for ChannelDetailsInsertView.xaml
    /// </summary>
    public partial class ChannelDetailsInsertView : UserControl
    {

        public ChannelDetailsInsertView()
        {
            InitializeComponent();
        }
    }
}
