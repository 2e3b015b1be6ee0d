/*
 * Code-behind for a master details control: a click on the main button asks the
 * MasterDetailsViewModel held in DataContext to toggle its route-in, unless the LockRouting flag
 * is set.
 */
using System.Windows;
using System.Windows.Controls;

using PRIRORA.Severity;
using PRIRORA.GUIFramework.Assigner;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for MasterDetailsView.xaml
    /// </summary>
    public partial class MasterDetailsView : UserControl
    {

        public MasterDetailsView()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Defaults to false, so routing stays unlocked unless a binding or setter locks it.
        /// </summary>
        public static readonly DependencyProperty LockRoutingProperty =
            DependencyProperty.Register("LockRouting", typeof(bool), typeof(MasterDetailsView), new PropertyMetadata(false));

        public bool LockRouting
        {
            get { return (bool)GetValue(LockRoutingProperty); }
            set { SetValue(LockRoutingProperty, value); }
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when routing is locked or when DataContext is null or any other type.
            if (!LockRouting && DataContext is MasterDetailsViewModel)
            {
                (DataContext as MasterDetailsViewModel).ToggleRouteIn();
            }
        }
    }
}
