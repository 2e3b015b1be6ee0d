/*
 * Code-behind for the AES output parameters view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for StageBoxFocusAesOutputParametersView.xaml
    /// </summary>
    public partial class StageBoxFocusAesOutputParametersView
    {
        public StageBoxFocusAesOutputParametersView()
        {
            InitializeComponent();
        }
    }
}
