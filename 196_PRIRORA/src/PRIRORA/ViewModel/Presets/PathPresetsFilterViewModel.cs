/*
 * Presents a grid of store and recall filters for path preset sections and keeps it in step with a
 * "PathPresetFilters" assigner control. After Load wires that control, each incoming
 * PresetPathFiltersValueEventArgs replaces the two filter dictionaries and rebuilds the table. A
 * user edit to a cell sends the whole table back through the same control. The selected file's
 * metadata, the list of available sections and the arg builder's parameter changes enable or
 * disable rows and set the recall tri-state. They also recompute CanLoadPreset, CanSavePreset and
 * the dynamics conversion flags. The table is shared state guarded by m_LockDataTable, and
 * m_SettingDataTable keeps programmatic cell changes from being echoed to the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using AssignerGroups;
using CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using System.Data;
using System.Linq;
using Options;
using JetBrains.Annotations;

namespace PRIRORA.ViewModel.Presets
{
    /// <summary>
    /// ViewModel for PathPresetsFilterView
    /// </summary>
    public class PathPresetsFilterViewModel : ContainerViewModel
    {
        #region Fields

        private static readonly SeverityTraceSource Tracing = new SeverityTraceSource("PathPresetsFilterViewModel");

        // lock object for data table
        private readonly object m_LockDataTable = new object();
        /// <summary>
        /// Holds one header row of string cells plus one row per section found in both filter
        /// dictionaries; replaced wholesale by RebuildTable.
        /// </summary>
        private ObservableDataTable m_PathPresetsFilterDataTable;

        // map of recall filters for currently displayed preset data
        private Dictionary<PresetUISection, bool> m_PresetPathRecallFilters;

        // map of store filters for currently displayed preset data
        private Dictionary<PresetUISection, bool> m_PresetPathStoreFilters;

        /// <summary>
        /// Created in Load; it both receives filter updates (DisplayChanged) and sends edited
        /// filters, so Load must run before any other member sends or expects data.
        /// </summary>
        private AutoEventAssignerControl m_PathPresetsStoreRecallFilters;
        private bool m_CanLoadPreset;
        private bool m_CanSavePreset;
        /// <summary>
        /// Set from the selected file's metadata when it contains WholePathSection.
        /// </summary>
        private bool m_IsWholePathPreset;
        private bool m_IsEqualiserPreset;
        private bool m_IsPathPresetsSectionSelected;
        private PathPresetFileMetadata m_PathPresetFileMetadata;

        // list of currently available channel sections
        private readonly List<PresetUISection> channelSectionsAvailable = new List<PresetUISection>();

        private const string SectionColumnHeader = "Section";
        private const string StoreColumnHeader = "Store";
        private const string RecallColumnHeader = "Recall";

        // provides broadcast specific pseudo sections
        private readonly PathPresetsArgBuilder m_PathPresetsArgBuilder;

        /// <summary>
        /// Set by UpdateLoadedFlags: from the broadcast to the following dynamics family ("1To2")
        /// or the reverse, depending on which family the file and package hold.
        /// </summary>
        private bool m_CanConvertDynamics1To2;
        private bool m_CanConvertDynamics2To1;
        private bool m_DynamicsConversionRequested;
        /// <summary>
        /// True only while OverrideRecallTriState writes a cell, so OnFilterBoolCellChanged ignores
        /// those writes instead of sending them to the server.
        /// </summary>
        private bool m_SettingDataTable;
        /// <summary>
        /// Set in RestrictAvailableSections from whether the restricted list includes the broadcast
        /// or following dynamics section; read only in the restricted branch of UpdateLoadedFlags.
        /// </summary>
        private bool m_PackageHasDynamicsDataBroadcast;
        private bool m_PackageHasDynamicsDataFollowing;

        #endregion

        #region Constructor

        /// <summary>
        /// The builder may be null; every compatibility check against it is then skipped and rows
        /// stay enabled, while RecallCompatibleRegularityFlags always returns false.
        /// </summary>
        internal PathPresetsFilterViewModel([CanBeNull] PathPresetsArgBuilder pathPresetsArgBuilder)
        {
            m_PathPresetsArgBuilder = pathPresetsArgBuilder;

            if (m_PathPresetsArgBuilder != null)
            {
                // Parameter changes from the builder re-run RefreshFilterTable and
                // EnableFilterDataTable once a table exists.
                m_PathPresetsArgBuilder.BuilderParametersChanged += OnParametersChanged;
            }

            foreach (PresetUISection section in Enum.GetValues(typeof(PresetUISection)))
            {
                channelSectionsAvailable.Add(section);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only when CanLoadPreset, CanSavePreset or DynamicsConversionRequested actually
        /// change value; the other flags raise PropertyChanged alone.
        /// </summary>
        public event EventHandler FilterOptionsChanged;

        #endregion

        #region Presentation Members

        [NotNull]
        public ObservableDataTable PathPresetsFilterDataTable
        {
            get
            {
                lock (m_LockDataTable)
                {
                    return m_PathPresetsFilterDataTable;
                }
            }

            private set
            {
                // RebuildTable calls this setter while already holding the same lock; Monitor
                // locks are re-entrant, so the nested lock does not block.
                lock (m_LockDataTable)
                {
                    m_PathPresetsFilterDataTable = value;
                }

                // Raised after the lock is released here, but when called from RebuildTable the
                // outer lock is still held.
                OnPropertyChanged();
            }
        }

        public bool CanLoadPreset
        {
            get => m_CanLoadPreset;

            private set
            {
                // The equality guard prevents duplicate PropertyChanged and FilterOptionsChanged
                // events when UpdateLoadedFlags assigns the same value again.
                if (m_CanLoadPreset == value) return;

                m_CanLoadPreset = value;
                OnPropertyChanged();

                OnFilterOptionsChanged();
            }
        }

        public bool CanSavePreset
        {
            get => m_CanSavePreset;

            private set
            {
                if (m_CanSavePreset == value) return;

                m_CanSavePreset = value;
                OnPropertyChanged();

                OnFilterOptionsChanged();
            }
        }

        public bool IsWholePathPreset
        {
            get => m_IsWholePathPreset;

            private set
            {
                if (m_IsWholePathPreset == value) return;

                m_IsWholePathPreset = value;
                OnPropertyChanged();
            }
        }

        public bool IsEqualiserPreset
        {
            get => m_IsEqualiserPreset;

            private set
            {
                if (m_IsEqualiserPreset == value) return;

                m_IsEqualiserPreset = value;
                OnPropertyChanged();
            }
        }

        public bool IsPathPresetSectionSelected
        {
            get => m_IsPathPresetsSectionSelected;

            private set
            {
                if (m_IsPathPresetsSectionSelected == value) return;

                m_IsPathPresetsSectionSelected = value;
                OnPropertyChanged();
            }
        }

        public bool CanConvertDynamics1To2
        {
            get => m_CanConvertDynamics1To2;

            private set
            {
                if (m_CanConvertDynamics1To2 == value) return;

                m_CanConvertDynamics1To2 = value;
                OnPropertyChanged();
            }
        }

        public bool CanConvertDynamics2To1
        {
            get => m_CanConvertDynamics2To1;

            private set
            {
                if (m_CanConvertDynamics2To1 == value) return;

                m_CanConvertDynamics2To1 = value;
                OnPropertyChanged();
            }
        }

        public bool DynamicsConversionRequested
        {
            get => m_DynamicsConversionRequested;

            private set
            {
                if (m_DynamicsConversionRequested == value) return;

                m_DynamicsConversionRequested = value;
                OnPropertyChanged();

                OnFilterOptionsChanged();
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// Loads the ViewModel.
        /// </summary>
        public override void Load()
        {
            Tracing.TraceEvent(TraceEventType.Information, 0, "Loading.");
            base.Load();

            // The handler is attached before AssignByName so updates from the assigned control
            // reach OnPresetPresetFiltersChanged.
            m_PathPresetsStoreRecallFilters = new AutoEventAssignerControl("PathPresetsStoreRecallFiliters", AssignerRegularity.Constant, 0, 0);
            m_PathPresetsStoreRecallFilters.DisplayChanged += OnPresetPresetFiltersChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(m_PathPresetsStoreRecallFilters, "PathPresetFilters",
                AssignerRegularity.Constant, 0, 0, AssignerFunctionLocation.ViewPersistedAssigns);
        }

        /// <summary>
        /// Restricts the filter options presented to the sections provided
        /// </summary>
        /// <param name="sectionsToAllow">The only sections that should be available</param>
        public void RestrictAvailableSections([NotNull] List<PresetUISection> sectionsToAllow)
        {
            // The per-section listing is built only when Information tracing is enabled, avoiding
            // the loop otherwise.
            if (Tracing.Switch.ShouldTrace(TraceEventType.Information))
            {
                Tracing.TraceEvent(TraceEventType.Information, 0,
                    "Restricting available sections to :");
                foreach (PresetUISection section in sectionsToAllow)
                {
                    Tracing.TraceEvent(TraceEventType.Information, 0,
                        $"\t{section.FullDisplayName()}.");
                }
            }

            // The list is replaced, not merged; an empty list disables every row unless later
            // restored.
            channelSectionsAvailable.Clear();
            channelSectionsAvailable.AddRange(sectionsToAllow);

            // PathPresetSection in the list means the whole path is offered, which enables every
            // row and selects the first branch of UpdateLoadedFlags.
            IsPathPresetSectionSelected = channelSectionsAvailable.Contains(PresetUISection.PathPresetSection);
            m_PackageHasDynamicsDataBroadcast = channelSectionsAvailable.Contains(PresetUISection.DynamicsSectionBroadcastFamily);
            m_PackageHasDynamicsDataFollowing = channelSectionsAvailable.Contains(PresetUISection.DynamicsSectionFollowingFamily);

            // Applies the new list to existing rows and recomputes the load/save flags; if no
            // table has been built yet, this does nothing and the flags are left as they were.
            EnableFilterDataTable();
        }

        public void UpdateUiFromSelectedFileMetadata([CanBeNull] FileMetadata metadata)
        {
            // Without a table the metadata is not stored at all, so a file selected before the
            // first filter update is not remembered.
            if (m_PathPresetsFilterDataTable == null)
            {
                return;
            }

            // Any other metadata type, and null, clears the stored metadata, which later forces
            // CanLoadPreset and both conversion flags to false.
            if (metadata is PathPresetFileMetadata packageDataFileMetadata)
            {
                m_PathPresetFileMetadata = packageDataFileMetadata;
                IsWholePathPreset = m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.WholePathSection);
                IsEqualiserPreset = m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.EqualiserSection);
            }
            else
            {
                m_PathPresetFileMetadata = null;
                IsWholePathPreset = false;
                IsEqualiserPreset = false;
            }

            RefreshFilterTable();
        }

        /// <summary>
        /// Expects both filter dictionaries to have arrived from the server. Only the dictionary
        /// for filterType is changed; the other is sent unchanged. Despite their names,
        /// storeFilters holds a copy of the chosen type's filters and recallFilters a copy of the
        /// other type's.
        /// </summary>
        public void ToggleAllStoreRecallState(FilterType filterType)
        {
            var storeFilters = filterType == FilterType.Store 
                ? new Dictionary<PresetUISection, bool>(m_PresetPathStoreFilters) 
                : new Dictionary<PresetUISection, bool>(m_PresetPathRecallFilters);
            Dictionary<PresetUISection, bool> recallFilters = filterType == FilterType.Recall 
                ? new Dictionary<PresetUISection, bool>(m_PresetPathStoreFilters) 
                : new Dictionary<PresetUISection, bool>(m_PresetPathRecallFilters);

            // The nested checks reduce to: if every filter is already true, turn all off,
            // otherwise turn all on. For example {A:true, B:false} becomes {A:true, B:true}, and
            // {A:true, B:true} becomes {A:false, B:false}. An empty dictionary passes All and
            // yields false.
            bool toggleToState = false;
            if (!storeFilters.All(kvp => kvp.Value))
            {
                if (storeFilters.All(kvp => !kvp.Value))
                {
                    toggleToState = true;
                }
                else if (storeFilters.Any(kvp => kvp.Value))
                {
                    toggleToState = true;
                }
            }

            foreach (PresetUISection section in storeFilters.Keys.ToList())
            {
                storeFilters[section] = toggleToState;
            }

            // Don't send store/recall filters if no sections are available
            if (storeFilters.Count > 0)
            {
                // For Recall the two copies are passed in reverse order so the arguments always
                // reach the constructor as store first, recall second, as in UpdateServer.
                m_PathPresetsStoreRecallFilters.Send(filterType == FilterType.Store 
                    ? new PresetPathFiltersValueEventArgs(storeFilters, recallFilters) 
                    : new PresetPathFiltersValueEventArgs(recallFilters, storeFilters));
            }
        }

        public void RequestDynamicsConversion(bool convert)
        {
            // A request is honoured only while a conversion direction exists; otherwise it is
            // forced off.
            if (CanConvertDynamics1To2 || CanConvertDynamics2To1)
            {
                DynamicsConversionRequested = convert;
            }
            else
            {
                DynamicsConversionRequested = false;
            }
            // Recomputes CanLoadPreset, since a requested conversion can make a dynamics row
            // loadable in IsLoadCompatibleRegularityFlags.
            UpdateLoadedFlags();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Either creates an empty data table or deletes all the rows in the existing one.
        /// Populates the rebuilt data table with the sections present in both the store and recall filters.
        /// </summary>
        private void RebuildTable()
        {
            Tracing.TraceEvent(TraceEventType.Information, 0,
                "Creating new data table.");

            lock (m_LockDataTable)
            {
                // The old cells' handlers are removed before clearing so those cells can no longer
                // trigger UpdateServer. The header row holds string cells and fails the type
                // checks, so it is skipped.
                if (m_PathPresetsFilterDataTable != null)
                {
                    // clear the data table and event handlers
                    foreach (DataRow row in m_PathPresetsFilterDataTable.Rows)
                    {
                        if (row[StoreColumnHeader] is PresetFilterBoolCell storeFilterBoolCell &&
                            row[RecallColumnHeader] is PresetFilterBoolCell recallFilterBoolCell)
                        {
                            storeFilterBoolCell.PropertyChanged -= OnFilterBoolCellChanged;
                            recallFilterBoolCell.PropertyChanged -= OnFilterBoolCellChanged;
                        }
                    }

                    m_PathPresetsFilterDataTable.Clear();
                }

                // create a new one
                var dataTable = new ObservableDataTable();

                // All three columns use PresetFilterTableCell as their type, so the header row can
                // hold string cells in the Store and Recall columns.
                dataTable.Columns.Add(SectionColumnHeader, typeof(PresetFilterTableCell));
                dataTable.Columns.Add(StoreColumnHeader, typeof(PresetFilterTableCell));
                dataTable.Columns.Add(RecallColumnHeader, typeof(PresetFilterTableCell));

                // add the header row
                DataRow headerRow = dataTable.NewRow();
                // The second argument matches the column index (0, 1, 2), as in
                // CreateStoreRecallRow.
                headerRow[SectionColumnHeader] = new PresetFilterStringCell(SectionColumnHeader, 0, false, true);
                headerRow[StoreColumnHeader] = new PresetFilterStringCell(StoreColumnHeader, 1, false, true);
                headerRow[RecallColumnHeader] = new PresetFilterStringCell(RecallColumnHeader, 2, false, true);
                dataTable.Rows.Add(headerRow);

                // adding the rows containing the section / store / recall items
                foreach (PresetUISection section in m_PresetPathStoreFilters.Keys)
                {
                    if (m_PresetPathRecallFilters.ContainsKey(section))
                    {
                        CreateStoreRecallRow(dataTable, section);
                    }
                }

                // Marks the initial rows as unchanged before the table is published through the
                // property setter.
                dataTable.AcceptChanges();
                PathPresetsFilterDataTable = dataTable;
            }

            Tracing.TraceEvent(TraceEventType.Information, 0, "Data table created.");

            // Runs after the new table is published because the flag checks read
            // m_PathPresetsFilterDataTable.
            UpdateLoadedFlags();
        }

        /// <summary>
        /// Create a new store/recall row and add it to the data table.
        /// </summary>
        /// <param name="dataTable">The data table to add the store/recall row to</param>
        /// <param name="presetUISection">The store/recall row object</param>
        private void CreateStoreRecallRow([NotNull] DataTable dataTable, PresetUISection presetUISection)
        {
            lock (m_LockDataTable)
            {
                DataRow newRow = dataTable.NewRow();
                newRow[SectionColumnHeader] = new PresetFilterStringCell(presetUISection.FullDisplayName(), 0, false, false);
                // Sections are matched by display name, not by enum value. PathPresetSection in
                // the available list enables every row, subject to the builder's compatibility
                // check below.
                bool filterEnabled = channelSectionsAvailable.Contains(PresetUISection.PathPresetSection) ||
                                     channelSectionsAvailable.Any(section => section.FullDisplayName().Equals(presetUISection.FullDisplayName()));
                // When m_PathPresetsArgBuilder is null, no compatibility check is applied.
                if (filterEnabled && m_PathPresetsArgBuilder != null && !m_PathPresetsArgBuilder.IsPresetFilterAndRegularityCompatible(presetUISection))
                {
                    filterEnabled = false;
                }

                // Both cells of a row share one enabled state. The store cell shows the dictionary
                // value as True or False.
                var storeFilterCell = new PresetFilterBoolCell(
                    m_PresetPathStoreFilters[presetUISection]
                        ? PathPresetsFilterViewModel.FilterState.True
                        : PathPresetsFilterViewModel.FilterState.False, 1,
                    filterEnabled, false, presetUISection, FilterType.Store);
                storeFilterCell.PropertyChanged += OnFilterBoolCellChanged;
                newRow[StoreColumnHeader] = storeFilterCell;

                var recallFilterCell = new PresetFilterBoolCell(
                    m_PresetPathRecallFilters[presetUISection]
                        ? PathPresetsFilterViewModel.FilterState.True
                        : PathPresetsFilterViewModel.FilterState.False, 2, filterEnabled,
                    false, presetUISection, FilterType.Recall);
                // CanRecall and the tri-state are set before the handler is attached, so the
                // initial ImposeTrue or False adjustment is not sent to the server.
                recallFilterCell.CanRecall = RecallCompatibleRegularityFlags(recallFilterCell.PresetUiSection);
                OverrideRecallTriState(recallFilterCell);
                recallFilterCell.PropertyChanged += OnFilterBoolCellChanged;
                newRow[RecallColumnHeader] = recallFilterCell;

                dataTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Re-evaluates only the recall column, for example after new file metadata arrives.
        /// Enabled state is left to EnableFilterDataTable.
        /// </summary>
        private void RefreshFilterTable()
        {
            if (PathPresetsFilterDataTable == null)
            {
                Tracing.TraceEvent(TraceEventType.Information, 0, "Preset filter data table hasn't been created yet");
                return;
            }

            if (Tracing.Switch.ShouldTrace(TraceEventType.Information))
            {
                Tracing.TraceEvent(TraceEventType.Information, 0, "Updating UI with selected file sections :");
                if (m_PathPresetFileMetadata != null)
                {
                    foreach (PresetUISection section in m_PathPresetFileMetadata.SavedPresetUISectionList)
                    {
                        Tracing.TraceEvent(TraceEventType.Information, 0, $"\t{section.FullDisplayName()}.");
                    }
                }
                else
                {
                    Tracing.TraceEvent(TraceEventType.Information, 0, "\tFile metadata contains no sections.");
                }
            }

            lock (m_LockDataTable)
            {
                foreach (DataRow row in m_PathPresetsFilterDataTable.Rows)
                {
                    // The header row's Recall cell is a string cell, so it is skipped by this type
                    // check.
                    if (row[RecallColumnHeader] is PresetFilterBoolCell element)
                    {
                        element.CanRecall = RecallCompatibleRegularityFlags(element.PresetUiSection);
                        OverrideRecallTriState(element);
                    }
                }

                m_PathPresetsFilterDataTable.AcceptChanges();
            }

            UpdateLoadedFlags();
        }

        /// <summary>
        /// Enables/disables controls contained in the filter data table.
        /// </summary>
        private void EnableFilterDataTable()
        {
            if (PathPresetsFilterDataTable == null)
            {
                Tracing.TraceEvent(TraceEventType.Information, 0, "Preset filter data table hasn't been created yet");
                return;
            }

            lock (m_LockDataTable)
            {
                foreach (DataRow row in m_PathPresetsFilterDataTable.Rows)
                {
                    // The header row is detected through IsColumnHeader and skipped. Data rows
                    // fall through to the three-way type check.
                    if (row[SectionColumnHeader] is PresetFilterStringCell stringFilterCell)
                    {
                        if (stringFilterCell.IsColumnHeader)
                        {
                            continue;
                        }
                    }

                    if ((row[SectionColumnHeader] is PresetFilterStringCell sectionFilterCell) &&
                        (row[StoreColumnHeader] is PresetFilterBoolCell storeFilterCell) &&
                        (row[RecallColumnHeader] is PresetFilterBoolCell recallFilterCell))
                    {
                        // This is the same enabling rule as CreateStoreRecallRow:
                        // PathPresetSection available, or a section with the row's display name
                        // available, and then compatible with the builder if there is one.
                        // CellValue of the section cell holds the display name written in
                        // CreateStoreRecallRow.
                        if ((channelSectionsAvailable.Contains(PresetUISection.PathPresetSection) ||
                             channelSectionsAvailable.Any(section =>
                                 section.FullDisplayName().Equals(sectionFilterCell.CellValue))))
                        {
                            if (m_PathPresetsArgBuilder == null || m_PathPresetsArgBuilder.IsPresetFilterAndRegularityCompatible(storeFilterCell.PresetUiSection))
                            {
                                storeFilterCell.Enabled = true;
                                recallFilterCell.Enabled = true;
                            }
                            else
                            {
                                storeFilterCell.Enabled = false;
                                recallFilterCell.Enabled = false;
                            }
                        }
                        else
                        {
                            storeFilterCell.Enabled = false;
                            recallFilterCell.Enabled = false;
                        }
                    }
                }

                m_PathPresetsFilterDataTable.AcceptChanges();

                // Raised explicitly because cell edits do not replace the table and so do not go
                // through the property setter.
                OnPropertyChanged(nameof(PathPresetsFilterDataTable));
            }

            UpdateLoadedFlags();
        }

        private void UpdateLoadedFlags()
        {
            // CanSavePreset depends only on the store column, so it is computed before the
            // metadata check and set in both branches.
            var storeWarning = IsStoreSectionChangeEnableFilter();
            // Without file metadata nothing can be loaded or converted, and any pending conversion
            // request is dropped.
            if (channelSectionsAvailable == null || m_PathPresetFileMetadata == null)
            {
                CanLoadPreset = false;
                CanSavePreset = storeWarning;
                CanConvertDynamics1To2 = false;
                CanConvertDynamics2To1 = false;
                DynamicsConversionRequested = false;
                return;
            }

            bool canRecall = false;
            bool canConvert1To2 = false;
            bool canConvert2To1 = false;

            // Both flags stay false outside the broadcast family, so no conversion is ever offered
            // there.
            bool hasDynamicsDataBroadcast = Options.Options.IsBroadcastFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.DynamicsSectionBroadcastFamily);
            bool hasDynamicsDataFollowing = Options.Options.IsBroadcastFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.DynamicsSectionFollowingFamily);

            // With PathPresetSection available the current package covers the whole path. A file
            // with only broadcast dynamics offers 1To2, and one with only following dynamics
            // offers 2To1. A file with both or neither offers none.
            if (channelSectionsAvailable.Contains(PresetUISection.PathPresetSection))
            {
                if (Options.Options.IsBroadcastFamily)
                {
                    if (hasDynamicsDataBroadcast && !hasDynamicsDataFollowing)
                    {
                        canConvert1To2 = true;
                    }
                    else if (!hasDynamicsDataBroadcast && hasDynamicsDataFollowing)
                    {
                        canConvert2To1 = true;
                    }
                }

                // A whole-path or path-preset file is loadable outright; otherwise at least one
                // recall row must qualify.
                if (m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.WholePathSection)
                    || m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.PathPresetSection))
                {
                    canRecall = true;
                }
                else
                {
                    canRecall = IsLoadCompatibleRegularityFlags(canConvert1To2, canConvert2To1);
                }
            }
            else
            {
                // In the restricted case the direction comes from comparing the package with the
                // file. For example, a package holding broadcast dynamics and a file holding
                // following dynamics gives 2To1. If both conditions hold, the first branch wins.
                if (Options.Options.IsBroadcastFamily)
                {
                    if (m_PackageHasDynamicsDataBroadcast
                        && hasDynamicsDataFollowing)
                    {
                        canConvert2To1 = true;
                    }
                    else if (m_PackageHasDynamicsDataFollowing
                             && hasDynamicsDataBroadcast)
                    {
                        canConvert1To2 = true;
                    }
                }

                // Here a whole-path file leaves canRecall false, so it cannot be loaded into a
                // restricted package.
                if (!m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.WholePathSection))
                {
                    canRecall = IsLoadCompatibleRegularityFlags(canConvert1To2, canConvert2To1);
                }
            }

            CanLoadPreset = canRecall;
            CanSavePreset = storeWarning;
            CanConvertDynamics1To2 = canConvert1To2;
            CanConvertDynamics2To1 = canConvert2To1;
            // Drops a request that no longer has a direction to act on, which also raises
            // FilterOptionsChanged.
            if (DynamicsConversionRequested && !CanConvertDynamics1To2 && !CanConvertDynamics2To1)
            {
                DynamicsConversionRequested = false;
            }
        }

        /// <summary>
        /// Returns true as soon as one recall row qualifies. A row qualifies if it can be recalled
        /// and either its filter is on or imposed and the cell is enabled, or it is a dynamics row
        /// whose opposite-family recall filter is on while a matching conversion is requested.
        /// </summary>
        private bool IsLoadCompatibleRegularityFlags(bool canConvert1To2, bool canConvert2To1)
        {
            bool result = false;
            lock (m_LockDataTable)
            {
                foreach (object row in m_PathPresetsFilterDataTable.Rows)
                {
                    if (((DataRow) row)[RecallColumnHeader] is PresetFilterBoolCell element && element.CanRecall)
                    {
                        // By operator precedence the Enabled test applies only to the first pair.
                        // For example, with a broadcast-only file, canConvert1To2 true, a
                        // conversion requested and the following family's recall filter on, the
                        // broadcast row qualifies even if its own filter is off or the cell is
                        // disabled.
                        if ((m_PresetPathRecallFilters[element.PresetUiSection] ||
                                     element.CellValue == FilterState.ImposeTrue) && element.Enabled ||
                                    (element.PresetUiSection == PresetUISection.DynamicsSectionBroadcastFamily &&
                                    canConvert1To2 && DynamicsConversionRequested &&
                                    m_PresetPathRecallFilters[PresetUISection.DynamicsSectionFollowingFamily]) ||
                                    (element.PresetUiSection == PresetUISection.DynamicsSectionFollowingFamily &&
                                    canConvert2To1 && DynamicsConversionRequested &&
                                    m_PresetPathRecallFilters[PresetUISection.DynamicsSectionBroadcastFamily]))
                        {
                            result = true;
                        }
                    }

                    if (result) break;
                }
            }

            return result;
        }

        /// <summary>
        /// True when any enabled store cell has its section's store filter on. The value comes from
        /// the dictionary, not from the cell, and the header row is skipped by the type check.
        /// </summary>
        private bool IsStoreSectionChangeEnableFilter()
        {
            var result = false;
            lock (m_LockDataTable)
            {
                foreach (object row in m_PathPresetsFilterDataTable.Rows)
                {
                    if (((DataRow) row)[StoreColumnHeader] is PresetFilterBoolCell element
                        && m_PresetPathStoreFilters[element.PresetUiSection] && element.Enabled)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if a preset section can be recalled by the current path given the file preset regularity
        /// and current data preset regularity.
        /// </summary>
        /// <param name="key">The preset section to calculate the recall state for.</param>
        /// <returns>True if the preset section can be recalled by the current path given the file preset regularity
        /// and current data preset regularity.</returns>
        private bool RecallCompatibleRegularityFlags(PresetUISection key)
        {
            bool successful = false;
            // With no metadata or no builder, every recall cell is marked not recallable.
            if (m_PathPresetFileMetadata != null && m_PathPresetsArgBuilder != null)
            {
                // The file must contain the section itself or be a whole-path file. The generic
                // EqualiserSection also covers both family-specific equaliser sections. Then the
                // section must pass both the file-regularity check and the filter-regularity
                // check.
                if (m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.WholePathSection) ||
                    (m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(key) ||
                     (key == PresetUISection.EqualiserSectionBroadcastFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.EqualiserSection)) ||
                     (key == PresetUISection.EqualiserSectionFollowingFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.EqualiserSection))))
                {
                    successful = m_PathPresetsArgBuilder.IsPresetDataCompatible(key,
                                     m_PathPresetFileMetadata.SavedPresetPathRegularity) && m_PathPresetsArgBuilder.IsPresetFilterAndRegularityCompatible(key);
                }
            }

            return successful;
        }

        /// <summary>
        /// Impose the triState to true if the preset section cannot be recalled.
        /// Impose the triState to false if that preset section is no longer enforced.
        /// </summary>
        /// <param name="recallCell">The recall cell to calculate the impose triState given the CanRecall state.</param>
        private void OverrideRecallTriState(PresetFilterBoolCell recallCell)
        {
            // Every write below happens with this flag set, so OnFilterBoolCellChanged does not
            // send the change on.
            m_SettingDataTable = true;
            if (recallCell.CanRecall && m_PathPresetFileMetadata != null)
            {
                // A True cell is left as the user set it. Otherwise the cell becomes ImposeTrue
                // when the file is whole-path or the row is a family equaliser covered by the
                // generic EqualiserSection, and False in all other cases. For example, unticking a
                // recall cell for a whole-path file sets it back to ImposeTrue.
                if (recallCell.CellValue != FilterState.True)
                {
                    recallCell.CellValue =
                        (m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.WholePathSection) ||
                         recallCell.PresetUiSection == PresetUISection.EqualiserSectionBroadcastFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.EqualiserSection) ||
                         recallCell.PresetUiSection == PresetUISection.EqualiserSectionFollowingFamily && m_PathPresetFileMetadata.SavedPresetUISectionList.Contains(PresetUISection.EqualiserSection)
                            ? FilterState.ImposeTrue 
                            : FilterState.False);
                }
            }
            else if (recallCell.CellValue == FilterState.ImposeTrue)
            {
                recallCell.CellValue = FilterState.False;
            }

            m_SettingDataTable = false;
        }

        /// <summary>
        /// This method is called with an update set message received for the PresetPathFilters client set assigner.
        /// </summary>
        /// <param name="sender">Sender of the set message.</param>
        /// <param name="valueArgs">The contents of the set message</param>
        private void OnPresetPresetFiltersChanged(object sender, ValueEventArgs valueArgs)
        {
            if (valueArgs is PresetPathFiltersValueEventArgs args)
            {
                // The dictionaries from the event arguments are stored by reference and become the
                // state that later rebuilds and toggles read.
                m_PresetPathRecallFilters = args.PresetPathRecallFilters;
                m_PresetPathStoreFilters = args.PresetPathStoreFilters;

                UpdateUI(RebuildTable, false);
            }
            else
            {
                Tracing.TraceEvent(TraceEventType.Error, 0,
                    "Path Preset Store/Recall filter arguments are invalid.");
                // Debug.Fail only has an effect in builds with DEBUG defined; release builds just
                // log the error.
                Debug.Fail("Path Preset Store/Recall filter arguments are invalid.");
            }
        }

        /// <summary>
        /// Property binding to send update to the DControlId.PresetPathFilters assigner control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The argument value event data.</param>
        private void OnFilterBoolCellChanged(object sender, PropertyChangedEventArgs args)
        {
            if (m_SettingDataTable)
            {
                return;
            }

            // Only CellValue changes are forwarded; changes such as Enabled or CanRecall are
            // ignored here.
            if (args.PropertyName.Equals("CellValue"))
            {
                if (sender is PresetFilterBoolCell filterBoolCell)
                {
                    if (filterBoolCell.CellFilterType == FilterType.Recall)
                    {
                        // A recall edit is first passed through the tri-state rule, which can turn
                        // a user's False into ImposeTrue before the table is sent.
                        OverrideRecallTriState(filterBoolCell);
                    }

                    Tracing.TraceEvent(TraceEventType.Information, 0,
                        $"Sending update of {filterBoolCell.PresetUiSection.FullDisplayName()} to server");
                    // The whole table is sent, not only the edited section.
                    UpdateServer();
                }
            }
        }

        /// <summary>
        /// Property binding to refresh and re-enable the path preset filter controls.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The empty event data.</param>
        private void OnParametersChanged(object sender, EventArgs args)
        {
            if (m_PathPresetsFilterDataTable == null)
            {
                return;
            }

            // Recall states are refreshed before enabling, and both steps recompute the load/save
            // flags.
            RefreshFilterTable();
            EnableFilterDataTable();
        }

        /// <summary>
        /// Builds both dictionaries from the current cells and sends them. The m_PresetPath* fields
        /// are not changed here.
        /// </summary>
        private void UpdateServer()
        {
            Dictionary<PresetUISection, bool> presetPathStoreFilters = new Dictionary<PresetUISection, bool>();
            Dictionary<PresetUISection, bool> presetPathRecallFilters = new Dictionary<PresetUISection, bool>();

            lock (m_LockDataTable)
            {
                foreach (DataRow row in m_PathPresetsFilterDataTable.Rows)
                {
                    // The header row is skipped through IsColumnHeader; any other row whose Store
                    // and Recall cells are not bool cells aborts the whole send.
                    if (row[SectionColumnHeader] is PresetFilterStringCell stringFilterCell)
                    {
                        if (stringFilterCell.IsColumnHeader)
                        {
                            continue;
                        }
                    }

                    if ((row[StoreColumnHeader] is PresetFilterBoolCell cellFilterStoreCell) &&
                        (row[RecallColumnHeader] is PresetFilterBoolCell cellFilterRecallCell))
                    {
                        // Only True counts as on, so an ImposeTrue recall cell is sent as false.
                        presetPathStoreFilters.Add(cellFilterStoreCell.PresetUiSection,
                            cellFilterStoreCell.CellValue == FilterState.True);
                        presetPathRecallFilters.Add(cellFilterRecallCell.PresetUiSection,
                            cellFilterRecallCell.CellValue == FilterState.True);
                    }
                    else
                    {
                        Tracing.TraceEvent(TraceEventType.Error, 0,
                            "Path Preset Store/Recall filter table is invalid.");
                        return;
                    }
                }
            }

            // Don't update the server if the dictionary is empty as the SVM may fault.
            if (presetPathStoreFilters.Count > 0 && presetPathRecallFilters.Count > 0)
            {
                m_PathPresetsStoreRecallFilters.Send(new PresetPathFiltersValueEventArgs(presetPathStoreFilters,
                    presetPathRecallFilters));
            }
        }

        private void OnFilterOptionsChanged()
        {
            FilterOptionsChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Nested Types

        public enum FilterType { Store, Recall }
        /// <summary>
        /// ImposeTrue marks a recall cell switched on by the file's content rather than by the
        /// user. It counts as on in IsLoadCompatibleRegularityFlags but is sent to the server as
        /// false.
        /// </summary>
        public enum FilterState { False, True, ImposeTrue }

        #endregion
    }
}
