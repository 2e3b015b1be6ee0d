/*
 * Code-behind for the DAW control popout view, whose content and behaviour come entirely from its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.ChannelView.ViewModels.Broadcast;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.DawControl
{
    /// <summary>
    /// Interaction logic for DawControlPopoutView.xaml
    /// </summary>
    public partial class DawControlPopoutView : UserControl
    {
        public DawControlPopoutView()
        {
            // Builds the markup-defined element tree, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
