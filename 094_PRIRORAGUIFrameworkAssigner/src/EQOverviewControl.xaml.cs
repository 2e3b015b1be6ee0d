/*
 * Holds one MultiEQGraphCalc and passes it to both the InputPlot and OutputPlot elements whenever
 * it changes, so both plots share the same calculator.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for EQOverviewControl.xaml.
    /// </summary>
    public partial class EQOverviewControl : UserControl
    {
        public static readonly DependencyProperty MultiGraphCalcProperty = DependencyProperty.Register("MultiGraphCalc", typeof(MultiEQGraphCalc), typeof(EQOverviewControl), new FrameworkPropertyMetadata((d, e) => ((EQOverviewControl)d).MultiGraphCalcPropertyChanged()));

        /// <summary>
        /// Runs from the property-changed callback, so both plots receive every new value, null
        /// included; setting the same value again raises no callback.
        /// </summary>
        private void MultiGraphCalcPropertyChanged()
        {
            this.InputPlot.MultiGraphCalc = MultiGraphCalc;
            this.OutputPlot.MultiGraphCalc = MultiGraphCalc;
        }

        public MultiEQGraphCalc MultiGraphCalc
        {
            get { return (MultiEQGraphCalc)GetValue(MultiGraphCalcProperty); }
            set { SetValue(MultiGraphCalcProperty, value); }
        }

        public EQOverviewControl()
        {
            InitializeComponent();
        }
    }
}
