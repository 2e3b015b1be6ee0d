/*
 * Code-behind for a WPF user control defined wholly in XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for FunctionGeneratorPlusControl.xaml
    /// </summary>
    public partial class FunctionGeneratorPlusControl : UserControl
    {
        public FunctionGeneratorPlusControl()
        {
            // Loads the XAML content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
