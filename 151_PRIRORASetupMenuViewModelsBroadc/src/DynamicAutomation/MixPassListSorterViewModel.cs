/*
 * Keeps a list of mix pass entries sorted by one user-selectable criterion: creation time or
 * alphanumeric name order, plus the id in development mode. SetList replaces the list and
 * RequestSetValue changes the criterion. Both sort the list in place, using this class as the
 * comparer, and then raise SortedListChanged so a listener can rebuild its view. The criteria are
 * offered as description strings through the value-name selection members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class MixPassListSorterViewModel : PRIRORA.UIFramework.ViewModel, IComparer<MixPassIdNameAndDateValueEventArgs>, IValueNameDisplayAndSelection
    {
        #region Events

        /// <summary>
        /// Occurs when Mix Passes was added, removed or the list was reordered.
        /// </summary>
        public event EventHandler SortedListChanged;

        #endregion

        #region Private Fields

        /// <summary>
        /// The selectable criteria, fixed at construction; their order sets the order of
        /// ValidValueNames, and the first entry becomes the default.
        /// </summary>
        private readonly SortParam[] _sortParams;
        private SortParam _selectedSortParam;

        private bool _sortInReverseOrder;

        private readonly ReadOnlyObservableCollection<string> _validValueNames;

        /// <summary>
        /// Used only by the Alphanumeric criterion to compare mix pass names.
        /// </summary>
        private readonly IComparer<string> _alphanumericComparer = new NaturalSortComparer(true, false);
        /// <summary>
        /// Starts empty, so sorting and notifying before the first SetList works on an empty list.
        /// </summary>
        private List<MixPassIdNameAndDateValueEventArgs> _sortedList = new List<MixPassIdNameAndDateValueEventArgs>();
        private bool _selectionEnabled;

        #endregion

        #region Public Constructors

        public MixPassListSorterViewModel()
        {
            // The Id criterion is offered only in development mode.
            _sortParams = ProcessUtil.IsInDevelopmentMode
                ? new[] { SortParam.Time, SortParam.Alphanumeric, SortParam.Id }
                : new[] { SortParam.Time, SortParam.Alphanumeric };

            // Time is the default because it is first in both arrays.
            _selectedSortParam = _sortParams.First();

            // RequestSetValue accepts only names found here, so outside development mode a string
            // that parses as Id is still rejected.
            _validValueNames = new ReadOnlyObservableCollection<string>(
                new ObservableCollection<string>(_sortParams.Select(sortParam => sortParam.ToDescription())));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the sorted list.
        /// </summary>
        public List<MixPassIdNameAndDateValueEventArgs> SortedList
        {
            get
            {
                return _sortedList;
            }

            private set
            {
                _sortedList = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sort in reverse order.
        /// </summary>
        public bool SortInReverseOrder
        {
            get
            {
                return _sortInReverseOrder;
            }
            set
            {
                _sortInReverseOrder = value;
            }
        }

        #endregion

        #region Implementation of IValueNameDisplayAndSelection

        /// <summary>
        /// Gets a <see cref="string"/> containing the name of the currently selected value.
        /// If the user should not be able to select the value, it should be <see langword="null" />.
        /// </summary>
        public string ValueName
        {
            get
            {
                return _selectedSortParam.ToDescription();
            }
        }

        /// <summary>
        /// Gets the valid selection value names.
        /// </summary>
        public ReadOnlyObservableCollection<string> ValidValueNames
        {
            get
            {
                return _validValueNames;
            }
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the complete selection is enabled.
        /// </summary>
        public bool SelectionEnabled
        {
            get
            {
                return _selectionEnabled;
            }
            private set
            {
                _selectionEnabled = value;
            }
        }

        /// <summary>
        /// Sets the list of Mix Pass argument.
        /// </summary>
        public void SetList(List<MixPassIdNameAndDateValueEventArgs> newList)
        {
            // If any entry is null, the whole call is ignored and the previous list stays. The
            // comparer dereferences entries without null checks. An empty list passes this test.
            if (!newList.All(mixPass => mixPass != null))
            {
                return;
            }

            // The caller's list instance is stored, not a copy, so the sorting below reorders the
            // caller's list too.
            SortedList = newList;

            // The setter raises no notification, so it is raised explicitly on the next line.
            // Selection is enabled only while there is at least one entry.
            SelectionEnabled = SortedList.Count > 0;
            OnPropertyChanged("SelectionEnabled");
            HandleSortedListChanged();
        }

        #endregion

        #region Implementation of IComparer<in MixPassIdNameAndDateValueEventArgs>

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        int IComparer<MixPassIdNameAndDateValueEventArgs>.Compare(MixPassIdNameAndDateValueEventArgs x, MixPassIdNameAndDateValueEventArgs y)
        {
            // Returns -1, 0 or 1 for the Time and Id criteria. For Alphanumeric it returns
            // whatever the name comparer yields.
            switch (_selectedSortParam)
            {
                case SortParam.Time:
                    // Earlier creation time sorts first. Equal times break out of the switch and
                    // return 0, so there is no secondary ordering.
                    if (!x.MixPassCreationDateTime.Equals(y.MixPassCreationDateTime))
                    {
                        return x.MixPassCreationDateTime <= y.MixPassCreationDateTime
                            ? -1
                            : 1;
                    }

                    break;

                case SortParam.Alphanumeric:
                    // Ties in name are returned as the comparer reports them, with no fallback to
                    // time or id.
                    return _alphanumericComparer.Compare(
                        x.MixPassName, y.MixPassName);

                case SortParam.Id:
                // Id and any unlisted value sort by ascending uid; for example, uid 3 comes before
                // uid 7.
                default:
                    if (!x.MixPassUid.Equals(y.MixPassUid))
                    {
                        return x.MixPassUid > y.MixPassUid
                            ? 1
                            : -1;
                    }

                    break;
            }

            return 0;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public void RequestSetValue(string stringValueName)
        {
            SortParam sortParamValue;

            // Ignores strings that don't parse, that aren't offered, or that name the current
            // criterion; none of these cause a re-sort or notification.
            if (!stringValueName.TryGetEnumValue(out sortParamValue)
                || !ValidValueNames.Contains(stringValueName)
                || _selectedSortParam == sortParamValue)
            {
                return;
            }

            _selectedSortParam = sortParamValue;

            OnPropertyChanged("ValueName");
            HandleSortedListChanged();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// List.Sort is not stable, so entries that compare equal, such as two passes with the same
        /// creation time, may swap places on each re-sort.
        /// </summary>
        private void HandleSortedListChanged()
        {
            SortedList.Sort(this);

            SortedListChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
