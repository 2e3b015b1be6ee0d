/*
 * View model that keeps the quick control labels view model it is given and exposes it read-only.
 * ToolbarService passes it its own labels instance.
 */
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.UIFramework;

namespace BroadcastAutomationMenu {
    internal class PartitionOptions : AutomationViewModel {
        private readonly QuickControlLabelsViewModel labelViewModel;

        public PartitionOptions(QuickControlLabelsViewModel vModel) {
            labelViewModel = vModel;
        }

        public QuickControlLabelsViewModel QuickControlLabelsViewModel {
            get { return labelViewModel; }
        }
    }
}
