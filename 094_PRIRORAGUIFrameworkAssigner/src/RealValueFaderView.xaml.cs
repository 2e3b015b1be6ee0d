/*
 * Code-behind for the fader view; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RealValueFaderView.xaml
    /// </summary>
    public partial class RealValueFaderView
    {
        public RealValueFaderView()
        {
            InitializeComponent();
        }
    }
}
