/*
 * Code-behind for a WPF content control whose constructor loads the layout defined in its XAML by
 * calling InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.QuickControlLabels.Controls
{
    /// <summary>
    /// Interaction logic for QuickControlLabelsControl.xaml
    /// </summary>
    public partial class QuickControlLabelsControl : ContentControl
    {
        public QuickControlLabelsControl()
        {
            InitializeComponent();
        }
    }
}
