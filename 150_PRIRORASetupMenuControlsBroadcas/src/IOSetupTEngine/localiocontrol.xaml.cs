/*
 * A WPF user control whose content comes entirely from its markup, with no code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for LocalIOControl.xaml
    /// </summary>
    public partial class LocalIOControl : UserControl
    {
        public LocalIOControl()
        {
            InitializeComponent();
        }
    }
}
