/*
 * Code-behind for a XAML-defined view whose constructor only loads the markup through
 * InitializeComponent and adds no behaviour here.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SignalSwitcher
{
    /// <summary>
    ///     Interaction logic for SignalSwitchersView.xaml
    /// </summary>
    public partial class SignalSwitchersView
    {
        public SignalSwitchersView()
        {
            InitializeComponent();
        }
    }
}
