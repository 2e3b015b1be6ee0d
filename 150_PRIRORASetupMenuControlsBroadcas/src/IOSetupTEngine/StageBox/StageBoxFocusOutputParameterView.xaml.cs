/*
 * Code-behind for the output parameter view that only loads its XAML content and has no handlers
 * or state.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for StageBoxFocusOutputParameterView.xaml
    /// </summary>
    public partial class StageBoxFocusOutputParameterView : UserControl
    {
        public StageBoxFocusOutputParameterView()
        {
            InitializeComponent();
        }
    }
}
