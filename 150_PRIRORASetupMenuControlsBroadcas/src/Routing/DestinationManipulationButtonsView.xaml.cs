/*
 * Code-behind for a XAML-defined view: its constructor loads the markup through
 * InitializeComponent and adds no behaviour of its own here.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Routing;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    /// <summary>
    ///     Interaction logic for DestinationManipulationButtonsView.xaml
    /// </summary>
    public partial class DestinationManipulationButtonsView
    {
        public DestinationManipulationButtonsView()
        {
            InitializeComponent();
        }
    }
}
