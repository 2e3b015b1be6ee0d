/*
 * Shows a fixed array of format names one page at a time to a view bound to its properties. The
 * constructor works out the page count and builds page 0. Each page-left or page-right command
 * moves the current page index, rebuilds that page's items and a one-hot array that marks the
 * current page, and then raises the CanPageLeft and CanPageRight notifications. Listeners can
 * follow page changes either through property notifications or through CurrentPageContentsChanged.
 */
using PRIRORA.AssignerLib;
using AttachedCommandBehavior;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework;
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DisplayUtils;
using PRIRORA.Severity;
using PRIRORA.DisplayUtils.ConsoleConfig;
using System.IO.Ports;
using DanteStageBoxGUI.ViewModels;


namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class FormatsPagingViewModel : PRIRORA.UIFramework.ViewModel
    {
        /// <summary>
        /// Page size and page count are set once in the constructor; after that only _currentPage
        /// changes.
        /// </summary>
        private readonly int _itemsPerPage;
        private readonly FormatName[] _allItems;
        private int _currentPage = 0;
        private readonly int _pageCount;
        private List<FormatNameAndIdData> _currentPageContents;
        private bool[] _pageCheckboxStates;

        public FormatsPagingViewModel(FormatName[] allFormatNames, int namesPerPage)
        {
            // Expects a non-empty name list and a positive page size; the page-count division
            // below relies on both.
            PriroraAssert.Assert(allFormatNames.Length != 0);
            PriroraAssert.Assert(namesPerPage > 0);

            _allItems = allFormatNames;
            _itemsPerPage = namesPerPage;
            _currentPage = 0;
            // Rounds the page count up: 10 names at 4 per page give 2 whole pages plus 1 partial
            // page, so 3 pages.
            int numberOfWholePages = allFormatNames.Length / namesPerPage;
            int pagesWithPartialFill = (allFormatNames.Length % namesPerPage > 0) ? 1 : 0;
            _pageCount = numberOfWholePages + pagesWithPartialFill;
            PageLeftCommand = new SimpleCommand { ExecuteDelegate = PageLeft };
            PageRightCommand = new SimpleCommand { ExecuteDelegate = PageRight };
            RebuildPageContentsAndStates();
        }

        public event EventHandler CurrentPageContentsChanged;

        /// <summary>
        /// Holds one flag per page, true only for the current page; on the second of three pages it
        /// is {false, true, false}.
        /// </summary>
        public bool[] PageSelectionStates
        {
            get { return _pageCheckboxStates; }
            set
            {
                _pageCheckboxStates = value;
                OnPropertyChanged("PageSelectionStates");
            }
        }
        
        public List<FormatNameAndIdData> CurrentPageContents
        {
            get { return _currentPageContents; }
            // Raises the property change and then CurrentPageContentsChanged on every rebuild,
            // even when the page holds the same items as before.
            set
            {
                _currentPageContents = value;
                OnPropertyChanged("CurrentPageContents");
                if (CurrentPageContentsChanged != null)
                {
                    CurrentPageContentsChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool CanPageLeft
        {
            get { return _currentPage > 0; }
        }

        public bool CanPageRight
        {
            get { return _currentPage < _pageCount - 1; }
        }

        public ICommand PageLeftCommand { get; private set; }
        public ICommand PageRightCommand { get; private set; }

        /// <summary>
        /// CanPageLeft and CanPageRight are computed getters with no setter to raise notifications,
        /// so this method raises them after each rebuild.
        /// </summary>
        private void RebuildPageContentsAndStates()
        {
            RebuildPageContents();
            RebuildPageStates();
            OnPropertyChanged("CanPageLeft");
            OnPropertyChanged("CanPageRight");
        }

        private void RebuildPageContents()
        {
            List<FormatNameAndIdData> updatedPageContents = new List<FormatNameAndIdData>();

            // Starts at _currentPage * _itemsPerPage and stops early at the end of the array. On
            // the last page of 10 names at 4 per page the start is 8, so only names 8 and 9 are
            // added.
            int localStartPosition = _currentPage * _itemsPerPage;
            for (int index = 0; index < _itemsPerPage; ++index)
            {
                int globalPosition = localStartPosition + index;
                if (globalPosition == _allItems.Length)
                {
                    break;
                }
                FormatName format = _allItems[globalPosition];
                updatedPageContents.Add(new FormatNameAndIdData(format));
            }

            CurrentPageContents = updatedPageContents;
        }

        private void RebuildPageStates()
        {
            bool[] pageStates = new bool[_pageCount];
            for (int index = 0; index < pageStates.Length; ++index)
            {
                pageStates[index] = (index == _currentPage);
            }
            PageSelectionStates = pageStates;
        }

        /// <summary>
        /// Does nothing on the first page, so the index never drops below 0; PageRight likewise
        /// stops at _pageCount - 1.
        /// </summary>
        private void PageLeft()
        {
            if (CanPageLeft)
            {
                --_currentPage;
                RebuildPageContentsAndStates();
            }
        }

        private void PageRight()
        {
            if (CanPageRight)
            {
                ++_currentPage;
                RebuildPageContentsAndStates();
            }
        }

        /// <summary>
        /// These overloads take the command parameter and are the ones the constructor binds to
        /// each SimpleCommand's ExecuteDelegate; they ignore the parameter.
        /// </summary>
        private void PageLeft(object unused)
        {
            PageLeft();
        }

        private void PageRight(object unused)
        {
            PageRight();
        }
    }
}
