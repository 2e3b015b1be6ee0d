/*
 * Coordinates paged bus-selection buttons for a full bus set and an optional dry set, which share
 * one navigation page number. The constructor has every set build its fixed slots against this
 * parent, then sizes and fills them; LoadInScope later attaches the assigner controls. A paging
 * display reports a 1-based bus number, which is mapped to a page index and to the set holding it.
 * The navigation page then flips to show that page and every set relabels its slots. Pressing a
 * slot goes the other way: its position on the current navigation page becomes that page's first
 * bus number, which is sent out.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class BusNavigationViewModel : ViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel padlock;
        private string navigationLabel1Cache;
        private string navigationLabel2Cache;
        private EventAssignerControl navigationLabelsAssignerControl;
        private EventAssignerControl fullAndDryPagingAssignerControl;
        /// <summary>
        /// Index of the selected page within whichever set holds it. It is written directly by the
        /// paging display handler through an out argument, so no change notification is raised for
        /// SelectedBusPageIndex.
        /// </summary>
        private int selectedBusPageIndexCache;
        private int numNavigationPagesCache;
        private int currentNavigationPageCache;
        /// <summary>
        /// Element 0 is treated as the full set and element 1, when present, as the dry set. Every
        /// element takes part in sizing, in the selection lookup and in page updates.
        /// </summary>
        private readonly BusPageSetViewModel[] busPageSets;
        /// <summary>
        /// Bus numbers above this value belong to the dry set, and dry numbers are counted from it.
        /// With an offset of 64, bus 65 is the first dry bus.
        /// </summary>
        private readonly int dryPageOffset;
        private ICommand selectNextNavigationPageCmd;
        private LedColourType mainColourCache;

        public BusNavigationViewModel(BusPageSetViewModel[] busPageSets, int dryPageOffset)
        {
            this.busPageSets = busPageSets;
            this.dryPageOffset = dryPageOffset;
            Padlock = new LedSwitchAssignerControlViewModel();
            SelectNextNavigationPageCmd = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = obj => AdvanceNavigationPage(),
            };


            // BuildPageData must run before the calls below, because UpdatePageData walks each
            // set's slots and reads back through this parent. If no set is flagged as holding the
            // selection, the navigation page stays at 0.
            foreach (BusPageSetViewModel busSet in this.busPageSets)
            {
                busSet.BuildPageData(this);
            }

            UpdateNumNavigationPages();

            UpdateCurrentNavigationPageToMatchSelected();
            UpdateBusPageDataFromNavigationPage();
        }

        public LedSwitchAssignerControlViewModel Padlock
        {
            get { return this.padlock; }
            private set
            {
                this.padlock = value;
            }
        }

        public string NavigationLabel1
        {
            get { return this.navigationLabel1Cache; }
            set
            {
                if (this.navigationLabel1Cache != value)
                {
                    this.navigationLabel1Cache = value;
                    OnPropertyChanged("NavigationLabel1");
                }
            }
        }
        public string NavigationLabel2
        {
            get { return this.navigationLabel2Cache; }
            set
            {
                if (this.navigationLabel2Cache != value)
                {
                    this.navigationLabel2Cache = value;
                    OnPropertyChanged("NavigationLabel2");
                }
            }
        }

        /// <summary>
        /// The bus page set that shows all buses, normally in the range [1, numBuses]
        /// This bus page set will always exist
        /// </summary>
        private BusPageSetViewModel FullBusPageSet { get { return busPageSets[0]; } }
        /// <summary>
        /// The bus page set that shows only the buses on the dry beds.
        /// For a mixer with odd numBuses, this will have 1 element, for a mixer with even buses it may have 2
        /// If there are no dry elements in the mixer this will be null
        /// </summary>
        private BusPageSetViewModel DryBusPageSet
        {
            get
            {
                if (this.busPageSets.Length <= 1)
                {
                    return null;
                }
                else
                {
                    return this.busPageSets[1];
                }
            }
        }

        public ReadOnlyObservableCollection<BusPageViewModel> FullBusPageData { get { return FullBusPageSet.BusPageData; } }
        public ReadOnlyObservableCollection<BusPageViewModel> DryBusPageData { get { return DryBusPageSet.BusPageData; } }
        public int SelectedBusPageIndex { get { return this.selectedBusPageIndexCache; } }

        public int NumNavigationPages
        {
            get
            {
                return this.numNavigationPagesCache;
            }
            set
            {
                if (this.numNavigationPagesCache != value)
                {
                    this.numNavigationPagesCache = value;
                    OnPropertyChanged("NumNavigationPages");
                }
            }
        }
        public int CurrentNavigationPage
        {
            get
            {
                return this.currentNavigationPageCache;
            }
            set
            {
                if (this.currentNavigationPageCache != value)
                {
                    this.currentNavigationPageCache = value;
                    OnPropertyChanged("CurrentNavigationPage");
                }
            }
        }
        public ICommand SelectNextNavigationPageCmd
        {
            get { return this.selectNextNavigationPageCmd; }
            private set
            {
                this.selectNextNavigationPageCmd = value;
            }
        }

        public LedColourType MainColour
        {
            get
            {
                return this.mainColourCache;
            }
            set
            {
                if (this.mainColourCache != value)
                {
                    this.mainColourCache = value;
                    OnPropertyChanged("MainColour");
                }
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Control names are built from the extended scope's NamePrefix. Each set extends this
            // same scope again with its own Full or Dry part, so the two sets get separate
            // controls.
            AssignerScope scope = assignerScope.Extend("BusNavigationPanel.");
            Padlock.BuildAssignerControl(scope, "LockButton");
            navigationLabelsAssignerControl = new EventAssignerControl(scope.NamePrefix + "NavigationLabels", scope.Regularity, scope.Regular, scope.Index);

            navigationLabelsAssignerControl.DisplayChanged += navigationLabelsAssignerControl_DisplayChanged;
            fullAndDryPagingAssignerControl = new EventAssignerControl(scope.NamePrefix + "FullAndDryPaging", scope.Regularity, scope.Regular, scope.Index);
            fullAndDryPagingAssignerControl.PrepareChanged += fullAndDryPagingAssignerControl_PrepareChanged;
            fullAndDryPagingAssignerControl.DisplayChanged += fullAndDryPagingAssignerControl_DisplayChanged;

            //
            // Load all bus sets
            //
            foreach (BusPageSetViewModel busSet in this.busPageSets)
            {
                busSet.LoadInScope(scope);
            }
        }

        void navigationLabelsAssignerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            StringListValueEventArgs stringListValueEventArgs = e as StringListValueEventArgs;
            // A null list leaves both labels untouched. Only the first two strings are used, and a
            // shorter list blanks the missing labels.
            if (stringListValueEventArgs != null && stringListValueEventArgs.StringListValue != null)
            {
                UpdateUI(() =>
                {
                    NavigationLabel1 = stringListValueEventArgs.StringListValue.Count >= 1 ? stringListValueEventArgs.StringListValue[0] : string.Empty;
                    NavigationLabel2 = stringListValueEventArgs.StringListValue.Count >= 2 ? stringListValueEventArgs.StringListValue[1] : string.Empty;
                });
            }
        }

        //
        // Given a bus index, determines if it is on the dry bus set and calculates
        // its offset-on-bus-page
        //
        private void GetBusIndexFromPageIndex(int selectedBusIndex, out int busIndexOnBusPage, out bool onDryBus)
        {
            // With an offset of 64 and 8 buses per full page, bus 20 gives (20-1)/8 = 2 on the
            // full set. With 2 buses per dry page, bus 67 gives (67-64-1)/2 = 1 on the dry set.
            if (selectedBusIndex > dryPageOffset)
            {
                onDryBus = true;
                busIndexOnBusPage = ((selectedBusIndex - dryPageOffset - 1) / this.DryBusPageSet.NumBusesPerBusPage);
            }
            else
            {
                onDryBus = false;
                busIndexOnBusPage = ((selectedBusIndex - 1) / this.FullBusPageSet.NumBusesPerBusPage);
            }
        }

        //
        // Given a bus page index and whether we're considering the dry bus, calculates
        // the bus index
        //
        private int GetPageIndexFromBusPageIndex(int pageIndex, bool onDryBus)
        {
            if (!onDryBus)
            {
                // Inverse of the mapping above, giving the first bus of a page. Navigation page 1
                // with 4 pages per navigation page, slot 2 and 8 buses per page gives 1 + (4+2)*8
                // = 49, and 49 maps back to page index 6.
                return 1 + (CurrentNavigationPage * FullBusPageSet.NumBusPagesPerNavigationPage + pageIndex) * FullBusPageSet.NumBusesPerBusPage;
            }
            else
            {
                return 1 + (CurrentNavigationPage * DryBusPageSet.NumBusPagesPerNavigationPage + pageIndex) * DryBusPageSet.NumBusesPerBusPage + dryPageOffset;
            }
        }

        void fullAndDryPagingAssignerControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Only the base colour is taken from the paging prepare; its validity is not checked
            // here.
            if (e != null)
            {
                UpdateUI(() =>
                {
                    MainColour = e.BaseColour;
                });
            }
        }

        void fullAndDryPagingAssignerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            IntValueEventArgs intValueEventArgs = e as IntValueEventArgs;

            if (intValueEventArgs != null)
            {
                bool onDryBus;

                // The incoming integer is a 1-based bus number. It is turned into the page index
                // and into which set holds it.
                GetBusIndexFromPageIndex(intValueEventArgs.IntValue, out this.selectedBusPageIndexCache, out onDryBus);

                // The flags are set before UpdateUI is called, so UpdatePageData, run from it,
                // marks the slot in the right set as selected.
                FullBusPageSet.ContainsSelectedPage = !onDryBus;
                if (this.DryBusPageSet != null)
                {
                    this.DryBusPageSet.ContainsSelectedPage = onDryBus;
                }

                UpdateUI(() =>
                {
                    UpdateNavigationPageToMatchSelected();
                });
            }
        }

        private void AdvanceNavigationPage()
        {
            // Wraps back to the first navigation page after the last one, then relabels every
            // set's slots for the new page.
            CurrentNavigationPage = (CurrentNavigationPage + 1) % this.numNavigationPagesCache;
            UpdateBusPageDataFromNavigationPage();
        }

        public void RequestSelectBusPage(int pageIndex, bool dry)
        {
            // Nothing is selected locally. Only the page's first bus number is sent, and selection
            // follows when a paging display comes back through the handler above.
            this.fullAndDryPagingAssignerControl.Send(new IntValueEventArgs(GetPageIndexFromBusPageIndex(pageIndex, dry)));
        }

        public void UpdateNumNavigationPages()
        {
            // The count is the largest any set needs. A set with fewer buses shows non-existent
            // slots on the later pages.
            NumNavigationPages = this.busPageSets.Select(busSet => busSet.GetRequiredNumNavigationPages()).Max();
        }

        /// <summary>
        /// Flips the navigation page to show the page of buses that contains the selected bus
        /// </summary>
        private void UpdateCurrentNavigationPageToMatchSelected()
        {
            BusPageSetViewModel selectedBusSet = busPageSets.FirstOrDefault(busSet => busSet.ContainsSelectedPage);
            if (selectedBusSet != null)
            {
                // With selected page index 6 and 4 pages per navigation page, this gives
                // navigation page 6/4 = 1.
                CurrentNavigationPage = SelectedBusPageIndex / selectedBusSet.NumBusPagesPerNavigationPage;
            }
        }

        private void UpdateBusPageDataFromNavigationPage()
        {
            for (int i = 0; i < busPageSets.Length; i++)
            {
                busPageSets[i].UpdatePageData();
            }
        }

        private void UpdateNavigationPageToMatchSelected()
        {
            UpdateCurrentNavigationPageToMatchSelected();
            UpdateBusPageDataFromNavigationPage();
        }
    }
}
