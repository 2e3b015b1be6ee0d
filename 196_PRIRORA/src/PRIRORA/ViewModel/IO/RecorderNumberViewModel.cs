/*
 * Holds the number of the recorder selected for rehearsal, with 0 meaning none, and presents it as
 * a not-set option plus eight numbered options. A numbered option accepts a set request only when
 * its number is in both the valid and the available recorder-number lists of
 * RehearseModeViewModel. Those handlers are rebuilt whenever either list changes. Choosing an
 * option writes Value, and Display then marks the option matching Value as selected. Dispose must
 * run to drop the subscriptions to those static lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO
{
    /// <summary>
    /// Represents the number of the recorder that is to be rehearsed.
    /// </summary>
    public sealed class RecorderNumberViewModel : PropertyViewModel<int>
    {
        #region Fields
        /// <summary>
        /// This is the count of numbered options; the option at index i stands for recorder number
        /// i + 1.
        /// </summary>
        public const int MaxRecorders = 8;
        private ObservableCollection<BoolViewModel> options;
        private BoolViewModel notSetOption;
        private ReadOnlyObservableCollection<BoolViewModel> numberedOptions;
        #endregion // Fields

        #region Constructors
        internal RecorderNumberViewModel(string notSetLegend)
        {
            // The options are built before subscribing and before the first availability pass,
            // which iterates NumberedOptions.
            InitializeOptions(notSetLegend);

            RehearseModeViewModel.ValidRecorderNumbers.PropertyChanged += OnValidRecorderNumbersChanged;
            RehearseModeViewModel.AvailableRecorderNumbers.PropertyChanged += OnAvailableRecorderNumbersChanged;

            UpdateOptionAvailability();
        }

        private void InitializeOptions(string notSetLegend)
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                NotSetOption = new BoolViewModel
                {
                    LongLegend = notSetLegend,
                    RequestSetValue = ClearRecorderNumber
                }
            });

            // Legends "1" to "8" use the invariant culture. These options start with no
            // RequestSetValue until UpdateOptionAvailability assigns one.
            options = new ObservableCollection<BoolViewModel>(from number in Enumerable.Range(1, MaxRecorders)
                                                               select number.ToString(CultureInfo.InvariantCulture) into legend
                                                               select new BoolViewModel
                                                               {
                                                                   LongLegend = legend
                                                               });

            // Only the read-only wrapper is exposed and added as a child; the inner collection
            // stays private.
            AddChildren((NumberedOptions = new ReadOnlyObservableCollection<BoolViewModel>(options)));
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Gets the boolean state to represent setting to no recorder.
        /// </summary>
        public BoolViewModel NotSetOption
        {
            get { return notSetOption; }
            private set { notSetOption = value; }
        }

        /// <summary>
        /// Gets a collection of boolean state viewmodels, one of which represents a recorder number to be
        /// selected.
        /// </summary>
        public ReadOnlyObservableCollection<BoolViewModel> NumberedOptions
        {
            get { return numberedOptions; }
            private set { numberedOptions = value; }
        }
        #endregion // Properties

        #region Methods
        private void SelectRecorderNumber(int recorderNumber)
        {
            // Value is assigned only on a change, so choosing the already selected number again
            // causes no redundant set.
            if (Value != recorderNumber)
                Value = recorderNumber;
        }

        private void UpdateOptionAvailability()
        {
            List<int> validRecorderNumbers = RehearseModeViewModel.ValidRecorderNumbers.IntListDisplayList;
            // If either list is not available yet, the method returns without touching the
            // options, and their earlier handlers stay in place.
            if (validRecorderNumbers == null) return;

            List<int> availableRecorderNumbers = RehearseModeViewModel.AvailableRecorderNumbers.IntListDisplayList;
            if (availableRecorderNumbers == null) return;

            for (int i = 0; i < NumberedOptions.Count; ++i)
            {
                // A fresh object per iteration gives each lambda its own number. A for-loop
                // variable is shared across iterations, so capturing i directly would make every
                // option use the final value.
                var numberedOpt = new
                {
                    CapturedThis = this,
                    RecorderNumber = i + 1
                };

                BoolViewModel opt = NumberedOptions[i];

                // Example: valid {1,2,3} and available {2,3,5} enable only options 2 and 3, while
                // options 1 and 4 to 8 get null and accept no selection. The lambda ignores the
                // bool it is given.
                if (validRecorderNumbers.Contains(numberedOpt.RecorderNumber)
                    && availableRecorderNumbers.Contains(numberedOpt.RecorderNumber))
                    opt.RequestSetValue = check => numberedOpt.CapturedThis.SelectRecorderNumber(numberedOpt.RecorderNumber);
                else
                    opt.RequestSetValue = null;
            }
        }

        public override bool Display(int value)
        {
            // Option selection is refreshed only when the base reports that the value was
            // displayed.
            if (!base.Display(value))
                return false;

            UpdateOptionSelection();
            return true;
        }

        private void UpdateOptionSelection()
        {
            ReadOnlyObservableCollection<BoolViewModel> numberedOpts = NumberedOptions;
            // NumberedOptions is null after Dispose, so the update is skipped then.
            if (numberedOpts == null) return;

            // Reset selected field of all options.
            foreach (BoolViewModel opt in numberedOpts)
                opt.Display(false);

            var recorderNumber = Value;
            // Zero selects the not-set option and leaves every numbered option cleared.
            if (recorderNumber == 0)
            {
                NotSetOption.Display(true);
                return;
            }
            NotSetOption.Display(false);

            // Value 3 marks index 2. A value above MaxRecorders marks no numbered option, and the
            // not-set option stays cleared.
            var optIndex = recorderNumber - 1;
            if (optIndex < numberedOpts.Count)
                numberedOpts[optIndex].Display(true);
        }

        #region EventHandling
        private void OnValidRecorderNumbersChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateOptionAvailability();
        }

        private void OnAvailableRecorderNumbersChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateOptionAvailability();
        }
        #endregion // Event Handling
        #endregion // Methods

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The lists are static, so without these unsubscribes they would keep calling
                    // into a disposed instance.
                    RehearseModeViewModel.ValidRecorderNumbers.PropertyChanged -= OnValidRecorderNumbersChanged;
                    RehearseModeViewModel.AvailableRecorderNumbers.PropertyChanged -= OnAvailableRecorderNumbersChanged;

                    // Each option is removed from the children before it is disposed, and then the
                    // collection reference is dropped.
                    if (NumberedOptions != null)
                        foreach (BoolViewModel vm in NumberedOptions)
                        {
                            RemoveChild(vm);
                            vm.Dispose();
                        }
                    NumberedOptions = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void ClearRecorderNumber(bool value)
        {
            // The bool from the request is ignored; any request on the not-set option sets Value
            // to 0.
            SelectRecorderNumber(0);
        }
        #endregion
    }
}
