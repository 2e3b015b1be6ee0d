/*
 * Code-behind for a user-keys view whose button flips its own Checked value when clicked.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.UserKeysControl
{
    /// <summary>
    /// Interaction logic for UserKeysControlView.xaml
    /// </summary>
    public partial class UserKeysControlView
    {
        public UserKeysControlView()
        {
            InitializeComponent();
        }

        private void UserKeysButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each click inverts the current value, so two clicks return it to its starting state.
            UserKeysButton.Checked = !UserKeysButton.Checked;
        }
    }
}
