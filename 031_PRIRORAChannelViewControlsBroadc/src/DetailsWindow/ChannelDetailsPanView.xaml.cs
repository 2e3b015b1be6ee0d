/*
 * Code-behind for a pan details control that adds one bindable flag, RightGraphYz, and flips it
 * each time the right-graph mode button is clicked, so XAML bindings on the flag follow the
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.WpfCustomControls;
using PRIRORA.ChannelView.Controls.Common;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for ChannelDetailsPanView.xaml
    /// </summary>
    public partial class ChannelDetailsPanView : UserControl
    {

        public ChannelDetailsPanView()
        {
            InitializeComponent();

        }


        /// <summary>
        /// Registered as a dependency property defaulting to false, so the control starts in the
        /// non-YZ state until clicked or set.
        /// </summary>
        public static readonly DependencyProperty RightGraphYzProperty =
            DependencyProperty.Register("RightGraphYz", typeof(bool), typeof(ChannelDetailsPanView),
                                        new PropertyMetadata(false));

        public bool RightGraphYz
        {

            get { return (bool)GetValue(RightGraphYzProperty); }

            set { SetValue(RightGraphYzProperty, value); }

        }

        /// <summary>
        /// Each click inverts the flag: false becomes true and true becomes false, so two clicks
        /// restore the starting state.
        /// </summary>
        private void RightGraphModeButtonClick(object sender, RoutedEventArgs e)
        {
            RightGraphYz = !RightGraphYz;
        }

    }
}
