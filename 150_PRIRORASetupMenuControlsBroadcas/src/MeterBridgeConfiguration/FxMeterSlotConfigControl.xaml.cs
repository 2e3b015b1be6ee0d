/*
 * When a slot view model becomes the DataContext, the control has it recompute its row and column
 * spans, then runs the inherited regularity update.
 */
using System.Windows;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class FxMeterSlotConfigControl
    {
        public FxMeterSlotConfigControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
            // Any other DataContext value is ignored.
            if (vm != null)
            {
                vm.UpdateRowAndColumnSpans();
                OnRegularityChanged();
            }
        }
    }
}
