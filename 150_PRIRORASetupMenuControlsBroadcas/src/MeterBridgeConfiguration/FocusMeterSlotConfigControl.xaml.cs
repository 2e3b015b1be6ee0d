/*
 * Keeps this control's regular-expression validation rule in step with the bound slot view model.
 * Each DataContext change, and each regularity-change callback, copies the path view model's
 * Regularity into the rule.
 */
using System.Windows;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class FocusMeterSlotConfigControl
    {
        public FocusMeterSlotConfigControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnRegularityChanged();
        }

        protected override void OnRegularityChanged()
        {
            MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
            // A null or other DataContext leaves the rule's previous Regularity in place.
            if (vm != null)
            {
                RegularExpressionValidationRule.Regularity = vm.PathVm.Regularity;
            }
        }
    }
}
