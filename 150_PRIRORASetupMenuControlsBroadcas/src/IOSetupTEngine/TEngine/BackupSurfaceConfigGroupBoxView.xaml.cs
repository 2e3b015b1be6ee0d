/*
 * Code-behind for a group box whose layout is defined in its XAML; the constructor does nothing
 * but load that markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.TEngine
{
    /// <summary>
    /// Interaction logic for BackupSurfaceConfigGroupBoxView.xaml
    /// </summary>
    public partial class BackupSurfaceConfigGroupBoxView : GroupBox
    {
        //  ctor
        public BackupSurfaceConfigGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
