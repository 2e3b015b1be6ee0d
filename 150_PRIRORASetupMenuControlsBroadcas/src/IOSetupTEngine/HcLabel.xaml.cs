using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    ///     Interaction logic for HcLabel.xaml
    /// </summary>
    public partial class HcLabel : UserControl
    {
        public HcLabel()
        {
            // Loads the XAML layout; this label has no code-behind logic.
            InitializeComponent();
        }
    }
}
