/*
 * Base for sortable view models keyed by an enum of sort parameters. Setting SortOrder also swaps
 * in the NaturalSortComparer that matches that order, so code using the comparer follows the
 * order. ApplySorting and InvertSortOrder both change the order through that setter. Listeners
 * learn of new parameters through SorterParametersChanged, which is raised by
 * CallFilterParametersChanged. Derived classes fill in the allowed parameters, value names,
 * description and current parameter.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter
{
    public abstract class BaseSorter<TEnum> : ViewModel
    {
        private SortOrder _sortOrder;
        private TEnum[] _allowedSortParameters;
        private NaturalSortComparer _naturalSortComparer;
        private TEnum _sortParam;
        private TEnum _currentSortParam;
        private EventHandler _sorterParametersChanged;
        private List<string> _validValueNames;
        private string _description;

        protected TEnum[] AllowedSortParameters
        {
            get => _allowedSortParameters;
            set => _allowedSortParameters = value;
        }

        protected NaturalSortComparer NaturalSortComparer
        {
            get => _naturalSortComparer;
            set => _naturalSortComparer = value;
        }

        protected TEnum CurrentSortParam
        {
            get => _currentSortParam;
            set => _currentSortParam = value;
        }

        public SortOrder SortOrder
        {
            get => _sortOrder;
            protected set
            {
                // The comparer is replaced and PropertyChanged raised only on a real change; an
                // order outside the four cases keeps the previous comparer but still notifies.
                if (_sortOrder != value)
                {
                    _sortOrder = value;

                    switch (value)
                    {
                        case Sorter.SortOrder.Ascending:
                            NaturalSortComparer = NaturalSortComparer.Ascending;
                            break;
                        case Sorter.SortOrder.Descending:
                            NaturalSortComparer = NaturalSortComparer.Descending;
                            break;
                        case Sorter.SortOrder.AscendingCaseSensitive:
                            NaturalSortComparer = NaturalSortComparer.AscendingCaseSensitive;
                            break;
                        case Sorter.SortOrder.DescendingCaseSensitive:
                            NaturalSortComparer = NaturalSortComparer.DescendingCaseSensitive;
                            break;
                    }

                    OnPropertyChanged(nameof(SortOrder));
                }
            }
        }

        public TEnum SortParam
        {
            get => _sortParam;
            protected set => _sortParam = value;
        }

        /// <summary>
        /// The add and remove accessors keep handlers in a private delegate, so derived classes
        /// raise the event only through CallFilterParametersChanged.
        /// </summary>
        public event EventHandler SorterParametersChanged
        {
            add => _sorterParametersChanged += value;
            remove => _sorterParametersChanged -= value;
        }

        /// <summary>
        /// True when the current comparer is NaturalSortComparer.Descending; any other comparer
        /// gives false.
        /// </summary>
        public bool IsReverseSort => NaturalSortComparer == NaturalSortComparer.Descending;

        /// <summary>
        /// Choosing a parameter always restarts at plain ascending order. If the order was already
        /// Ascending the setter does nothing, so IsReverseSort is notified here explicitly before
        /// subscribers are told.
        /// </summary>
        public void ApplySorting(TEnum parameter)
        {
            SortParam = parameter;
            SortOrder = Sorter.SortOrder.Ascending;
            OnPropertyChanged(nameof(IsReverseSort));

            CallFilterParametersChanged();
        }

        /// <summary>
        /// Reads CurrentSortParam, which is set separately from the SortParam that ApplySorting
        /// stores.
        /// </summary>
        public string ValueName => CurrentSortParam.ToString();

        public List<string> ValidValueNames
        {
            get => _validValueNames;
            protected set => _validValueNames = value;
        }

        public string Description
        {
            get => _description;
            protected set => _description = value;
        }

        protected void CallFilterParametersChanged()
        {
            _sorterParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flips the direction and keeps the case sensitivity, e.g. AscendingCaseSensitive becomes
        /// DescendingCaseSensitive. Going through the SortOrder setter updates the comparer and
        /// notifies, but SorterParametersChanged is not raised.
        /// </summary>
        protected void InvertSortOrder()
        {
           
            switch (_sortOrder)
            {
                case Sorter.SortOrder.Ascending:
                    SortOrder = Sorter.SortOrder.Descending;
                    break;
                case Sorter.SortOrder.Descending:
                    SortOrder = Sorter.SortOrder.Ascending;
                    break;
                case Sorter.SortOrder.AscendingCaseSensitive:
                    SortOrder = Sorter.SortOrder.DescendingCaseSensitive;
                    break;
                case Sorter.SortOrder.DescendingCaseSensitive:
                    SortOrder = Sorter.SortOrder.AscendingCaseSensitive;
                    break;
            }
        }
    }
   
}
