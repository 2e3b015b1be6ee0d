/*
 * Builds a grid of effects-rack view models: one header per rack and rows of slots, where each
 * column of slots belongs to one rack. Every slot reports its selection back here, which sets the
 * selected header to that slot's host rack and then raises SelectedRackChanged. Construction only
 * creates and numbers the view models. Load then loads each header by its 1-based id and loads
 * every slot within a single EffectsRackSlot assigner scope.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels
{
    public sealed class EffectRacksConfigurationViewModel : ContainerViewModel
    {
        private ObservableCollection<FxRackHeaderViewModel> rackHeaders;

        private ObservableCollection<ObservableCollection<FxSlotViewModel>> slots;

        private FxRackHeaderViewModel selectedHeader;

        private EventHandler selectedRackChangedHandler;

        /// <summary>
        /// Integer division of the slot maximum by the header maximum. For example, maxima of 32
        /// and 8 would give 4 rows, and any remainder slots would get no row.
        /// </summary>
        private readonly int numberOfSlotRows = AssignerRegularityHelper.Max(AssignerRegularity.EffectsRackSlot) / AssignerRegularityHelper.Max(AssignerRegularity.EffectsRackHeader);

        private readonly int numberOfRacks = AssignerRegularityHelper.Max(AssignerRegularity.EffectsRackHeader);

        public EffectRacksConfigurationViewModel()
        {
            this.RackHeaders = new ObservableCollection<FxRackHeaderViewModel>();

            // Runs from 1 to numberOfRacks inclusive, which creates exactly numberOfRacks headers.
            // Load later reaches them by id - 1.
            for (var i = 1; i <= this.numberOfRacks; i++)
            {
                this.RackHeaders.Add(new FxRackHeaderViewModel());
            }

            // Only the headers are registered as children. The slots are loaded separately in
            // Load.
            this.AddChildren(this.RackHeaders.AsEnumerable());

            this.Slots = new ObservableCollection<ObservableCollection<FxSlotViewModel>>();

            for (var i = 0; i < this.numberOfSlotRows; i++)
            {
                var row = new ObservableCollection<FxSlotViewModel>();

                for (var j = 0; j < this.numberOfRacks; j++)
                {
                    // Slots are numbered row by row from 1. For row i and column j the number is i
                    // * numberOfRacks + j + 1, so with 8 racks, row 1 column 2 gets 1*8 + 2 + 1 =
                    // 11.
                    var slotVm = new FxSlotViewModel((i * this.numberOfRacks) + j + 1);
                    // Subscribing every slot lets the selected header follow whichever slot was
                    // selected most recently.
                    slotVm.SlotSelected += this.SlotSelected;
                    row.Add(slotVm);
                }

                this.Slots.Add(row);
            }
        }

        public ObservableCollection<ObservableCollection<FxSlotViewModel>> Slots
        {
            get
            {
                return this.slots;
            }

            set
            {
                this.slots = value;
                this.OnPropertyChanged("Slots");
            }
        }

        public ObservableCollection<FxRackHeaderViewModel> RackHeaders
        {
            get
            {
                return this.rackHeaders;
            }

            set
            {
                this.rackHeaders = value;
                this.OnPropertyChanged("RackHeaders");
            }
        }

        // returns selected rack var
        public FxRackHeaderViewModel SelectedFxSlotHostRackHeader
        {
            get
            {
                return this.selectedHeader;
            }

            set
            {
                // The property notification comes before the event, so SelectedRackChanged
                // handlers already read the new header. Both fire even when the value is unchanged
                // or null.
                this.selectedHeader = value;
                this.OnPropertyChanged("SelectedFxSlotHostRackHeader");
                this.OnSelectedRackChanged();
            }
        }

        /// <summary>
        /// Add and remove retry a compare-exchange until the field still holds the delegate that
        /// was read. Concurrent subscribers therefore cannot overwrite each other's change.
        /// </summary>
        public event EventHandler SelectedRackChanged
        {
            add
            {
                EventHandler originalValue;
                EventHandler expected;

                do
                {
                    originalValue = this.selectedRackChangedHandler;
                    expected = (EventHandler)Delegate.Combine(originalValue, value);
                }
                while (originalValue != System.Threading.Interlocked.CompareExchange(ref this.selectedRackChangedHandler, expected, originalValue));
            }

            remove
            {
                EventHandler originalValue;
                EventHandler expected;

                do
                {
                    originalValue = this.selectedRackChangedHandler;
                    expected = (EventHandler)Delegate.Remove(originalValue, value);
                }
                while (originalValue != System.Threading.Interlocked.CompareExchange(ref this.selectedRackChangedHandler, expected, originalValue));
            }
        }

        private void OnSelectedRackChanged()
        {
            // Copying the field into a local means a concurrent remove cannot set it to null
            // between the check and the call.
            var handler = this.selectedRackChangedHandler;
            handler?.Invoke(this, EventArgs.Empty);
        }

        // Updates the selected header to the rack hosting the selected slot
        private void SlotSelected(object sender, EventArgs e)
        {
            // Any sender that is not a slot is ignored.
            if (sender is FxSlotViewModel == false)
            {
                return;
            }

            var senderSlot = sender as FxSlotViewModel;
            var tmpNumber = senderSlot.HostRackNumber;
            // Header rack numbers are stored as strings and parsed here. A non-numeric value makes
            // int.Parse throw, and if no header matches, FirstOrDefault yields null, which becomes
            // the selection.
            this.SelectedFxSlotHostRackHeader = this.RackHeaders.FirstOrDefault(h => int.Parse(h.RackNumber.Value) == tmpNumber);
        }

        public override void Load()
        {
            base.Load();

            foreach (var id in AssignerRegularityHelper.AllRegulars(AssignerRegularity.EffectsRackHeader))
            {
                // Each id is 1-based and becomes a list index through id - 1. An id above
                // numberOfRacks would fall outside the list.
                this.rackHeaders[id - 1].Load(AssignerRegularity.EffectRack, id);
            }

            // A single scope is shared by all slots and is disposed once every slot has loaded.
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.EffectsRackSlot })
            {
                // SelectMany flattens the grid row by row, so slots load in their number order.
                foreach (var slotViewModel in this.Slots.SelectMany(x => x))
                {
                    slotViewModel.LoadInScope(scope);
                }
            }
        }
    }
}
