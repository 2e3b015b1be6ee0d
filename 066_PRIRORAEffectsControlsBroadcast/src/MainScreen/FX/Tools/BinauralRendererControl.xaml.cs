/*
 * Code-behind for a user control; the constructor only loads the XAML layout through
 * InitializeComponent and adds no behavior.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for BinauralRendererControl.xaml
    /// </summary>
    public partial class BinauralRendererControl : UserControl
    {
        public BinauralRendererControl()
        {
            InitializeComponent();
        }
    }
}
