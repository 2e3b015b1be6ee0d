/*
 * Code-behind for a user control; the constructor only loads the XAML layout through
 * InitializeComponent and adds no behavior.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel.MenuLists;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for BbcPpmControl.xaml
    /// </summary>
    public partial class BbcPpmControl : UserControl
    {
        public BbcPpmControl()
        {
            InitializeComponent();
        }
    }
}
