using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for LinkLabel.xaml
    /// </summary>
    public partial class LinkLabel : UserControl
    {
        public LinkLabel()
        {
            // Loads the XAML layout; this label has no code-behind logic.
            InitializeComponent();
        }
    }
}
