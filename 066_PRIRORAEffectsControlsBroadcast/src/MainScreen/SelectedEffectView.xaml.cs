/*
 * Code-behind for a ContentControl; the constructor only loads the XAML via InitializeComponent,
 * nothing more.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    /// <summary>
    /// Interaction logic for SelectedEffectView.xaml
    /// </summary>
    public partial class SelectedEffectView : ContentControl
    {
        public SelectedEffectView()
        {
            InitializeComponent();
        }
    }
}
