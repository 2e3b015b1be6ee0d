/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    public partial class IoSetupView : UserControl
    {
        public IoSetupView()
        {
            InitializeComponent();
        }
    }
}
