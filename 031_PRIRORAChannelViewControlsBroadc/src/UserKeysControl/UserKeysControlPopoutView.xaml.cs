/*
 * Code-behind for a pop-out user-keys view; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.UserKeysControl
{
    /// <summary>
    /// Interaction logic for UserKeysControlPopoutView.xaml
    /// </summary>
    public partial class UserKeysControlPopoutView
    {
        public UserKeysControlPopoutView()
        {
            InitializeComponent();
        }
    }
}
