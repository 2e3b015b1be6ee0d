/*
 * Code-behind for an EQGraphSubPlot view whose constructor only builds its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for EQGraphSubPlotView.xaml.
    /// </summary>
    public partial class EQGraphSubPlotView : EQGraphSubPlot
    {
        public EQGraphSubPlotView()
        {
            InitializeComponent();
        }
    }
}
