using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for SoftKeySetup.xaml
    /// </summary>
    public partial class SoftKeySetup
    {
        public SoftKeySetup()
        {
            InitializeComponent();
        }
    }
}
