/*
 * A presenter that collapses itself, taking no layout space, when its routing popup raises Closed.
 */
namespace PRIRORA.Routing.Views.Broadcast
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class RoutingPopupPresenter
    {
        public RoutingPopupPresenter()
        {
            InitializeComponent();
        }

        private void RoutingPopup_Closed(object sender, System.EventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
