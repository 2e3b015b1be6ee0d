/*
 * Shows mix passes as item view models, each with an edit checkbox, plus a separate highlighted
 * selection coming from the view. A list message in HandleDisplay goes to the Sorter, whose
 * SortedListChanged runs HandleMixPassListChanged. That method rebuilds every item, carrying
 * checked state over by id and reapplying the loaded-pass marker. Checked items live in a set, and
 * changes to them are announced through CheckedMixPassIdsChanged. The highlighted items derive the
 * highlighted ids and the first name and date, and announce them through
 * HighlightedMixPassIdsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Helper;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class MixPassListViewModel : AssignerControlViewModel
    {
        #region Old Mix Pass

        /// <summary>
        /// Passed to every item view model. Its Pressable flag gates check-all, and its command
        /// toggles the check of the single item passed as the parameter.
        /// </summary>
        private readonly PressCommandViewModel _selectAllCommandVM;

        private readonly RangeEnabledObservableCollection<MixPassListItemViewModel> _mixPassCollection;

        private EventHandler _checkedMixPassIdsChanged;
        /// <summary>
        /// Must hold the same instances that are in MixPassCollection. Each rebuild creates new
        /// instances, so HandleMixPassListChanged clears and refills this set.
        /// </summary>
        private readonly HashSet<MixPassListItemViewModel> _checkedItems = new HashSet<MixPassListItemViewModel>();
        private readonly ICommand _selectAllCommand;
        /// <summary>
        /// Stays null until CurrentHighlightedItems is first set.
        /// </summary>
        private List<int> _highlightedMixPassIds;
        private EventHandler _highlightedMixPassIdsChanged;
        private string _firstHighlightedMixPassName;
        private string _firstHighlightedMixPassDate;

        #endregion

        #region Private Members

        private readonly MixPassListSorterViewModel _sorter;

        private IList<object> _currentHighlightedItems;
        /// <summary>
        /// Null means no pass is marked as loaded. It is kept so that items created by later
        /// rebuilds can be marked again.
        /// </summary>
        private int? _currentLoadedPassId;

        #endregion

        #region Public Constructors

        public MixPassListViewModel()
        {
            _mixPassCollection = new RangeEnabledObservableCollection<MixPassListItemViewModel>();
            _sorter = new MixPassListSorterViewModel();

            // Every new list or criterion change in the sorter rebuilds this collection.
            Sorter.SortedListChanged += HandleMixPassListChanged;

            _selectAllCommandVM = new PressCommandViewModel(ToggleCheckAll);
            _selectAllCommand = new RelayCommand(DoToggleAll);
        }

        #region Mix Pass Collection List

        /// <summary>
        /// Gets the collection of Mix Passes.
        /// </summary>
        public RangeEnabledObservableCollection<MixPassListItemViewModel> MixPassCollection
        {
            get
            {
                return _mixPassCollection;
            }
        }

        #endregion

        /// <summary>
        /// Gets the sorter.
        /// </summary>
        public MixPassListSorterViewModel Sorter
        {
            get
            {
                return _sorter;
            }
        }

        /// <summary>
        /// Gets the checked Mix Pass ids.
        /// </summary>
        public List<int> CheckedMixPassIds
        {
            get
            {
                // The ids follow the set's enumeration order, not the displayed order.
                return _checkedItems.Select(item => item.Id).ToList();
            }
        }

        /// <summary>
        /// Gets the highlighted Mix Pass Ids.
        /// </summary>
        public List<int> HighlightedMixPassIds
        {
            get { return _highlightedMixPassIds; }
            private set { _highlightedMixPassIds = value; }
        }

        /// <summary>
        /// Occurs when checked mix pass ids changed.
        /// </summary>
        public event EventHandler CheckedMixPassIdsChanged
        {
            add
            {
                _checkedMixPassIdsChanged += value;
            }
            remove
            {
                _checkedMixPassIdsChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when highlighted mix pass ids changed.
        /// </summary>
        public event EventHandler HighlightedMixPassIdsChanged
        {
            add
            {
                _highlightedMixPassIdsChanged += value;
            }
            remove
            {
                _highlightedMixPassIdsChanged -= value;
            }
        }

        /// <summary>
        /// Set the currently loaded Mix Pass ID.
        /// </summary>
        public void SetCurrentLoadedPassId(int? curId)
        {
            // Stored for future rebuilds, and applied now to the items that already exist.
            _currentLoadedPassId = curId;
            foreach (var mixPass in MixPassCollection)
            {
                mixPass.UpdateIsCurrentLoadedPass(_currentLoadedPassId);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the first highlighted mix pass.
        /// </summary>
        public string FirstHighlightedMixPassName
        {
            get
            {
                return _firstHighlightedMixPassName;
            }

            set
            {
                if (value != _firstHighlightedMixPassName)
                {
                    _firstHighlightedMixPassName = value;
                    OnPropertyChanged("FirstHighlightedMixPassName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the date of the first highlighted mix pass.
        /// </summary>
        public string FirstHighlightedMixPassDate
        {
            get
            {
                return _firstHighlightedMixPassDate;
            }

            set
            {
                if (value != _firstHighlightedMixPassDate)
                {
                    _firstHighlightedMixPassDate = value;
                    OnPropertyChanged("FirstHighlightedMixPassDate");
                }
            }
        }

        /// <summary>
        /// Gets the Select All Command.
        /// </summary>
        public ICommand ToggleCheckAllCommand
        {
            get
            {
                return _selectAllCommand;
            }
        }

        /// <summary>
        /// Set from the view. Objects that aren't item view models are ignored. The event is raised
        /// on every set, even if the selection is unchanged.
        /// </summary>
        public IList<object> CurrentHighlightedItems
        {
            get
            {
                return _currentHighlightedItems;
            }
            set
            {
                _currentHighlightedItems = value;
                HandleSelectedItemsChanged();
                _highlightedMixPassIdsChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void HandleSelectedItemsChanged()
        {
            var firstSelectedMixPassName = string.Empty;
            var firstSelectedMixPassDate = string.Empty;
            // A null selection clears the ids and sets the first name and date to empty strings.
            if (_currentHighlightedItems != null)
            {
                var selectedItems = _currentHighlightedItems.OfType<MixPassListItemViewModel>().ToList();
                HighlightedMixPassIds = selectedItems.Select(item => item.Id).ToList();

                // Takes the first item in the order the view supplied, not in sorted order.
                var firstSelectedMixPass = selectedItems.FirstOrDefault();
                if (firstSelectedMixPass != null)
                {
                    firstSelectedMixPassName = firstSelectedMixPass.Name;
                    firstSelectedMixPassDate = firstSelectedMixPass.DateTimeStr;
                }
            }
            else
            {
                HighlightedMixPassIds = new List<int>();
            }

            FirstHighlightedMixPassName = firstSelectedMixPassName;
            FirstHighlightedMixPassDate = firstSelectedMixPassDate;
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether all items are checked.
        /// </summary>
        public bool AllChecked
        {
            get
            {
                // True for an empty collection, because All over no items is true.
                return MixPassCollection.All(item => item.IsCheckedForEdit);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Changes the ability of the check all button to be pressed.
        /// </summary>
        /// <param name="available"> Sets if the check all button is available or not. </param>
        public void ChangeCheckAvailable(bool available)
        {
            _selectAllCommandVM.Pressable = available;
        }

        /// <summary>
        /// Toggles all checked items checkbox state.
        /// </summary>
        private void DoToggleAll(object obj)
        {
            // While check-all is not pressable, the command does nothing.
            if (!_selectAllCommandVM.Pressable)
            {
                return;
            }

            // For example, with 3 items of which 2 are checked, AllChecked is false, so the target
            // is true and only the third item changes. With all 3 checked, every item is
            // unchecked.
            var boolTargetValue = !AllChecked;

            foreach (var item in MixPassCollection)
            {
                SetCheckedState(item, boolTargetValue);
            }

            // Raised once for the whole batch, after all items have been set.
            _checkedMixPassIdsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #region Implementation ViewModel

        /// <see cref="AssignerControlViewModel.HandlePrepare(PrepareEventArgs)"/>
        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Preparing clears the list through the sorter, which in turn empties the collection
            // via SortedListChanged.
            Sorter.SetList(new List<MixPassIdNameAndDateValueEventArgs>());
        }

        /// <see cref="AssignerControlViewModel.HandleDisplay(ValueEventArgs)"/>
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Value messages of any other type are ignored.
            var mixPassListValueEventArgs = valueEventArgs as MixPassListValueEventArgs;
            if (mixPassListValueEventArgs != null)
            {
                Sorter.SetList(mixPassListValueEventArgs.MixPassIdsNamesAndDates.ToList());
            }
        }

        #endregion

        /// <summary>
        /// populates the Mix Passes from the Sorter
        /// </summary>
        private void HandleMixPassListChanged(object _, System.EventArgs args)
        {
            // Collects the newly created item view models in sorted order.
            var oldIndices = new List<MixPassListItemViewModel>();
            // Captured before the set is cleared, because CheckedMixPassIds reads the set.
            var oldIds = CheckedMixPassIds;
            var oldState = AllChecked;

            _checkedItems.Clear();
            foreach (var mixPass in Sorter.SortedList)
            {
                var mixPassVm = new MixPassListItemViewModel(mixPass, _selectAllCommandVM);
                // The check carries over by id. Ids of passes that are no longer in the list are
                // dropped.
                if (oldIds.Contains(mixPassVm.Id))
                {
                    mixPassVm.IsCheckedForEdit = true;
                    _checkedItems.Add(mixPassVm);
                }

                mixPassVm.UpdateIsCurrentLoadedPass(_currentLoadedPassId);
                oldIndices.Add(mixPassVm);
            }

            // Replaces the whole collection in one range operation.
            MixPassCollection.ClearAndAddRange(oldIndices);

            // The comparison is order-sensitive, so the same ids in a different order also count
            // as a change and raise the event.
            if (!oldIds.SequenceEqual(CheckedMixPassIds))
            {
                _checkedMixPassIdsChanged?.Invoke(this, System.EventArgs.Empty);
            }

            // For example, when the list becomes empty, AllChecked turns true and the change is
            // notified.
            if (AllChecked != oldState)
            {
                TriggerAllCheckedChanged();
            }
        }

        private void TriggerAllCheckedChanged()
        {
            OnPropertyChanged("AllChecked");
        }

        /// <summary>
        /// Toggles only the item passed as the parameter; a parameter that isn't an item view model
        /// does nothing.
        /// </summary>
        private void ToggleCheckAll(object obj)
        {
            var mixPassVm = obj as MixPassListItemViewModel;
            if (mixPassVm != null)
            {
                var boolTargetValue = !mixPassVm.IsCheckedForEdit;
                SetCheckedState(mixPassVm, boolTargetValue);

                _checkedMixPassIdsChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the checked state of an item.
        /// </summary>
        private void SetCheckedState(MixPassListItemViewModel item, bool value)
        {
            // Skipping unchanged values keeps the set and the AllChecked notification from being
            // touched needlessly.
            if (item.IsCheckedForEdit == value)
            {
                return;
            }

            // Captured before the change, so AllChecked is notified only when it actually flips.
            var oldAllChecked = AllChecked;

            item.IsCheckedForEdit = value;

            if (item.IsCheckedForEdit)
            {
                _checkedItems.Add(item);
            }
            else
            {
                _checkedItems.Remove(item);
            }

            if (oldAllChecked != AllChecked)
            {
                TriggerAllCheckedChanged();
            }
        }
        #endregion
    }
}
