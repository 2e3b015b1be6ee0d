/*
 * View model for the automation menu that extends AutomationViewModel and keeps a read-only
 * reference to the quick control labels view model. AutomationMenuDataRoot passes in its own
 * instance, so both share one object.
 */
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace BroadcastAutomationMenu
{
    internal class AutomationMenuViewModel : AutomationViewModel
    {
        private readonly QuickControlLabelsViewModel _quickControlLabelsViewModel;

        public AutomationMenuViewModel(QuickControlLabelsViewModel quickControlLabelsViewModel)
        {
            _quickControlLabelsViewModel = quickControlLabelsViewModel;
        }

        public QuickControlLabelsViewModel QuickControlLabelsViewModel => _quickControlLabelsViewModel;
    }
}
