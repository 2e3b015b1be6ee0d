/*
 * Builds the production automation setup page from two slot lists, one for channel assignments and
 * one for master assignments, plus the settings view model. Loading runs top down: the page
 * extends the incoming scope with "ProdAuto." and loads every scoped child in it. Each assignment
 * list then extends that scope with "AssignedPath.", sets its regularity and, slot by slot, writes
 * a counter into the same scope object before loading the slot. Because that one scope is mutated
 * between slot loads, each slot sees the counter set just before its own call.
 */
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class ProductionAutomationSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ProductionAutomationSetupViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
                {
                    ChannelsProductionAutomationAssignments = new RegularityRegularAssignmentsViewModel(PRIRORA.NetworkTypes.AssignerRegularity.Control, maxSlots: -1, useControlIndex: false),
                    MastersProductionAutomationAssignments = new RegularityRegularAssignmentsViewModel(PRIRORA.NetworkTypes.AssignerRegularity.DeviceController, maxSlots: -1, useControlIndex: false),
                    ProductionAutomationSettings = new ProductionAutomationSettingsViewModel()
                });
        }

        public RegularityRegularAssignmentsViewModel ChannelsProductionAutomationAssignments { get; private set; }
        public RegularityRegularAssignmentsViewModel MastersProductionAutomationAssignments { get; private set; }
        public ProductionAutomationSettingsViewModel ProductionAutomationSettings { get; private set; }


        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope regularityScope = assignerScope.Extend("ProdAuto.");
            base.LoadAllScopedChildren(regularityScope);
        }
    }

    public class RegularityRegularSlotViewModel : RegularityRegularLabellingViewModel
    {
        private int _slotIndex;

        /// <summary>
        /// Passes null for both base arguments and keeps the slot's position in SlotIndex.
        /// </summary>
        public RegularityRegularSlotViewModel(int slotIndex)
            : base(null, null)
        {
            SlotIndex = slotIndex;
        }

        public int SlotIndex
        {
            get { return _slotIndex; }
            set
            {
                // Notifies only when the value actually changes, so assigning the same value again
                // raises no PropertyChanged.
                if (value == _slotIndex) return;
                _slotIndex = value;
                OnPropertyChanged("SlotIndex");
            }
        }
    }

    public class RegularityRegularAssignmentsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public RegularityRegularAssignmentsViewModel(PRIRORA.NetworkTypes.AssignerRegularity regularity, int maxSlots = -1, bool useControlIndex = false)
        {
            VmRegularity = regularity;
            _useControlIndex = useControlIndex;

            // A non-negative maxSlots overrides the regularity limits. For example, maxSlots 8
            // gives minIndex 1 and maxIndex 8, while -1 defers to AssignerRegularityHelper for
            // both bounds.
            int minIndex = maxSlots >= 0 ? 1 : PRIRORA.NetworkTypes.AssignerRegularityHelper.Min(VmRegularity);
            int maxIndex = maxSlots >= 0 ? maxSlots : PRIRORA.NetworkTypes.AssignerRegularityHelper.Max(VmRegularity);

            var slotVMs = System.Linq.Enumerable.Range(minIndex, maxIndex).Select((int slotIndex) => new RegularityRegularSlotViewModel(slotIndex));

            AddChildren(AssignmentSlotsVMs = new System.Collections.ObjectModel.ReadOnlyObservableCollection<RegularityRegularSlotViewModel>(new System.Collections.ObjectModel.ObservableCollection<RegularityRegularSlotViewModel>(slotVMs)));
        }

        public PRIRORA.NetworkTypes.AssignerRegularity VmRegularity { get; private set; }
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<RegularityRegularSlotViewModel> AssignmentSlotsVMs { get; private set; }
        private readonly bool _useControlIndex;

        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope regularityScope = assignerScope.Extend("AssignedPath.");
            regularityScope.Regularity = VmRegularity;
            // Index is reset to 0 so that, in Regular mode, every slot shares control index 0 and
            // differs only by Regular.
            regularityScope.Index = 0;
            // The counter starts at 1 and follows collection order, independent of each slot's
            // SlotIndex.
            int i = 1;
            foreach (RegularityRegularSlotViewModel slotVM in AssignmentSlotsVMs)
            {
                if (_useControlIndex) regularityScope.Index = i;
                else regularityScope.Regular = i;
                slotVM.LoadInScope(regularityScope);
                i++;
            }
        }
    }
}
