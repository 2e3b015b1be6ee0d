/*
 * Code-behind for a XAML-defined view whose constructor only loads the markup through
 * InitializeComponent and adds no behaviour here.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Routing;
using PRIRORA.TempestUtils;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    /// <summary>
    ///     Interaction logic for PatchRoutingView.xaml
    /// </summary>
    public partial class PatchRoutingView
    {
        public PatchRoutingView()
        {
            InitializeComponent();
        }
    }
}
