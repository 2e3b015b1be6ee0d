/*
 * Bare WPF user control whose content lives in its XAML markup, with no behaviour added here.
 */
using System.Windows.Controls;

namespace PRIRORA.QuickControlLabels.Controls
{
    /// <summary>
    /// Interaction logic for QuickControlLabelsView.xaml
    /// </summary>
    public partial class QuickControlLabelsView : UserControl
    {
        public QuickControlLabelsView()
        {
            // Loads and connects the XAML-declared elements when the control is created.
            InitializeComponent();
        }
    }
}
