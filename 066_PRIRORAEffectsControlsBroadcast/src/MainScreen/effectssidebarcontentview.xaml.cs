/*
 * Code-behind for a WPF user control that only loads its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class EffectsSideBarContentView : UserControl
    {
        public EffectsSideBarContentView()
        {
            this.InitializeComponent();
        }
    }
}
