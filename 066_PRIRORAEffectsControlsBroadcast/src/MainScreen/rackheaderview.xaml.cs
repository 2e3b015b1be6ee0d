/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class RackHeaderView : UserControl
    {
        public RackHeaderView()
        {
            InitializeComponent();
        }
    }
}
