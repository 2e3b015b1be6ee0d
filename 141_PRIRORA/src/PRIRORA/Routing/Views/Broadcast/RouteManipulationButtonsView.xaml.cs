/*
 * User control whose code-behind does nothing beyond loading its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.Routing.Views.Broadcast
{
    public partial class RouteManipulationButtonsView : UserControl
    {
        public RouteManipulationButtonsView()
        {
            InitializeComponent();
        }
    }
}
