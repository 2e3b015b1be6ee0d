/*
 * Code-behind for a WPF user control defined wholly in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for SplMeterControl.xaml
    /// </summary>
    public partial class SplMeterControl : UserControl
    {
        public SplMeterControl()
        {
            // Loads the XAML content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
