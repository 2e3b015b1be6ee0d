/*
 * WPF user control whose look is defined entirely in its paired XAML; the code-behind adds no
 * logic.
 */
using System.Windows.Controls;

namespace PRIRORA.QuickControlLabels.Controls
{
    /// <summary>
    /// Interaction logic for QuickControlLabelsAndPathView.xaml
    /// </summary>
    public partial class QuickControlLabelsAndPathView : UserControl
    {
        public QuickControlLabelsAndPathView()
        {
            // Builds the elements declared in the XAML, so nothing named there exists until this
            // runs.
            InitializeComponent();
        }
    }
}
