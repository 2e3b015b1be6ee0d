/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for UpMixerControl.xaml
    /// </summary>
    public partial class UpMixerControl : UserControl
    {
        public UpMixerControl()
        {
            InitializeComponent();
        }
    }
}
