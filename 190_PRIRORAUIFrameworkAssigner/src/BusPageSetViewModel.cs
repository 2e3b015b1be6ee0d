/*
 * Holds one row of bus page slots, full or dry, and labels them for the parent's current
 * navigation page. BuildPageData creates a fixed number of slots whose commands call back into the
 * parent, and it must run before UpdatePageData. LoadInScope then attaches two controls: one gives
 * the bus count, and one gives a bitmask of selectable pages. Whenever either changes or the
 * parent flips pages, UpdatePageData recomputes each slot's bus range, existence, selection and
 * selectability.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class BusPageSetViewModel : ViewModel, ILoadsInAssignerScope
    {
        private readonly bool isDry;
        private int numBusesPerBusPage;
        private int numBusPagesPerNavigationPage;
        private bool containsSelectedPage;
        /// <summary>
        /// Number of buses in this set. It stays 0 until a NumRegulars display arrives, and it is
        /// reset to 0 on an invalid prepare.
        /// </summary>
        private int numBuses;
        private EventAssignerControl busPageOrNavigationSpillOverAssignerControl;
        /// <summary>
        /// Bitmask from the PagesSelectable control. Bit n set means overall page n of this set can
        /// be selected.
        /// </summary>
        private int buses;
        private EventAssignerControl numBusesGlobalAssignerControl;
        private BusNavigationViewModel parentViewModel;
        private ReadOnlyObservableCollection<BusPageViewModel> busPageData;

        /// <summary>
        /// The second argument sets the number of pages per navigation page, not a bus count.
        /// </summary>
        public BusPageSetViewModel(int numBusesPerBusPage, int numBusesPerNavPage, bool isDry)
        {
            NumBusesPerBusPage = numBusesPerBusPage;
            NumBusPagesPerNavigationPage = numBusesPerNavPage;
            this.isDry = isDry;
        }

        public int NumBusesPerBusPage
        {
            get
            {
                return this.numBusesPerBusPage;
            }

            set
            {
                this.numBusesPerBusPage = value;
            }
        }
        public int NumBusPagesPerNavigationPage
        {
            get
            {
                return this.numBusPagesPerNavigationPage;
            }

            set
            {
                this.numBusPagesPerNavigationPage = value;
            }
        }
        public bool ContainsSelectedPage
        {
            get
            {
                return this.containsSelectedPage;
            }

            set
            {
                this.containsSelectedPage = value;
            }
        }

        public ReadOnlyObservableCollection<BusPageViewModel> BusPageData
        {
            get
            {
                return this.busPageData;
            }

            private set
            {
                this.busPageData = value;
            }
        }

        public void BuildPageData(BusNavigationViewModel parentViewModel)
        {
            this.parentViewModel = parentViewModel;

            //
            // Build the bus page data
            //
            BusPageData = new ReadOnlyObservableCollection<BusPageViewModel>
            (
                new ObservableCollection<BusPageViewModel>
                (
                    Enumerable.Range(0, NumBusPagesPerNavigationPage).Select(x =>
                        {
                            // Each slot's command captures its own slot position x and this set's
                            // isDry flag. Pressing it asks the parent to select that slot on the
                            // current navigation page.
                            return new BusPageViewModel(new AttachedCommandBehavior.SimpleCommand
                            {
                                ExecuteDelegate = obj => this.parentViewModel.RequestSelectBusPage(x, this.isDry),
                            });
                        }
                    )
                )
            );
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope scope = assignerScope.Extend(this.isDry ? "Dry" : "Full");
            this.busPageOrNavigationSpillOverAssignerControl = new EventAssignerControl(scope.NamePrefix + "PagesSelectable", scope.Regularity, scope.Regular, scope.Index);
            this.busPageOrNavigationSpillOverAssignerControl.DisplayChanged += this.busPageOrNavigationSpillOverAssignerControl_DisplayChanged;


            this.numBusesGlobalAssignerControl = new EventAssignerControl(scope.NamePrefix + "NumRegulars", scope.Regularity, scope.Regular, scope.Index);
            this.numBusesGlobalAssignerControl.PrepareChanged += this.numBusesGlobalAssignerControl_PrepareChanged;
            this.numBusesGlobalAssignerControl.DisplayChanged += this.numBusesGlobalAssignerControl_DisplayChanged;
        }

        public int GetRequiredNumNavigationPages()
        {
            // Bus count divided by buses per page and by pages per navigation page, rounded up.
            // For example, 20 buses, 8 per page and 4 pages gives ceil(0.625) = 1, and 0 buses
            // gives 0.
            return (int)System.Math.Ceiling((double)this.numBuses / (double)NumBusesPerBusPage / NumBusPagesPerNavigationPage);
        }

        void busPageOrNavigationSpillOverAssignerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            IntValueEventArgs intValueEventArgs = e as IntValueEventArgs;
            if (intValueEventArgs != null)
            {
                this.buses = intValueEventArgs.IntValue;
                UpdateUI(() => UpdatePageData());
            }
        }

        void numBusesGlobalAssignerControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            //
            // If for any reason an invalid output is sent, forget the number of buses
            //
            if (e.OutputValid == OutputValidity.Invalid)
            {
                this.numBuses = 0;
            }
        }

        void numBusesGlobalAssignerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            IntValueEventArgs intValueEventArgs = e as IntValueEventArgs;
            if(intValueEventArgs != null)
            {
                this.numBuses = intValueEventArgs.IntValue;
                UpdateUI(() =>
                {
                    // The parent's page count depends on every set's bus count, so it is
                    // recomputed before this set relabels its slots.
                    this.parentViewModel.UpdateNumNavigationPages();
                    UpdatePageData();
                });
            }
        }

        public void UpdatePageData()
        {
            for (int i = 0; i < BusPageData.Count; i++)
            {
                // Slot i maps to the overall page index on the current navigation page. For
                // example, navigation page 1, 4 pages each, slot 2 and 8 buses per page gives page
                // 6, first bus 49. With 52 buses the slot exists and shows "49-52", or "*49-52"
                // for the dry set.
                int selectedBusPage = this.parentViewModel.CurrentNavigationPage * NumBusPagesPerNavigationPage + i;
                int firstBus = 1 + selectedBusPage * NumBusesPerBusPage;

                BusPageData[i].Exists = firstBus <= this.numBuses;
                if(BusPageData[i].Exists)
                {
                    int lastBus = System.Math.Min(firstBus + NumBusesPerBusPage - 1, this.numBuses);
                    BusPageData[i].Name = string.Format((this.isDry ? "*" : string.Empty) + "{0}-{1}", firstBus, lastBus);
                    BusPageData[i].IsSelected = this.ContainsSelectedPage && this.parentViewModel.SelectedBusPageIndex == selectedBusPage;
                    // Shift binds tighter than &, so this tests bit selectedBusPage of the
                    // selectable-pages mask.
                    BusPageData[i].IsSelectable = (1 << selectedBusPage & this.buses) != 0;
                }
                else
                {
                    BusPageData[i].Name = string.Empty;
                    BusPageData[i].IsSelected = false;
                    BusPageData[i].IsSelectable = false;
                }
            }
        }
    }
}
