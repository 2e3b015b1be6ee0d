/*
 * Drives a store/recall filter panel. Two LED switches choose whether edits apply to the store or
 * the recall side, and FilterViewModel points at either the global or the scene filter singleton.
 * GroupValid and GroupColour derive the group LED from the active filter's update mode and the
 * selected cue. They are re-raised when the cue changes, when either singleton reports
 * FilterUpdateMode, or when the mode switches. The toggle methods flip every edit cell in a
 * DataTable's "Edit" column or "Edit" row at once; they read AutomationModifierReporter, so it
 * must be set before they are called.
 */
using PRIRORA.ViewModel.CueAutomation;
using System;
using System.ComponentModel;
using System.Data;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class StoreRecallFilterViewModel : SelectablePanelViewModel
    {
        #region Constructors

        public StoreRecallFilterViewModel()
        {
            // The fields are assigned inside the initializer, so the instances held in the
            // dictionary are the same ones returned by the properties.
            this.SelectableViewControls = new System.Collections.Generic.Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "StoreFilterSelected", this.storeFilterSelected = new LedSwitchAssignerControlViewModel() },
                { "RecallFilterSelected", this.recallFilterSelected = new LedSwitchAssignerControlViewModel() },
            };

            // Both switches share one handler, which uses the sender to decide whether FilterType
            // also needs re-raising.
            this.StoreFilterSelected.BoolLedStateChanged += this.OnFilterSelectionChanged;
            this.RecallFilterSelected.BoolLedStateChanged += this.OnFilterSelectionChanged;

            // Both singletons are watched whichever one is active, so a mode change on either one
            // re-raises the group properties.
            AutomationSceneFilterViewModel.Instance.PropertyChanged += this.OnSceneFilterPropertyChanged;
            AutomationGlobalFilterViewModel.Instance.PropertyChanged += this.OnGlobalFilterPropertyChanged;

            // FilterViewModel is set here so it is not left unset by the constructor; GroupValid,
            // GroupColour and IsGlobal all dereference it.
            this.SetGlobalMode(); // Defaults to Global Mode
        }

        #endregion

        /*
         * Main View control
         */
        #region Programmatically assigned controls

        private readonly LedSwitchAssignerControlViewModel storeFilterSelected;
        /// <summary>
        /// Used to control if the store mode is enabled or not
        /// </summary>
        public LedSwitchAssignerControlViewModel StoreFilterSelected
        {
            get 
            {
                return this.storeFilterSelected; 
            }
        }

        private readonly LedSwitchAssignerControlViewModel recallFilterSelected;
        /// <summary>
        /// Used to control if the recall mode is enabled or not
        /// </summary>
        public LedSwitchAssignerControlViewModel RecallFilterSelected
        {
            get 
            { 
                return this.recallFilterSelected; 
            }
        }
        #endregion

        #region User interaction

        private AutomationStoreRecallFilterViewModelBase filterViewModel;
        /// <summary>
        /// Which view model to use
        /// </summary>
        public AutomationStoreRecallFilterViewModelBase FilterViewModel
        {
            get { return this.filterViewModel; }
            private set
            {
                this.filterViewModel = value;
            }
        }

        /// <summary>
        /// Is a tool being used (since if not all cells become inactive)
        /// </summary>
        public bool FilterSelected
        {
            get
            {
                // True when either switch is lit; with both off, the cells in the panel act as
                // inactive.
                return this.StoreFilterSelected.BoolLedState || this.RecallFilterSelected.BoolLedState;
            }
        }

        public AutomationStoreRecallFilterViewModelBase.FilterType FilterType
        {
            get
            {
                // Store wins if both are lit. With neither lit this still reports Store, so check
                // FilterSelected to tell "nothing selected" apart.
                return this.StoreFilterSelected.BoolLedState ? AutomationStoreRecallFilterViewModelBase.FilterType.Store : 
                    (this.RecallFilterSelected.BoolLedState ? AutomationStoreRecallFilterViewModelBase.FilterType.Recall : AutomationStoreRecallFilterViewModelBase.FilterType.Store);
            }
        }

        #endregion

        /// <summary>
        /// In PROGRESS mode this is always true. In EDIT mode it is true only when a cue is
        /// selected and that cue is in a group; the `== true` turns a null reporter or null cue
        /// into false. Any other mode gives false.
        /// </summary>
        public bool GroupValid
        {
            get
            {
                if (this.FilterViewModel.FilterUpdateMode == FilterUpdateMode.PROGRESS)
                {
                    return true;
                }
                if (this.FilterViewModel.FilterUpdateMode == FilterUpdateMode.EDIT)
                {
                    return this.SelectedCueReporter?.SelectedCue?.GroupId.InGroup == true;
                }
                return false;
            }
        }

        /// <summary>
        /// In PROGRESS mode the colour is always blue. In EDIT mode it is OFF with no selected cue,
        /// otherwise the entry of EditGroupLedColours at the cue's group id. Every other mode gives
        /// OFF.
        /// </summary>
        public LedColourType GroupColour
        {
            get
            {
                if (this.FilterViewModel.FilterUpdateMode == FilterUpdateMode.PROGRESS)
                {
                    return LedColourType.BLUE;
                }
                if (this.FilterViewModel.FilterUpdateMode == FilterUpdateMode.EDIT)
                {
                    if (this.SelectedCueReporter?.SelectedCue == null)
                    {
                        return LedColourType.OFF;
                    }
                    return DisplayUtils.ColourConstants.EditGroupLedColours[this.SelectedCueReporter.SelectedCue.GroupId.GroupId];
                }
                return LedColourType.OFF;
            }
        }

        /// <summary>
        /// Both properties read the same inputs (update mode and selected cue), so they are always
        /// raised together.
        /// </summary>
        private void NotifyGroupChanged()
        {
            this.OnPropertyChanged("GroupValid");
            this.OnPropertyChanged("GroupColour");
        }

        #region Selected cue and CueList control
        private IReportsCueListSelected selectedCueReporter;
        public IReportsCueListSelected SelectedCueReporter
        {
            get
            {
                return this.selectedCueReporter;
            }
            // The old reporter is detached before the new one is attached, so only one reporter's
            // SelectedCueChanged reaches this object. Re-assigning the same instance detaches and
            // reattaches it, which never leaves a double subscription.
            set
            {
                if (this.selectedCueReporter != null)
                {
                    this.selectedCueReporter.SelectedCueChanged -= this.OnSelectedCueChanged;
                }
                this.selectedCueReporter = value;
                if (this.selectedCueReporter != null)
                {
                    this.selectedCueReporter.SelectedCueChanged += this.OnSelectedCueChanged;
                }
                OnPropertyChanged("SelectedCueReporter");
            }
        }

        private void OnSelectedCueChanged(object sender, EventArgs e)
        {
            NotifyGroupChanged();
        }
        #endregion

        #region Automation modified control
        private IReportsAutomationModifiers automationModifierReporter;

        /// <summary>
        /// Reports cuechanges so we can store/clear dirty view.
        /// </summary>
        public IReportsAutomationModifiers AutomationModifierReporter
        {
            get
            {
                return this.automationModifierReporter;
            }
            set
            {
                this.automationModifierReporter = value;
                OnPropertyChanged("AutomationModifierReporter");
            }
        }
        #endregion

        #region Event Handing
        private void OnGlobalFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FilterUpdateMode"))
            {
                NotifyGroupChanged();
            }
        }

        private void OnSceneFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FilterUpdateMode"))
            {
                NotifyGroupChanged();
            }
        }

        /// <summary>
        /// FilterSelected is re-raised on every change. FilterType is re-raised only when the
        /// sending switch has just turned on.
        /// </summary>
        private void OnFilterSelectionChanged(object sender, System.EventArgs e)
        {
            this.OnPropertyChanged("FilterSelected");

            var control = sender as LedSwitchAssignerControlViewModel;
            if (control != null && control.BoolLedState)
            {
                this.OnPropertyChanged("FilterType");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The FilterViewModel setter raises nothing itself, so this method raises FilterViewModel
        /// and IsGlobal, then the group properties, which depend on the newly active filter's mode.
        /// </summary>
        public void SetGlobalMode()
        {
            this.FilterViewModel = AutomationGlobalFilterViewModel.Instance;
            OnPropertyChanged("FilterViewModel");
            OnPropertyChanged("IsGlobal");
            this.NotifyGroupChanged();
        }

        public void SetSceneMode()
        {
            this.FilterViewModel = AutomationSceneFilterViewModel.Instance;
            OnPropertyChanged("FilterViewModel");
            OnPropertyChanged("IsGlobal");
            this.NotifyGroupChanged();
        }

        /// <summary>
        /// This is a reference comparison: true only while the global singleton is the active
        /// filter.
        /// </summary>
        public bool IsGlobal
        {
            get { return this.FilterViewModel == AutomationGlobalFilterViewModel.Instance; }
        }

        /// <summary>
        /// Nothing happens when the name is null or already matches the active filter's row.
        /// Otherwise both singletons get the row, so switching between global and scene mode keeps
        /// the same detailed row.
        /// </summary>
        public void SetDetailedRow(string rowName)
        {
            if (rowName != null && !rowName.Equals(this.FilterViewModel.DetailedRowName))
            {
                AutomationSceneFilterViewModel.Instance.SetDetailedRow(rowName);
                AutomationGlobalFilterViewModel.Instance.SetDetailedRow(rowName);
            }
        }

        public void ApplyEditCommand(AutomationStoreRecallFilterViewModelBase.EditType editType)
        {
            // Uses the current FilterType, so with no switch lit the edit is sent as Store.
            this.FilterViewModel.SendEdit(FilterType, editType);
        }

        #region Selecting of cells

        /// <summary>
        /// DataColumnCollection.IndexOf returns -1 when no column has that name; callers treat a
        /// negative index as "nothing to do".
        /// </summary>
        private static int GetColumnIndex(DataTable table, string columnName)
        {
            return table.Columns.IndexOf(columnName);
        }

        /// <summary>
        /// The row name is taken from the first item of each row. The index of the first match is
        /// returned, or -1 when no row matches.
        /// </summary>
        private static int GetRowIndex(DataTable table, string rowName)
        {
            for (int index = 0; index < table.Rows.Count; index++)
            {
                if (table.Rows[index].ItemArray[0].Equals(rowName))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Loops over all cells and determines if display should toggle on or off
        /// </summary>
        private bool AreAllEditRowsSelected(DataTable table)
        {
            int column = GetColumnIndex(table, "Edit");
            if (column >= 0)
            {
                bool allSelected = true;
                foreach (var row in table.Rows)
                {
                    var cell = ((DataRow)row).ItemArray[column] as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData;
                    if (cell != null && cell.IsEditCell)
                    {
                        var status = this.FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store
                            ? cell.StoreStatus
                            : cell.RecallStatus;

                        allSelected = allSelected && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOn;
                    }
                }
                return allSelected;
            }
            return false;
        }


        /// <summary>
        /// Gets the state of thie row's edit status and turns all cells off or on depending on previous state.
        /// </summary>
        /// <param name="table">The column</param>
        public void ToggleEditAllRows(DataTable table)
        {
            // When edit mode is off the table is left untouched.
            if (!AutomationModifierReporter.EditModeEnabled)
            {
                return;
            }

            // The all-on test is made once, before the loop, because toggling changes the statuses
            // the loop reads. Example: EditOn, EditOff, EditOff gives false, so both EditOff cells
            // are toggled. The next call sees all EditOn and toggles all three.
            bool toggle = this.AreAllEditRowsSelected(table);

            int column = GetColumnIndex(table, "Edit");
            if (column >= 0)
            {
                foreach (var row in table.Rows)
                {
                    var cell = ((DataRow)row).ItemArray[column] as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData;
                    if (cell != null && cell.IsEditCell)
                    {
                        var status = this.FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store
                            ? cell.StoreStatus
                            : cell.RecallStatus;


                        // Only cells whose state is EditOn or EditOff are toggled. Any
                        // other status is left as it is.
                        if ((toggle && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOn)
                            || (!toggle && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOff))
                        {
                            cell.Toggle(this.FilterType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loops over all cells and determines if display should toggle on or off
        /// </summary>
        private bool AreAllEditColumnsSelected(DataTable table)
        {
            int rowIndex = GetRowIndex(table, "Edit");
            if (rowIndex >= 0)
            {
                bool allSelected = true;
                foreach (var item in table.Rows[rowIndex].ItemArray)
                {
                    var cell = item as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData;
                    if (cell != null && cell.IsEditCell)
                    {
                        var status = this.FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store
                            ? cell.StoreStatus
                            : cell.RecallStatus;

                        allSelected = allSelected && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOn;
                    }
                }
                return allSelected;
            }
            return false;
        }

        /// <summary>
        /// Gets the state of thie row's edit status and turns all cells off or on depending on previous state.
        /// </summary>
        /// <param name="table">The column</param>
        public void ToggleEditAllColumns(DataTable table)
        {
            if (!this.AutomationModifierReporter.EditModeEnabled)
            {
                return;
            }

            bool toggle = this.AreAllEditColumnsSelected(table);

            int rowIndex = GetRowIndex(table, "Edit");
            if (rowIndex >= 0)
            {
                foreach (var item in table.Rows[rowIndex].ItemArray)
                {
                    var cell = item as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData;
                    if (cell != null && cell.IsEditCell)
                    {
                        var status = this.FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store
                            ? cell.StoreStatus
                            : cell.RecallStatus;


                        if ((toggle && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOn)
                            || (!toggle && status == AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.EditOff))
                        {
                            cell.Toggle(this.FilterType);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Only the active filter is reset; the other singleton keeps its edits.
        /// </summary>
        public void ResetAllEditCells()
        {
            this.FilterViewModel.ResetAllEdits();
        }

        #endregion
    }
}
