/*
 * Builds and maintains two grid tables for a store/recall filter. The summary table has one row
 * per regularity, one column per enabled section and a closing global Edit row. The details table
 * lists each valid regular of the one regularity named as the detailed row. Both are filled from
 * the filter args set through the protected SceneFilterArgs property, and each cell is a
 * StoreRecallFilterCellData that sends edits out through SceneControl or asks the
 * StoreRecallFilterEditTracker held in vm. Each outgoing edit sets editChanged or
 * bachedEditsChanged, so the next UpdateDataTable touches only the affected rows and cells instead
 * of rebuilding, but only after CreateNewStoreRecallFilterDataTable has produced a first table.
 * Display names of regulars come from a locked name map fed by assigner controls, and two
 * restartable two-second timers collapse bursts of name and path-map changes into one rebuild.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Timers;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.CueAutomation
{
    /// <summary>
    /// Defines the StoreRecallFilterViewModelBase type.
    /// Base class for StoreScenesFilterViewModelBase and SceneRecallFilterViewModelBase. This class is an abstraction of the
    /// common characteristics between the store and recall filters.
    /// </summary>
    public class AutomationStoreRecallFilterViewModelBase : ContainerViewModel, global::ViewModel.StoreRecallFilterEditTracker.IFilterEditTrackerHost
    {
        #region Constants

        /// <summary>
        /// A constant value used to label columns in storeRecallDataTable.
        /// </summary>
        public const string AlternationString = "Alternation";

        /// <summary>
        /// A constant value used to label columns in storeRecallDataTable.
        /// </summary>
        public const string EditString = "Edit";

        /// <summary>
        /// A constant value used to label columns in storeRecallDataTable.
        /// </summary>
        public const string TypeString = "Type";

        /// <summary>
        /// A constant value used to label columns in storeRecallDataTable.
        /// </summary>
        public const string RegularTypeString = "RegularType";

        /// <summary>
        /// A constant value used to label columns in storeRecallDataTable.
        /// </summary>
        public const string ViewString = "View";

        #endregion constants

        #region Types
        /// <summary>
        /// Selects which half of a cell, and which of the two outgoing event types, an operation
        /// works on; SendEdit, SendSingleEdit and the cell's Toggle branch on it, and
        /// IsFilterApplicable throws InvalidOperationException for any value other than Store or
        /// Recall.
        /// </summary>
        public enum FilterType
        {
            /// <summary>
            /// This filter type is used to model the store filter.
            /// </summary>
            Store,

            /// <summary>
            /// This filter type is used to model the recall filter.
            /// </summary>
            Recall
        }

        /// <summary>
        /// This defines the values which must be used to set the state of edits in the UI
        /// </summary>
        public enum EditType
        {
            /// <summary>
            /// Set the edit state
            /// </summary>
            Set,

            /// <summary>
            /// Clear the edit state
            /// </summary>
            Clear,

            /// <summary>
            /// Toggle the edit state
            /// </summary>
            Toggle
        }

        /// <summary>
        /// The StoreRecallFilterCellData type.
        /// This class represents the contents of a cell in the store recall filter grid.
        /// </summary>
        public class StoreRecallFilterCellData : UIFramework.ViewModel
        {
            #region Types
            /// <summary>
            /// The status of the cell.
            /// </summary>
            public enum Status
            {
                /// <summary>
                /// This is neither Yes nor No.
                /// </summary>
                Unknown,

                /// <summary>
                /// This cell shows that the regulars are ignored in recalls.
                /// </summary>
                No,

                /// <summary>
                /// This cell shows that the regulars are recalled as a block.
                /// </summary>
                Yes,

                /// <summary>
                /// This cell shows that the regulars are partially recalled.
                /// </summary>
                Partial,

                /// <summary>
                /// This cell shows that the edit is turned on.
                /// </summary>
                EditOn,

                /// <summary>
                /// This cell shows that the edit is turned off.
                /// </summary>
                EditOff,

                /// <summary>
                /// No status shown: 014's StoreRecallFilterCellView shows it until its binding to the cell's store or
                /// recall status takes over. No cell is given it.
                /// </summary>
                Off
            }
            #endregion

            #region Member Variables

            /// <summary>
            /// Backing fields for the notifying properties below. Each setter returns early when
            /// the value is unchanged, so the frequent rewrites done by UpdateSectionCell and
            /// UpdateDetailsTable raise PropertyChanged only for cells whose state really moved.
            /// </summary>
            private Status storeStatus;
            private bool storeShadowed;
            private Status recallStatus;
            private bool recallShadowed;
            /// <summary>
            /// False for a summary cell when none of its regulars passed the Bay-tile and
            /// display-number checks in UpdateSectionCell; every edit cell and every details cell
            /// is created with true.
            /// </summary>
            private bool enabled;

            #endregion member variables

            #region Properties

            /// <summary>
            /// The Store status
            /// </summary>
            public Status StoreStatus
            {
                get
                {
                    return storeStatus;
                }

                // The setter is internal, so statuses are written only from this assembly, mainly
                // by the table builders and by Toggle for edit cells.
                internal set
                {
                    if (storeStatus == value)
                    {
                        return;
                    }

                    storeStatus = value;
                    this.OnPropertyChanged("StoreStatus");
                }
            }

            /// <summary>
            /// The Store status is overridden by a global edit
            /// </summary>
            public bool StoreShadowed
            {
                get
                {
                    return storeShadowed;
                }

                // Set from StoreShadowedByGlobal, which returns false in this base class, so it
                // only becomes true through an override in a derived view model.
                internal set
                {
                    if (storeShadowed == value)
                    {
                        return;
                    }

                    storeShadowed = value;
                    this.OnPropertyChanged("StoreShadowed");
                }
            }

            /// <summary>
            /// The Recall status
            /// </summary>
            public Status RecallStatus
            {
                get
                {
                    return recallStatus;
                }

                internal set
                {
                    if (recallStatus == value)
                    {
                        return;
                    }

                    recallStatus = value;
                    this.OnPropertyChanged("RecallStatus");
                }
            }

            /// <summary>
            /// The Recall status is overridden by a global edit
            /// </summary>
            public bool RecallShadowed
            {
                get
                {
                    return recallShadowed;
                }

                // Set from RecallShadowedByGlobal, which returns false in this base class, so like
                // StoreShadowed it only becomes true through an override.
                internal set
                {
                    if (recallShadowed == value)
                    {
                        return;
                    }

                    recallShadowed = value;
                    this.OnPropertyChanged("RecallShadowed");
                }
            }

            /// <summary>
            /// This property is <c>true</c> if the enabled column is specified to be enabled.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return enabled;
                }

                // Written once when the cell is created and again by UpdateSectionCell each time
                // the summary cell is recomputed from its valid regulars.
                internal set
                {
                    if (enabled == value)
                    {
                        return;
                    }

                    enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }

            /// <summary>
            /// Gets whether this cell is an edit cell.
            /// </summary>
            public bool IsEditCell => IsFilterApplicable(FilterType.Store);

            #endregion properties

            #region Methods

            /// <summary>
            /// Determines whether the cell shows an edit state for the given FilterType
            /// </summary>
            /// <param name="filterType"></param>
            /// <returns>Whether the cell is an edit cell for the given FilterType</returns>
            private bool IsFilterApplicable(FilterType filterType)
            {
                // Edit cells are recognised by status alone: they are the only cells created with
                // EditOn or EditOff, while summary cells get No, Yes or Partial and details cells
                // get Yes or No. A cell that still has the default Unknown status is therefore
                // never treated as an edit cell.
                switch (filterType)
                {
                    case FilterType.Store:
                        return StoreStatus == Status.EditOff || StoreStatus == Status.EditOn;
                    case FilterType.Recall:
                        return RecallStatus == Status.EditOff || RecallStatus == Status.EditOn;
                    default:
                        throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Toggles status of the cell
            /// </summary>
            /// <param name="filterType"></param>
            /// <returns><c>true</c> if a cell edit was sent; <c>false</c> if the edit state was toggled</returns>
            public bool Toggle(FilterType filterType)
            {
                // Edit cell path: the tracker call decides the new edit state, and its result is
                // written straight back so the cell shows it at once without waiting for a table
                // refresh.
                if (IsFilterApplicable(filterType))
                {
                    // A nested class may read the private vm field of its owning view model, so
                    // every cell consults the same tracker instance that the tables use.
                    global::ViewModel.StoreRecallFilterEditTracker editService = this.ViewModel.vm;
                    // Cells whose Section is AutoSection.Global go through DisposeSymbol with
                    // their regularity and regular; every other cell goes through InsertEditor
                    // with its section only, so Regularity and Regular are ignored there. Edit
                    // cells in a regularity row are built without a Section and so carry
                    // default(AutoSection).
                    bool nowOn = Section == AutoSection.Global
                        ? editService.DisposeSymbol(filterType, Regularity, Regular, true)
                        : editService.InsertEditor(filterType, Section, true);
                    switch (filterType)
                    {
                        case FilterType.Store:
                            StoreStatus = nowOn ? Status.EditOn : Status.EditOff;
                            break;
                        case FilterType.Recall:
                            RecallStatus = nowOn ? Status.EditOn : Status.EditOff;
                            break;
                    }

                    // The global Edit button state is read from the tracker, so it is re-read
                    // after every edit toggle to stay in step with the cell just changed.
                    this.ViewModel.RefreshEditIsSelected(filterType);
                    return false;
                }
                
                bool oldEditState;
                // The value sent is the requested new state rather than the old one: a cell
                // showing Yes sends false, while No, Partial or Unknown sends true. For Recall the
                // default branch reads RecallStatus, so any other filter type is also treated as
                // Recall here.
                switch (filterType)
                {
                    case FilterType.Store:
                        oldEditState = StoreStatus != Status.Yes;
                        break;
                    default:
                        oldEditState = RecallStatus != Status.Yes;
                        break;
                }
                // Regular is -1 for summary cells, which SendSingleEdit turns into a null regular
                // so the edit covers the whole section of the regularity. The cell's own status is
                // not changed here; it is refreshed when UpdateDataTable next runs, using the
                // editChanged flag and the fields SendSingleEdit records.
                this.ViewModel.SendSingleEdit(filterType, Regular, Regularity, Section, oldEditState);
                return true;
            }

            #endregion methods

            /// <summary>
            /// Gets or sets the ViewModel
            /// </summary>
            internal AutomationStoreRecallFilterViewModelBase ViewModel { get; set; }

            /// <summary>
            /// The Regularity
            /// </summary>
            internal AssignerRegularity Regularity { get; set; }

            /// <summary>
            /// The AutoSection
            /// </summary>
            internal AutoSection Section { get; set; }

            /// <summary>
            /// The regular
            /// </summary>
            internal int Regular { get; set; }
            #region Constructors

            /// <summary>
            /// Default constructor.
            /// </summary>
            public StoreRecallFilterCellData()
            {
            }

            #endregion constructors
        }

        #endregion types

        #region Member Variables for Store and Recall properties
        /// <summary>
        /// The filter args.
        /// </summary>
        private SceneFilterValueEventArgs sceneFilterValueEventArgs;

        /// <summary>
        /// The scene control.
        /// </summary>
        private AutoEventAssignerControl assignerControl;

        /// <summary>
        /// The detailed row name.
        /// </summary>
        private string detailedRowName;

        /// <summary>
        /// Indicates whether the Edit column is selected
        /// </summary>
        private bool editColumnSelected;

        /// <summary>
        /// The store recall data table.
        /// </summary>
        private ObservableDataTable storeRecallDataTable;

        /// <summary>
        /// The details data table.
        /// </summary>
        private ObservableDataTable detailsDataTable;

        /// <summary>
        /// The filter update mode.
        /// </summary>
        private FilterUpdateMode updateMode;
        #endregion member variables for Store and Recall properties

        #region Other member variables
        /// <summary>
        /// The regularity of the last single cell edit
        /// </summary>
        private AssignerRegularity regularityToEditAnyway;

        /// <summary>
        /// The section of the last single cell edit
        /// </summary>
        private AutoSection sectionToEditAnyway;

        /// <summary>
        /// The regular of the last single cell edit
        /// </summary>
        private int? regularToEditAnyway;

        /// <summary>
        /// flags that an ungrouped edit has been carried out, causing the details pane to be reset on next send
        /// </summary>
        private bool editChanged;

        /// <summary>
        /// flags that a batch edit has been carried out, causing the details pane to be reset on next send
        /// </summary>
        private bool bachedEditsChanged;

        /// <summary>
        /// The service which keeps the edit states.
        /// </summary>
        private readonly global::ViewModel.StoreRecallFilterEditTracker vm;

        /// <summary>        
        /// Timer used to update the store recall filter after delay
        /// </summary>
        private readonly Timer nameUpdateRegularityTimer;

        /// <summary>
        /// Timer used to update the details table after delay
        /// </summary>
        private readonly Timer updateDetailsTimer;

        /// <summary>
        /// Lock object for the filters
        /// </summary>
        protected readonly object m_sceneFilterArgsLock = new object();

        /// <summary>
        /// Lock object for the store recall data table.
        /// </summary>
        private readonly object dataTableLock = new object();

        /// <summary>
        /// Gets the display names keyed by the name of the regular.
        /// </summary>
        private readonly Dictionary<string, string> nameMap = new Dictionary<string, string>();

        /// <summary>
        /// Gets the names of the rack slots keyed by the name of their rack.
        /// </summary>
        private readonly Dictionary<string, List<string>> rackSlotsByRack = new Dictionary<string, List<string>>();

        /// <summary>
        /// Gets the content names of the rack slots.
        /// </summary>
        private readonly Dictionary<string, string> rackSlotContents = new Dictionary<string, string>();

        /// <summary>
        /// Gets the names of the rack slots.
        /// </summary>
        private readonly Dictionary<string, string> rackSlotNames = new Dictionary<string, string>();

        /// <summary>
        /// Gets the names of the racks.
        /// </summary>
        private readonly Dictionary<string, string> rackNames = new Dictionary<string, string>();

        /// <summary>
        /// Gets the regularity and regular which each name control is assigned to.
        /// </summary>
        private readonly Dictionary<string, AssignerRegularityRegularEventArgs> controlRegulars =
            new Dictionary<string, AssignerRegularityRegularEventArgs>();

        /// <summary>
        /// Lock object for the name maps.
        /// </summary>
        private readonly object nameMapLock = new object();

        /// <summary>        
        /// Gets the regulars of each regularity changed by the last batch edit.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, List<int>> fieldsIdsToEditIfRegularityEdited =
            new Dictionary<AssignerRegularity, List<int>>();

        /// <summary>
        /// Gets a list of regularities for which the names of the regulars are tracked.
        /// </summary>
        private readonly List<AssignerRegularity> regularitiesWithNames = new List<AssignerRegularity>();
        #endregion other member variables

        #region Constructors

        /// <summary>
        /// Initializes an instance of the StoreRecallFilterViewModelBase type.
        /// </summary>
        protected AutomationStoreRecallFilterViewModelBase()
        {
            // Create the service which keeps the edit states
            vm = CreateVM();

            // Build a timer to throttle name map updates
            nameUpdateRegularityTimer = new Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = 2000
            };
            // Both timers are one-shot (AutoReset false) with a 2000 ms interval; the throttle
            // methods stop and restart them, so a burst of changes produces a single callback two
            // seconds after the last one. With no SynchronizingObject set, Elapsed is raised on a
            // thread-pool thread, which is why the callbacks go through the filter-args and
            // data-table locks.
            nameUpdateRegularityTimer.Elapsed += OnUpdateStoreRecallFilterTimerCallback;

            // Build a timer to throttle details table updates
            updateDetailsTimer = new Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = 2000
            };
            // This timer rebuilds only the details table; ThrottleDetailsUpdate restarts it
            // whenever a mapped name changes while a row is detailed, so renaming many regulars at
            // once costs one rebuild.
            updateDetailsTimer.Elapsed += OnUpdateDetailsStoreRecallFilterTimerCallback;

            // Connect to the map changed event
            PathNumMapViewModel.Instance.MapChanged += OnMapChanged;

            // Default the filter update mode to regular
            FilterUpdateMode = FilterUpdateMode.Identical;
        }
        #endregion constructors

        #region Constants
        /// <summary>
        /// The number of sections of a regular which can be stored or recalled.
        /// </summary>
        private static readonly int NumSections = Enum.GetNames(typeof(AutoSection)).Length;

        /// <summary>
        /// The regularities whose regulars are named from their path label.
        /// </summary>
        private static readonly AssignerRegularity[] pathLabelRegularities = new AssignerRegularity[]
        {
            AssignerRegularity.Input,
            AssignerRegularity.Channel,
            AssignerRegularity.StereoChannel,
            AssignerRegularity.ChannelInsert,
            AssignerRegularity.StereoChannelInsert,
            AssignerRegularity.Stem,
            AssignerRegularity.StereoStem,
            AssignerRegularity.StemInsert,
            AssignerRegularity.StereoStemInsert,
            AssignerRegularity.Aux,
            AssignerRegularity.StereoAux,
            AssignerRegularity.AuxInsert,
            AssignerRegularity.StereoAuxInsert,
            AssignerRegularity.Master,
            AssignerRegularity.StereoMaster,
            AssignerRegularity.MasterInsert,
            AssignerRegularity.StereoMasterInsert,
            AssignerRegularity.Matrix,
            AssignerRegularity.StereoMatrix,
            AssignerRegularity.Group,
            AssignerRegularity.StereoGroup,
            AssignerRegularity.MatrixInsert,
            AssignerRegularity.StereoMatrixInsert,
            AssignerRegularity.Mix,
            AssignerRegularity.StereoMix,
            AssignerRegularity.MixInsert,
            AssignerRegularity.StereoMixInsert,
            AssignerRegularity.DirectOutput,
            AssignerRegularity.StereoDirectOutput,
            AssignerRegularity.Playback,
            AssignerRegularity.StereoPlayback,
            AssignerRegularity.Talkback,
            AssignerRegularity.StereoTalkback,
            AssignerRegularity.Oscillator,
            AssignerRegularity.StereoOscillator,
            AssignerRegularity.Automix,
            AssignerRegularity.Output
        };

        /// <summary>
        /// The severity trace source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("AutomationStoreRecallFilterViewModelBase");
        #endregion constants

        #region Properties

        /// <summary>
        /// Gets or sets the filter update mode.
        /// </summary>
        public FilterUpdateMode FilterUpdateMode
        {
            get
            {
                return updateMode;
            }

            set
            {
                // Only a real change raises PropertyChanged. The current mode is stamped into
                // every SetSceneStoreValueEventArgs and SetSceneRecallValueEventArgs that SendEdit
                // and SendSingleEdit send.
                if (updateMode != value)
                {
                    updateMode = value;
                    this.OnPropertyChanged("FilterUpdateMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter args.
        /// </summary>
        protected SceneFilterValueEventArgs SceneFilterArgs
        {
            get
            {
                // The lock here only guards the reference itself; methods that read several parts
                // of the args, such as SendEdit and UpdateDataTable, hold m_sceneFilterArgsLock
                // around their whole operation, and the reentrant monitor lets this getter run
                // inside that outer lock.
                lock (m_sceneFilterArgsLock)
                {
                    return sceneFilterValueEventArgs;
                }
            }

            set
            {
                lock (m_sceneFilterArgsLock)
                {
                    sceneFilterValueEventArgs = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the scene control.
        /// </summary>
        protected AutoEventAssignerControl SceneControl
        {
            get
            {
                // Every Send in SendEdit and SendSingleEdit goes through this control, so it has
                // to be assigned before any edit is sent.
                return assignerControl;
            }

            set
            {
                assignerControl = value;
            }
        }

        /// <summary>
        /// Gets whether the Edit column is selected.
        /// </summary>
        public bool EditIsSelected
        {
            get
            {
                return editColumnSelected;
            }

            // Set only by RefreshEditIsSelected, from the tracker's TestNode answer for the filter
            // type in question.
            private set
            {
                if (editColumnSelected == value)
                {
                    return;
                }

                editColumnSelected = value;
                this.OnPropertyChanged("EditIsSelected");
            }
        }

        /// <summary>
        /// Gets the store recall filter data table.
        /// </summary>
        public ObservableDataTable StoreRecallFilterDataTable
        {
            get
            {
                // Monitor locks are reentrant, so reading the table here while
                // CreateNewStoreRecallFilterDataTable or UpdateDataTable already hold
                // dataTableLock does not block.
                lock (dataTableLock)
                {
                    return storeRecallDataTable;
                }
            }

            private set
            {
                lock (dataTableLock)
                {
                    storeRecallDataTable = value;
                }

                this.OnPropertyChanged("StoreRecallFilterDataTable");
            }
        }

        /// <summary>
        /// Gets the details data table.
        /// </summary>
        public ObservableDataTable DetailsDataTable
        {
            get
            {
                return detailsDataTable;
            }

            private set
            {
                // This reference has no lock of its own. Assigning null clears the details grid,
                // which SetDetailedRow, BuildDetailsDataTable, UpdateDataTable and
                // UpdateDetailsTable do when there is no row or no data for the detailed
                // regularity.
                detailsDataTable = value;
                this.OnPropertyChanged("DetailsDataTable");
            }
        }

        /// <summary>
        /// Gets the name of the row shown in the details table.
        /// </summary>
        public string DetailedRowName
        {
            get
            {
                return detailedRowName;
            }

            private set
            {
                // string.Equals accepts null on either side, so clearing an already-null name
                // raises nothing. The value is a regularity's full display name, which other
                // methods turn back into a regularity with
                // AssignerRegularityNamesHelper.GetRegularity.
                if (string.Equals(detailedRowName, value))
                {
                    return;
                }

                detailedRowName = value;
                this.OnPropertyChanged("DetailedRowName");
            }
        }

        #endregion properties

        #region Methods

        /// <summary>
        /// Get the name mapping from the name map
        /// </summary>
        /// <param name="controlName">Registry key</param>
        /// <returns>Mapped name or null</returns>
        private string GetMappedName(string controlName)
        {
            // Returns null when the key was never registered. Keys are the regularity enum name
            // followed by the regular number, the form built in RegisterRegularNames and written
            // to RegularType in the details table.
            lock (nameMapLock)
            {
                this.nameMap.TryGetValue(controlName, out var value);
                return value;
            }
        }

        /// <summary>
        /// Set the name mapping in the map
        /// </summary>
        /// <param name="controlName">Registry key</param>
        /// <param name="name">Mapped name</param>
        private void SetMappedName(string controlName, string name)
        {
            lock (nameMapLock)
            {
                // Indexer assignment adds or overwrites, so a label later reported by an assigner
                // control replaces the default name written during registration.
                this.nameMap[controlName] = name;
            }
        }

        /// <summary>
        /// Creates the service which keeps the edit states.
        /// </summary>
        private global::ViewModel.StoreRecallFilterEditTracker CreateVM()
        {
            // The tracker receives this object, which implements IFilterEditTrackerHost through
            // the explicit members at the end of the class; every edit-state query in this class
            // goes to this one instance.
            return new global::ViewModel.StoreRecallFilterEditTracker(this);
        }

        /// <summary>
        /// Sends the edited regulars of all enabled sections to the console.
        /// </summary>
        /// <param name="filterType">The filter type</param>
        /// <param name="editType">The edit type</param>
        /// <returns><c>true</c> if anything was sent</returns>
        public bool SendEdit(FilterType filterType, EditType editType)
        {
            // Set and Clear force a definite state; Toggle leaves editState null in the outgoing
            // event.
            bool? editState = null;
            if (editType == EditType.Clear)
            {
                editState = false;
            }
            else if (editType == EditType.Set)
            {
                editState = true;
            }

            List<FilterUpdateItem> items = new List<FilterUpdateItem>();
            // The record of edited regulars is rebuilt for each batch, even when nothing ends up
            // being sent; UpdateStoreRecallFilterRows and the details branch of UpdateDataTable
            // read it afterwards to update only these regularities.
            fieldsIdsToEditIfRegularityEdited.Clear();
            // Holding the filter-args lock for the whole scan keeps SceneFilterArgs, and the
            // enabled sections derived from it, consistent while the items are gathered.
            lock (m_sceneFilterArgsLock)
            {
                bool[] enabledSections = GetEnabledSections(SceneFilterArgs);
                // Sections are walked in the order of StoreRecallFilterLists.urlInitialized, and
                // enabledSections is indexed by the numeric value of each section, so hidden or
                // empty sections are skipped.
                foreach (AutoSection section in global::ViewModel.StoreRecallFilterLists.urlInitialized)
                {
                    if (!enabledSections[(int)section])
                    {
                        continue;
                    }

                    foreach (KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> regularityEntry in SceneFilterArgs.Store)
                    {
                        AssignerRegularity regularity = regularityEntry.Key;
                        bool wholeRegularity = false;
                        // When ConnectSolution holds for the whole regularity in this section, one
                        // item with a null regular covers it and the per-regular scan is skipped.
                        // Regular 0 is recorded as the marker that UpdateDetailsTable reads as
                        // every regular.
                        if (vm.ConnectSolution(filterType, regularity, section))
                        {
                            items.Add(new FilterUpdateItem((int?)null, regularity, section));
                            wholeRegularity = true;
                            AddEditedRegular(regularity, 0);
                        }

                        Dictionary<AutoSection, Dictionary<int, bool>> sections = regularityEntry.Value;
                        // Single regulars are only considered for the regularity shown in the
                        // details table, the only place where per-regular edit cells exist.
                        // Example: details row Channel, regulars 1 to 4 in this section,
                        // HideFunction true for 2 and 4, gives two items and records 2 and 4 under
                        // Channel.
                        if (!wholeRegularity && RegularityIsDetailed(regularity) && sections.ContainsKey(section) && vm.ResolveStream(filterType, regularity))
                        {
                            foreach (int regularNumber in sections[section].Keys)
                            {
                                if (vm.HideFunction(filterType, regularity, regularNumber))
                                {
                                    items.Add(new FilterUpdateItem(regularNumber, regularity, section));
                                    AddEditedRegular(regularity, regularNumber);
                                }
                            }
                        }
                    }
                }
            }

            // All items go out in one event, and bachedEditsChanged makes the next UpdateDataTable
            // refresh only the recorded regularities rather than every row.
            if (items.Count > 0)
            {
                bachedEditsChanged = true;
                if (filterType == FilterType.Store)
                {
                    assignerControl.Send(new SetSceneStoreValueEventArgs(FilterUpdateMode, items, editState));
                }
                else
                {
                    assignerControl.Send(new SetSceneRecallValueEventArgs(FilterUpdateMode, items, editState));
                }

                return true;
            }

            // With no edited regular no event is sent and bachedEditsChanged keeps its earlier
            // value.
            return false;
        }

        /// <summary>
        /// Records a regular changed by a batch edit.
        /// </summary>
        private void AddEditedRegular(AssignerRegularity regularity, int regularNumber)
        {
            // Keeps each regular at most once per regularity, so a regular found in several
            // sections is updated once. Example: Channel 3 edited in two sections leaves Channel
            // mapped to the list [3].
            if (fieldsIdsToEditIfRegularityEdited.TryGetValue(regularity, out List<int> regulars))
            {
                if (!regulars.Contains(regularNumber))
                {
                    regulars.Add(regularNumber);
                }
            }
            else
            {
                fieldsIdsToEditIfRegularityEdited.Add(regularity, new List<int> { regularNumber });
            }
        }

        /// <summary>
        /// Gets whether the regularity is the one shown in the details table.
        /// </summary>
        public bool RegularityIsDetailed(AssignerRegularity regularity)
        {
            string rowName = DetailedRowName;
            // Compares display names, so it matches the regularity whose full display name was
            // passed to SetDetailedRow; a null row name never matches.
            return rowName != null && string.Equals(AssignerRegularityNamesHelper.FullDisplayName(regularity), rowName);
        }

        /// <summary>
        /// Sets the row shown in the details table; setting the same row again clears it.
        /// </summary>
        public bool SetDetailedRow(string rowName)
        {
            // A null name, or the label of the global Edit row, which stands for no regularity, is
            // refused without touching the current selection.
            if (rowName == null)
            {
                return false;
            }

            if (rowName == EditString)
            {
                return false;
            }

            string previousRowName = DetailedRowName;
            // The name is cleared before anything is built and restored only at the end, so a
            // failed build leaves no row selected and returns false.
            DetailedRowName = null;
            // Three cases clear the details and return true with no row selected: an empty name;
            // the row already shown, which makes a second selection of the same row a toggle off;
            // and a name ending in a digit, for example Channel3.
            if (rowName == string.Empty || rowName == previousRowName || (rowName.Length > 0 && char.IsDigit(rowName[rowName.Length - 1])))
            {
                DetailsDataTable = null;
                return true;
            }

            // Without filter args the name is still stored and no table is built; a later
            // UpdateDataTable rebuilds the details for the named row once args and the summary
            // table exist.
            lock (m_sceneFilterArgsLock)
            {
                if (SceneFilterArgs != null)
                {
                    try
                    {
                        // GetRegularity maps the display name back to a regularity; any exception
                        // from it or from the build is traced and the method reports false.
                        BuildDetailsDataTable(SceneFilterArgs, AssignerRegularityNamesHelper.GetRegularity(rowName));
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, $"SetDetailedRow failed because {ex}");
                        return false;
                    }
                }
            }

            DetailedRowName = rowName;
            traceSource.TraceEvent(TraceEventType.Information, 0, "DetailedRowName set to " + DetailedRowName);
            return true;
        }

        /// <summary>
        /// Rebuilds the details table for the current row.
        /// </summary>
        public void ResetDetailedRow()
        {
            // Has no effect when no row is detailed.
            if (DetailedRowName != null)
            {
                // The name is cleared first, so SetDetailedRow does not treat the current name as
                // selecting the same row again, and the table is rebuilt.
                string rowName = DetailedRowName;
                DetailedRowName = null;
                SetDetailedRow(rowName);
            }
        }

        /// <summary>
        /// Determines which sections have any regulars and are not hidden.
        /// </summary>
        private static bool[] GetEnabledSections(SceneFilterValueEventArgs filterArgs)
        {
            // Indexing by (int)section relies on AutoSection values running from 0 to NumSections
            // - 1, NumSections being the count of enum names.
            bool[] enabledSections = new bool[NumSections];
            if (filterArgs?.Store != null)
            {
                foreach (KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> regularityEntry in filterArgs.Store)
                {
                    foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in regularityEntry.Value)
                    {
                        // A section is enabled when it is not hidden and has at least one regular
                        // in any regularity. Example: a section that is empty for every regularity
                        // stays false even if it is not hidden, and so gets no column.
                        if (filterArgs.HiddenSections == null || !filterArgs.HiddenSections.Contains(sectionEntry.Key))
                        {
                            if (sectionEntry.Value.Count > 0)
                            {
                                enabledSections[(int)sectionEntry.Key] = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no args or no Store map every section stays disabled; the trace records
                // which of the two was null.
                string argsNull = filterArgs == null ? "True" : "False";
                string storeNull = filterArgs != null && filterArgs.Store == null ? "True" : "False";
                traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to determine which Filter Sections are enabled. FilterArgs null=" + argsNull + " FilterArgs.Store null=" + storeNull);
            }

            return enabledSections;
        }

        /// <summary>
        /// Gets the cell status from whether any and whether all regulars are set.
        /// </summary>
        private StoreRecallFilterCellData.Status GetStatus(bool anySet, bool allSet)
        {
            // Maps the two flags to a tri-state. Example: 4 valid regulars with 4 stored gives
            // Yes, 1 stored gives Partial, 0 stored gives No. With no valid regulars at all anySet
            // is false, so the cell reads No.
            if (!anySet)
            {
                return StoreRecallFilterCellData.Status.No;
            }

            if (allSet)
            {
                return StoreRecallFilterCellData.Status.Yes;
            }

            return StoreRecallFilterCellData.Status.Partial;
        }

        /// <summary>
        /// Builds a new store recall filter data table from the filter args.
        /// </summary>
        protected bool CreateNewStoreRecallFilterDataTable()
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "    Creating new data table.");
            // Takes the filter-args lock, then the data-table lock, the same order used by
            // UpdateDataTable and ResetAllEdits, so these methods never take the two locks in
            // opposite orders.
            lock (m_sceneFilterArgsLock)
            {
                SceneFilterValueEventArgs filterArgs = SceneFilterArgs;
                if (filterArgs == null)
                {
                    // With no args yet no table is built, and UpdateDataTable keeps rejecting
                    // updates until a later call here succeeds.
                    return false;
                }

                lock (dataTableLock)
                {
                    ObservableDataTable table = new ObservableDataTable();
                    // Column layout: Type, one column per enabled section named by its full
                    // display name, then Edit, View and Alternation. CreateDetailsDataTable
                    // repeats this layout with RegularType in front, and FindRegularityRow selects
                    // rows on the Type column.
                    table.Columns.Add(TypeString, typeof(string));
                    bool[] enabledSections = GetEnabledSections(filterArgs);
                    foreach (AutoSection section in global::ViewModel.StoreRecallFilterLists.urlInitialized)
                    {
                        if (enabledSections[(int)section])
                        {
                            table.Columns.Add(AutoSectionNamesHelper.FullDisplayName(section), typeof(StoreRecallFilterCellData));
                        }
                    }

                    table.Columns.Add(EditString, typeof(StoreRecallFilterCellData));
                    table.Columns.Add(ViewString, typeof(string));
                    table.Columns.Add(AlternationString, typeof(int));
                    // Rows follow the order of StoreRecallFilterLists.captionSet; regularities
                    // absent from the filter args get no row.
                    foreach (AssignerRegularity regularity in global::ViewModel.StoreRecallFilterLists.captionSet)
                    {
                        AddRegularityRow(table, filterArgs, regularity, enabledSections);
                    }

                    // The global Edit row is added after all regularity rows, so it is the last
                    // row of the table.
                    AddEditRow(table, enabledSections);
                    // AcceptChanges marks every row Unchanged before the new table replaces the
                    // old one.
                    table.AcceptChanges();
                    StoreRecallFilterDataTable = table;
                    // The first build selects Channel as the detailed row unless a row is already
                    // named; when one is, its details were already rebuilt while its regularity
                    // row was added.
                    if (DetailedRowName == null)
                    {
                        SetDetailedRow(AssignerRegularityNamesHelper.FullDisplayName(AssignerRegularity.Channel));
                    }
                }
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "    New data table created.");
            return true;
        }

        /// <summary>
        /// Adds the row of a regularity to the store recall filter data table.
        /// </summary>
        private void AddRegularityRow(DataTable table, SceneFilterValueEventArgs filterArgs, AssignerRegularity regularity, bool[] enabledSections)
        {
            // Regularities missing from the Store map are skipped, so the row set depends on the
            // filter args given.
            if (!filterArgs.Store.ContainsKey(regularity))
            {
                return;
            }

            lock (dataTableLock)
            {
                Dictionary<AutoSection, Dictionary<int, bool>> sections = filterArgs.Store[regularity];
                // Name registration happens once per regularity, on the first table build that
                // includes it.
                RegisterRegularNames(regularity);
                DataRow row = table.NewRow();
                row[TypeString] = AssignerRegularityNamesHelper.FullDisplayName(regularity);
                foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in sections)
                {
                    AutoSection section = sectionEntry.Key;
                    if (enabledSections[(int)section])
                    {
                        // Summary cells use Regular -1, which a toggle turns into an edit of the
                        // whole section of the regularity.
                        StoreRecallFilterCellData cell = new StoreRecallFilterCellData
                        {
                            Regularity = regularity,
                            Section = section,
                            Regular = -1,
                            ViewModel = this
                        };
                        UpdateSectionCell(cell, filterArgs, regularity, section, sectionEntry.Value);
                        row[AutoSectionNamesHelper.FullDisplayName(section)] = cell;
                        // View holds the regularity display name; it is written only when the row
                        // has at least one enabled section cell.
                        row[ViewString] = AssignerRegularityNamesHelper.FullDisplayName(regularity);
                    }
                }

                // The row's Edit cell shows the tracker's SearchDevice answer for each filter
                // type; it has no Section assigned.
                row[EditString] = new StoreRecallFilterCellData
                {
                    Regularity = regularity,
                    Regular = -1,
                    ViewModel = this,
                    StoreStatus = vm.SearchDevice(FilterType.Store, regularity) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                    RecallStatus = vm.SearchDevice(FilterType.Recall, regularity) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                    Enabled = true
                };
                // Alternation comes from the number of rows already in the table: the first row
                // gets 0, the second 1, the third 0 again, giving striping by position.
                row[AlternationString] = table.Rows.Count & 1;
                table.Rows.Add(row);
                // When this regularity is the detailed one, its details table is rebuilt in the
                // same pass from the same args and enabled sections.
                if (RegularityIsDetailed(regularity))
                {
                    DetailsDataTable = CreateDetailsDataTable(regularity, enabledSections, filterArgs);
                }
            }
        }

        /// <summary>
        /// Sets the status of a section cell from the store and recall states of the valid regulars.
        /// </summary>
        private void UpdateSectionCell(StoreRecallFilterCellData cell, SceneFilterValueEventArgs filterArgs, AssignerRegularity regularity, AutoSection section, Dictionary<int, bool> storeRegulars)
        {
            bool anyStored = false;
            bool anyRecalled = false;
            int storedCount = 0;
            int validCount = 0;
            int recalledCount = 0;
            bool anyValid = false;
            foreach (KeyValuePair<int, bool> regularEntry in storeRegulars)
            {
                // Bay regulars count only when they belong to a channel tile; others are left out
                // of every count and of Enabled.
                if (regularity == AssignerRegularity.Bay && !IsChannelTileRegular(regularEntry.Key))
                {
                    continue;
                }

                // A display number of -1 from PathNumMapViewModel marks a regular with no mapping.
                // It is ignored, so a section with only unmapped regulars ends up disabled and
                // reads No.
                if (PathNumMapViewModel.Instance.GetDisplayNumber(regularity, regularEntry.Key) == -1)
                {
                    continue;
                }

                anyValid = true;
                validCount++;
                if (regularEntry.Value)
                {
                    anyStored = true;
                    storedCount++;
                }

                // Recall states are looked up with the same regularity, section and regular keys
                // as the Store map, so both maps must hold the same keys; a missing key throws
                // KeyNotFoundException.
                if (filterArgs.Recall[regularity][section][regularEntry.Key])
                {
                    anyRecalled = true;
                    recalledCount++;
                }
            }

            // Example: 5 regulars with one unmapped leaves validCount 4; with 4 of them stored and
            // 2 recalled the cell reads Store Yes and Recall Partial.
            cell.StoreStatus = GetStatus(anyStored, validCount == storedCount);
            cell.RecallStatus = GetStatus(anyRecalled, validCount == recalledCount);
            // Summary cells pass regular -1 to the shadow checks, which return false unless a
            // derived class overrides them.
            cell.StoreShadowed = StoreShadowedByGlobal(regularity, section, -1);
            cell.RecallShadowed = RecallShadowedByGlobal(regularity, section, -1);
            cell.Enabled = anyValid;
        }

        /// <summary>
        /// Sets the edit cell of a regularity row from the edit states.
        /// </summary>
        private void UpdateEditCell(DataRow row, AssignerRegularity regularity)
        {
            // The cast relies on the Edit column of a regularity row holding a
            // StoreRecallFilterCellData, which AddRegularityRow always puts there.
            StoreRecallFilterCellData editCell = (StoreRecallFilterCellData)row[EditString];
            editCell.StoreStatus = vm.SearchDevice(FilterType.Store, regularity) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff;
            editCell.RecallStatus = vm.SearchDevice(FilterType.Recall, regularity) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff;
        }

        /// <summary>
        /// Gets whether the bay regular belongs to a channel tile.
        /// </summary>
        private static bool IsChannelTileRegular(int bayRegular)
        {
            // A bay regular with no tile id falls back to default(TileType), so the result then
            // depends on whether IsChannelTileType accepts that default.
            int? tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(bayRegular);
            TileType tileType = tileId.HasValue ? ConsoleHardwareConfigStore.GetTileTypeFromTileId(tileId.Value) : default(TileType);
            return TileTypeExtensions.IsChannelTileType(tileType);
        }

        /// <summary>
        /// Adds the global edit row to the store recall filter data table.
        /// </summary>
        private void AddEditRow(DataTable table, bool[] enabledSections)
        {
            lock (dataTableLock)
            {
                DataRow row = table.NewRow();
                // The Type cell holds the Edit label, which UpdateGlobalEditRow and
                // ResetDataTableEdits find with the filter Type = 'Edit' and which SetDetailedRow
                // refuses as a details row.
                row[TypeString] = EditString;
                foreach (AutoSection section in global::ViewModel.StoreRecallFilterLists.urlInitialized)
                {
                    if (enabledSections[(int)section])
                    {
                        // Each section cell of this row is a section-wide edit toggle: Section is
                        // set, Regularity stays default and Regular is -1, and its state comes
                        // from the tracker's ResolveForm for each filter type.
                        row[AutoSectionNamesHelper.FullDisplayName(section)] = new StoreRecallFilterCellData
                        {
                            Regular = -1,
                            Section = section,
                            ViewModel = this,
                            StoreStatus = vm.ResolveForm(FilterType.Store, section) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                            RecallStatus = vm.ResolveForm(FilterType.Recall, section) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                            Enabled = true
                        };
                    }
                }

                // The Edit row always gets Alternation 0 and has no View value.
                row[AlternationString] = 0;
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Rebuilds the details data table for the given regularity.
        /// </summary>
        private void BuildDetailsDataTable(SceneFilterValueEventArgs filterArgs, AssignerRegularity regularity)
        {
            // A regularity absent from the args clears the details grid rather than leaving rows
            // from an earlier build.
            if (!filterArgs.Store.ContainsKey(regularity))
            {
                DetailsDataTable = null;
                return;
            }

            // Enabled sections are recomputed from the given args, so the details columns match
            // those of a summary table built from the same args.
            bool[] enabledSections = GetEnabledSections(filterArgs);
            ObservableDataTable table = CreateDetailsDataTable(regularity, enabledSections, filterArgs);
            DetailsDataTable = table;
        }

        /// <summary>
        /// Creates the details data table with a row per valid regular of the regularity.
        /// </summary>
        private ObservableDataTable CreateDetailsDataTable(AssignerRegularity regularity, bool[] enabledSections, SceneFilterValueEventArgs filterArgs)
        {
            if (!filterArgs.Store.ContainsKey(regularity))
            {
                return null;
            }

            Dictionary<AutoSection, Dictionary<int, bool>> sections = filterArgs.Store[regularity];
            ObservableDataTable table = new ObservableDataTable();
            table.Columns.Add(RegularTypeString, typeof(string));
            table.Columns.Add(TypeString, typeof(string));
            foreach (AutoSection section in global::ViewModel.StoreRecallFilterLists.urlInitialized)
            {
                if (enabledSections[(int)section])
                {
                    table.Columns.Add(AutoSectionNamesHelper.FullDisplayName(section), typeof(StoreRecallFilterCellData));
                }
            }

            table.Columns.Add(EditString, typeof(StoreRecallFilterCellData));
            table.Columns.Add(ViewString, typeof(string));
            table.Columns.Add(AlternationString, typeof(int));

            int regularCount = 0;
            List<Tuple<int, int>> validRegulars = new List<Tuple<int, int>>();
            // Regulars are gathered from the first enabled section only, after which the loop
            // breaks; every other enabled section is then indexed by these regulars, so each must
            // hold the same keys. regularCount is that section's full count, including regulars
            // filtered out here.
            foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in sections)
            {
                if (enabledSections[(int)sectionEntry.Key])
                {
                    foreach (KeyValuePair<int, bool> regularEntry in sectionEntry.Value)
                    {
                        if (regularity != AssignerRegularity.Bay || IsChannelTileRegular(regularEntry.Key))
                        {
                            // Each kept regular is stored as a pair: Item1 the regular, Item2 its
                            // display number.
                            int displayNumber = PathNumMapViewModel.Instance.GetDisplayNumber(regularity, regularEntry.Key);
                            if (displayNumber != -1)
                            {
                                validRegulars.Add(new Tuple<int, int>(regularEntry.Key, displayNumber));
                            }
                        }
                    }

                    regularCount = sectionEntry.Value.Count;
                    break;
                }
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, $"Num regulars:{regularCount}  Num valid regulars:{validRegulars.Count}");
            // With no enabled section or no valid regular the table keeps its columns but has no
            // rows.
            if (regularCount > 0 && validRegulars.Count > 0)
            {
                List<Tuple<int, DataRow>> rows = new List<Tuple<int, DataRow>>();
                foreach (Tuple<int, int> validRegular in validRegulars)
                {
                    DataRow row = table.NewRow();
                    int regularNumber = validRegular.Item1;
                    // RegularType is the key that UpdateDetailsTable and ResetDetailsTableEdits
                    // filter on: the regularity enum name followed by the number. Type shows the
                    // mapped display name for that key, or null when none was registered.
                    row[RegularTypeString] = regularity.ToString() + regularNumber.ToString();
                    row[TypeString] = GetMappedName(row[RegularTypeString] as string);
                    row[EditString] = new StoreRecallFilterCellData
                    {
                        Regularity = regularity,
                        Regular = validRegular.Item1,
                        ViewModel = this,
                        StoreStatus = vm.HideFunction(FilterType.Store, regularity, regularNumber) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                        RecallStatus = vm.HideFunction(FilterType.Recall, regularity, regularNumber) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff,
                        Enabled = true
                    };
                    // Rows are paired with the display number rather than the regular, so the sort
                    // below orders them by display number.
                    rows.Add(new Tuple<int, DataRow>(validRegular.Item2, row));
                }

                // Cells are filled by position: rowIndex walks validRegulars in the order the rows
                // were created, which lines up only because the sort happens afterwards.
                foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in sections)
                {
                    if (enabledSections[(int)sectionEntry.Key])
                    {
                        int rowIndex = 0;
                        foreach (Tuple<int, int> validRegular in validRegulars)
                        {
                            // Indexing the section map throws if a regular taken from the first
                            // section is missing from this one.
                            bool stored = sectionEntry.Value[validRegular.Item1];
                            StoreRecallFilterCellData cell = new StoreRecallFilterCellData
                            {
                                Regularity = regularity,
                                Section = sectionEntry.Key,
                                Regular = validRegular.Item1,
                                StoreShadowed = StoreShadowedByGlobal(regularity, sectionEntry.Key, validRegular.Item1),
                                RecallShadowed = RecallShadowedByGlobal(regularity, sectionEntry.Key, validRegular.Item1),
                                ViewModel = this,
                                StoreStatus = stored ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No,
                                RecallStatus = filterArgs.Recall[regularity][sectionEntry.Key][validRegular.Item1] ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No,
                                Enabled = true
                            };
                            rows[rowIndex].Item2[AutoSectionNamesHelper.FullDisplayName(sectionEntry.Key)] = cell;
                            rowIndex++;
                        }
                    }
                }

                // FX rack slots sort by rack, then element: the key is rack * 16 + element, so
                // rack 2 element 3 gives 35 and comes before rack 3 element 0 at 48.
                if (regularity == AssignerRegularity.FXRackSlot)
                {
                    rows.Sort((first, second) =>
                    {
                        NetworkTypes.EffectsRackMap.GetRackAndRackElement(first.Item1, out int firstRack, out int firstElement);
                        NetworkTypes.EffectsRackMap.GetRackAndRackElement(second.Item1, out int secondRack, out int secondElement);
                        return (firstRack * 16 + firstElement).CompareTo(secondRack * 16 + secondElement);
                    });
                }
                else
                {
                    // All other regularities sort by ascending display number.
                    rows.Sort((first, second) => first.Item1.CompareTo(second.Item1));
                }

                foreach (Tuple<int, DataRow> row in rows)
                {
                    // Alternation is assigned after sorting, so the striping follows the displayed
                    // order.
                    row.Item2[AlternationString] = table.Rows.Count & 1;
                    table.Rows.Add(row.Item2);
                }
            }

            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Gets whether the store state of a cell is overridden by a global edit.
        /// </summary>
        protected virtual bool StoreShadowedByGlobal(AssignerRegularity regularity, AutoSection section, int regular)
        {
            // Base rule: nothing is shadowed. Overrides receive regular -1 for summary cells and
            // the real regular for details cells.
            return false;
        }

        /// <summary>
        /// Gets whether the recall state of a cell is overridden by a global edit.
        /// </summary>
        protected virtual bool RecallShadowedByGlobal(AssignerRegularity regularity, AutoSection section, int regular)
        {
            // Base rule, as for the store side: no recall state is shadowed unless a derived class
            // says so.
            return false;
        }

        /// <summary>
        /// Finds the row of the regularity in the store recall filter data table.
        /// </summary>
        private DataRow FindRegularityRow(AssignerRegularity regularity)
        {
            if (StoreRecallFilterDataTable == null)
            {
                return null;
            }

            // The filter matches the Type column against the regularity's full display name, which
            // is exactly what AddRegularityRow writes there.
            string filter = "Type = '" + AssignerRegularityNamesHelper.FullDisplayName(regularity) + "'";
            traceSource.TraceEvent(TraceEventType.Information, 0, "    Select \"" + filter + "\"");
            DataRow[] rows = StoreRecallFilterDataTable.Select(filter);
            // Only a unique match counts; zero or several rows are traced and treated as no row.
            if (rows.Length == 1)
            {
                return rows[0];
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, $"    Data row count is {rows.Length} so aborting...");
            return null;
        }

        /// <summary>
        /// Updates the store recall filter data table from the filter args.
        /// </summary>
        internal bool UpdateStoreRecallFilterDataTable(bool refreshEdits = false)
        {
            bool updated = false;
            try
            {
                updated = UpdateDataTable(refreshEdits);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"UpdateStoreRecallFilterDataTable failed: {ex}");
                // Exceptions are traced and reported as false, unless
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set, in which case they are
                // rethrown with their stack intact.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            return updated;
        }

        /// <summary>
        /// Sends the change of a single cell to the console.
        /// </summary>
        private void SendSingleEdit(FilterType filterType, int regular, AssignerRegularity regularity, AutoSection section, bool editState)
        {
            int? regularNumber = null;
            // -1 is the summary-cell marker and becomes a null regular, which targets the whole
            // section of the regularity.
            if (regular != -1)
            {
                regularNumber = regular;
            }

            // The flag and the three fields remember this cell, so the next UpdateDataTable
            // refreshes only its summary cell and matching details rows. A later single edit
            // overwrites them.
            editChanged = true;
            regularityToEditAnyway = regularity;
            regularToEditAnyway = regularNumber;
            sectionToEditAnyway = section;
            if (filterType == FilterType.Store)
            {
                assignerControl.Send(new SetSceneStoreValueEventArgs(FilterUpdateMode, regularNumber, regularity, section, editState));
                return;
            }

            assignerControl.Send(new SetSceneRecallValueEventArgs(FilterUpdateMode, regularNumber, regularity, section, editState));
        }

        /// <summary>
        /// Updates the store recall filter and details data tables.
        /// </summary>
        private bool UpdateDataTable(bool refreshEdits)
        {
            int startTime = Environment.TickCount;
            // The filter-args lock is held for the whole update and the data-table lock for the
            // summary part, so the args cannot change between the summary and details refresh.
            lock (m_sceneFilterArgsLock)
            {
                SceneFilterValueEventArgs filterArgs = SceneFilterArgs;
                if (filterArgs == null)
                {
                    return false;
                }

                lock (dataTableLock)
                {
                    // Updates need a table built by CreateNewStoreRecallFilterDataTable; until
                    // then every call returns false.
                    if (storeRecallDataTable == null)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "    Data table has not yet been built, so rejecting update");
                        return false;
                    }

                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Updating data table");
                    // A pending single edit takes priority over a batch edit; with neither flag
                    // set every regularity row is refreshed.
                    if (editChanged)
                    {
                        if (!UpdateStoreRecallFilterSingleCell(refreshEdits, filterArgs))
                        {
                            // Returning false here skips the flag reset at the end, so the same
                            // targeted path is tried again on the next call.
                            return false;
                        }
                    }
                    else if (bachedEditsChanged)
                    {
                        if (!UpdateStoreRecallFilterRows(refreshEdits, filterArgs))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> regularityEntry in filterArgs.Store)
                        {
                            AssignerRegularity regularity = regularityEntry.Key;
                            DataRow row = FindRegularityRow(regularity);
                            // A regularity with no row is traced and skipped, but a section
                            // missing from the table's columns aborts the whole update; that
                            // happens when the args' enabled sections differ from those the table
                            // was built with.
                            if (row == null)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {regularity}");
                                continue;
                            }

                            foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in regularityEntry.Value)
                            {
                                AutoSection section = sectionEntry.Key;
                                string sectionName = AutoSectionNamesHelper.FullDisplayName(section);
                                if (!row.Table.Columns.Contains(sectionName))
                                {
                                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in data row so aborting...");
                                    return false;
                                }

                                if (!(row[sectionName] is StoreRecallFilterCellData))
                                {
                                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not store recall cell data so aborting...");
                                    return false;
                                }

                                UpdateSectionCell((StoreRecallFilterCellData)row[sectionName], filterArgs, regularity, section, sectionEntry.Value);
                            }

                            // Edit cells are re-read from the tracker only when refreshEdits is
                            // true, as on the RefreshAfterToggle path.
                            if (refreshEdits)
                            {
                                UpdateEditCell(row, regularity);
                            }
                        }
                    }
                }

                // The global Edit row is updated after the data-table lock is released but still
                // under the filter-args lock.
                if (refreshEdits)
                {
                    UpdateGlobalEditRow(filterArgs);
                }

                // No named row means no details grid.
                if (string.IsNullOrEmpty(DetailedRowName))
                {
                    DetailsDataTable = null;
                }
                else
                {
                    try
                    {
                        // With an existing details table and a pending edit only the affected
                        // details rows are refreshed; otherwise the details table is rebuilt from
                        // scratch.
                        if (DetailsDataTable != null && (editChanged || bachedEditsChanged))
                        {
                            if (editChanged)
                            {
                                // A null regular, meaning a section-wide edit, becomes 0, which
                                // UpdateDetailsTable treats as every regular. The regularity used
                                // is the detailed one, taken from DetailedRowName.
                                int regularNumber = regularToEditAnyway.GetValueOrDefault();
                                UpdateDetailsTable(AssignerRegularityNamesHelper.GetRegularity(DetailedRowName), filterArgs, new List<int> { regularNumber });
                            }
                            else
                            {
                                foreach (KeyValuePair<AssignerRegularity, List<int>> editedEntry in fieldsIdsToEditIfRegularityEdited)
                                {
                                    // Only the detailed regularity's batch entry can affect the
                                    // details table; the other entries were handled by the summary
                                    // update.
                                    if (AssignerRegularityNamesHelper.GetRegularity(DetailedRowName) == editedEntry.Key)
                                    {
                                        UpdateDetailsTable(editedEntry.Key, filterArgs, editedEntry.Value);
                                    }
                                }
                            }
                        }
                        else
                        {
                            BuildDetailsDataTable(filterArgs, AssignerRegularityNamesHelper.GetRegularity(DetailedRowName));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the details refresh are traced and reported as false, which
                        // also leaves both edit flags set.
                        traceSource.TraceEvent(TraceEventType.Error, 0, $"SetDetailedRow failed because {ex}");
                        return false;
                    }
                }
            }

            // Flags are cleared only after a full successful pass.
            editChanged = false;
            bachedEditsChanged = false;
            traceSource.TraceEvent(TraceEventType.Information, 0, "    Update table complete.");
            // The TickCount difference gives the elapsed milliseconds for the trace.
            int endTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, $"    Update took {endTime - startTime} ms.");
            return true;
        }

        /// <summary>
        /// Updates the cell changed by the last single cell edit.
        /// </summary>
        private bool UpdateStoreRecallFilterSingleCell(bool refreshEdits, SceneFilterValueEventArgs filterArgs)
        {
            int startTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, "    UpdateStoreRecallFilterSingleCell");
            // Uses the regularity, section and regular recorded by SendSingleEdit. The summary
            // cell is recomputed from all regulars of that section, so a single-regular edit still
            // updates its Yes, Partial or No state.
            DataRow row = FindRegularityRow(regularityToEditAnyway);
            if (row != null && filterArgs.Store.ContainsKey(regularityToEditAnyway))
            {
                AssignerRegularity regularity = regularityToEditAnyway;
                AutoSection section = sectionToEditAnyway;
                string sectionName = AutoSectionNamesHelper.FullDisplayName(section);
                // A section absent from the args aborts with false, leaving editChanged set for
                // the next call.
                if (!filterArgs.Store[regularityToEditAnyway].TryGetValue(sectionToEditAnyway, out Dictionary<int, bool> storeRegulars))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in filter args so aborting...");
                    return false;
                }

                if (!row.Table.Columns.Contains(sectionName))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in data row so aborting...");
                    return false;
                }

                if (!(row[sectionName] is StoreRecallFilterCellData))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not store recall cell data so aborting...");
                    return false;
                }

                UpdateSectionCell((StoreRecallFilterCellData)row[sectionName], filterArgs, regularity, section, storeRegulars);
                if (refreshEdits)
                {
                    UpdateEditCell(row, regularity);
                }
            }
            else
            {
                // A missing row is only traced; the method still returns true, so the details
                // refresh and the flag reset in UpdateDataTable still run.
                traceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {regularityToEditAnyway}");
            }

            int endTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, $"    UpdateStoreRecallFilterSingleCell took {endTime - startTime} ms.");
            return true;
        }

        /// <summary>
        /// Updates the rows changed by the last batch edit.
        /// </summary>
        private bool UpdateStoreRecallFilterRows(bool refreshEdits, SceneFilterValueEventArgs filterArgs)
        {
            int startTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, "    UpdateStoreRecallFilterRows");
            // Walks only the regularities recorded by the last SendEdit and recomputes every
            // section cell of each.
            foreach (KeyValuePair<AssignerRegularity, List<int>> editedEntry in fieldsIdsToEditIfRegularityEdited)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $"    Batch Update Regularity {editedEntry.Key}");
                AssignerRegularity regularity = editedEntry.Key;
                DataRow row = FindRegularityRow(regularity);
                if (row != null && filterArgs.Store.ContainsKey(regularity))
                {
                    foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in filterArgs.Store[regularity])
                    {
                        AutoSection section = sectionEntry.Key;
                        string sectionName = AutoSectionNamesHelper.FullDisplayName(section);
                        if (!row.Table.Columns.Contains(sectionName))
                        {
                            traceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in data row so aborting...");
                            return false;
                        }

                        if (!(row[sectionName] is StoreRecallFilterCellData))
                        {
                            traceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not store recall cell data so aborting...");
                            return false;
                        }

                        UpdateSectionCell((StoreRecallFilterCellData)row[sectionName], filterArgs, regularity, section, sectionEntry.Value);
                    }

                    if (refreshEdits)
                    {
                        UpdateEditCell(row, regularity);
                    }
                }
                else
                {
                    // Missing rows are traced and skipped; missing columns abort with false, as in
                    // the full refresh.
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {regularity} trying next value.");
                }
            }

            int endTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, $"    UpdateStoreRecallFilterRows took {endTime - startTime} ms.");
            return true;
        }

        /// <summary>
        /// Updates the given regulars of the regularity in the details data table.
        /// </summary>
        private void UpdateDetailsTable(AssignerRegularity regularity, SceneFilterValueEventArgs filterArgs, IList<int> regulars)
        {
            int startTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, "    UpdateDetailsTable");
            // A regularity absent from the args clears the details grid instead of updating it.
            if (!filterArgs.Store.ContainsKey(regularity))
            {
                DetailsDataTable = null;
                return;
            }

            // Builds a DataTable.Select filter on RegularType. For a regularity named R: regulars
            // [3, 5] give RegularType IN ('R3','R5'); [3] gives RegularType = 'R3'; any list
            // containing 0 gives RegularType like 'R*', which selects every row.
            string filter = RegularTypeString;
            if (!regulars.Contains(0))
            {
                if (regulars.Count > 1)
                {
                    filter += " IN (";
                    foreach (int regularNumber in regulars)
                    {
                        filter = filter + "'" + regularity.ToString() + regularNumber.ToString() + "',";
                    }

                    // TrimEnd drops the comma after the last quoted value before the list is
                    // closed.
                    filter = filter.TrimEnd(',');
                    filter += ")";
                }
                else
                {
                    filter = filter + " = '" + regularity.ToString() + regulars[0].ToString() + "'";
                }
            }
            else
            {
                filter = filter + " like '" + regularity.ToString() + "*'";
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "    Select \"" + filter + "\"");
            DataRow[] rows = DetailsDataTable.Select(filter);
            // After a single-cell edit only the edited section's column is refreshed in the
            // selected rows; after a batch edit every section column of the regularity is.
            if (editChanged)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $"    Updating {rows.Length} rows for {sectionToEditAnyway} and {regularity}");
                foreach (DataRow row in rows)
                {
                    StoreRecallFilterCellData cell = row[AutoSectionNamesHelper.FullDisplayName(sectionToEditAnyway)] as StoreRecallFilterCellData;
                    if (cell == null)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, $"    No cell found for {regularity} {AutoSectionNamesHelper.FullDisplayName(sectionToEditAnyway)} combination. Trying next cell");
                    }
                    else if (filterArgs.Store[regularity].TryGetValue(sectionToEditAnyway, out Dictionary<int, bool> storeRegulars))
                    {
                        // Details cells look up their own regular, so their states are a plain Yes
                        // or No, never Partial.
                        cell.StoreShadowed = StoreShadowedByGlobal(regularity, cell.Section, cell.Regular);
                        cell.RecallShadowed = RecallShadowedByGlobal(regularity, cell.Section, cell.Regular);
                        cell.StoreStatus = storeRegulars[cell.Regular] ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No;
                        cell.RecallStatus = filterArgs.Recall[regularity][cell.Section][cell.Regular] ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No;
                    }
                }
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $"    Updating {rows.Length} rows for all sections and {regularity}");
                foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> sectionEntry in filterArgs.Store[regularity])
                {
                    AutoSection section = sectionEntry.Key;
                    foreach (DataRow row in rows)
                    {
                        StoreRecallFilterCellData cell = row[AutoSectionNamesHelper.FullDisplayName(section)] as StoreRecallFilterCellData;
                        if (cell == null)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "    No cell found for update. Trying next row");
                        }
                        else
                        {
                            cell.StoreShadowed = StoreShadowedByGlobal(regularity, cell.Section, cell.Regular);
                            cell.RecallShadowed = RecallShadowedByGlobal(regularity, cell.Section, cell.Regular);
                            cell.StoreStatus = sectionEntry.Value[cell.Regular] ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No;
                            cell.RecallStatus = filterArgs.Recall[regularity][cell.Section][cell.Regular] ? StoreRecallFilterCellData.Status.Yes : StoreRecallFilterCellData.Status.No;
                        }
                    }
                }
            }

            DetailsDataTable.AcceptChanges();
            int endTime = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Information, 0, $"    Update details took {endTime - startTime} ms.");
        }

        /// <summary>
        /// Updates the data tables after an edit toggle and refreshes the edit button state.
        /// </summary>
        internal bool RefreshAfterToggle(FilterType filterType)
        {
            // refreshEdits true makes UpdateDataTable re-read edit cells and the global Edit row;
            // the Edit button is refreshed only when that update succeeded.
            if (UpdateStoreRecallFilterDataTable(true))
            {
                RefreshEditIsSelected(filterType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the global edit row from the section edit states.
        /// </summary>
        private void UpdateGlobalEditRow(SceneFilterValueEventArgs filterArgs)
        {
            ObservableDataTable table = StoreRecallFilterDataTable;
            if (table == null)
            {
                return;
            }

            // The Edit row is found by its Type label, and indexing [0] relies on AddEditRow
            // having added it.
            DataRow editRow = table.Select("Type = 'Edit'")[0];
            // Sections are visited once per regularity that has them, so a section shared by
            // several regularities is set several times to the same ResolveForm answers.
            foreach (Dictionary<AutoSection, Dictionary<int, bool>> sections in filterArgs.Store.Values)
            {
                foreach (AutoSection section in sections.Keys)
                {
                    string sectionName = AutoSectionNamesHelper.FullDisplayName(section);
                    StoreRecallFilterCellData cell = (StoreRecallFilterCellData)editRow[sectionName];
                    cell.StoreStatus = vm.ResolveForm(FilterType.Store, section) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff;
                    cell.RecallStatus = vm.ResolveForm(FilterType.Recall, section) ? StoreRecallFilterCellData.Status.EditOn : StoreRecallFilterCellData.Status.EditOff;
                }
            }
        }

        /// <summary>
        /// Fills the name map for the regulars of a regularity and keeps it updated.
        /// </summary>
        private void RegisterRegularNames(AssignerRegularity regularity)
        {
            // Runs at most once per regularity: regularitiesWithNames remembers which were
            // registered, which also keeps the controlRegulars.Add calls below from meeting
            // duplicate keys.
            if (regularitiesWithNames.Contains(regularity))
            {
                return;
            }

            regularitiesWithNames.Add(regularity);
            StringBuilder builder = new StringBuilder();
            foreach (int regularNumber in AssignerRegularityHelper.AllRegulars(regularity))
            {
                builder.Clear();
                // Control names are the regularity enum name followed by the number, the same key
                // format used for RegularType in the details table, so GetMappedName can look rows
                // up directly.
                builder.Append(regularity).Append(regularNumber);
                string controlName = builder.ToString();
                if (pathLabelRegularities.Contains(regularity))
                {
                    // Path-label regularities get no default name; their entries appear only when
                    // the PathLabel control reports a long name, and regular 0 is never
                    // subscribed.
                    if (regularNumber > 0)
                    {
                        AutoEventAssignerControl pathControl = new AutoEventAssignerControl(controlName, AssignerRegularity.Automation, regularNumber, 0);
                        pathControl.DisplayChanged += OnPathNameControlDisplayChanged;
                        AssignerLib.Assigner.TheAssigner.AssignByName(pathControl, "PathLabel", regularity, regularNumber, 0, AssignerFunctionLocation.Remote);
                    }
                }
                else if (regularity == AssignerRegularity.FXRack)
                {
                    // Racks start with a default name of Rack and the number, which the Name
                    // control later replaces through UpdateRackNames.
                    SetMappedName(controlName, "Rack" + regularNumber.ToString());
                    controlRegulars.Add(controlName, new AssignerRegularityRegularEventArgs(AssignerRegularity.FXRack, regularNumber));
                    AutoEventAssignerControl rackControl = new AutoEventAssignerControl(controlName, AssignerRegularity.Automation, regularNumber, 0);
                    rackControl.DisplayChanged += OnRackNameControlDisplayChanged;
                    AssignerLib.Assigner.TheAssigner.AssignByName(rackControl, "Name", AssignerRegularity.FXRack, regularNumber, 0, AssignerFunctionLocation.Remote);
                }
                else if (regularity == AssignerRegularity.FXRackSlot)
                {
                    // Slots start as Rack r Slot e from the rack map, for example rack 2 element 3
                    // gives Rack2 Slot3. Each slot has a name control and a content control, the
                    // latter keyed with Content appended, and is listed under its rack's key so
                    // UpdateRackNames can rename every slot of a rack.
                    NetworkTypes.EffectsRackMap.GetRackAndRackElement(regularNumber, out int rackNumber, out int rackElementNumber);
                    SetMappedName(controlName, "Rack" + rackNumber.ToString() + " Slot" + rackElementNumber.ToString());
                    builder.Append("Content");
                    string contentControlName = builder.ToString();
                    builder.Clear();
                    builder.Append(AssignerRegularity.FXRack).Append(rackNumber);
                    string rackControlName = builder.ToString();
                    lock (nameMapLock)
                    {
                        if (rackSlotsByRack.ContainsKey(rackControlName))
                        {
                            rackSlotsByRack[rackControlName].Add(controlName);
                        }
                        else
                        {
                            rackSlotsByRack.Add(rackControlName, new List<string> { controlName });
                        }
                    }

                    controlRegulars.Add(controlName, new AssignerRegularityRegularEventArgs(AssignerRegularity.FXRackSlot, regularNumber));
                    AutoEventAssignerControl slotNameControl = new AutoEventAssignerControl(controlName, AssignerRegularity.Automation, regularNumber, 0);
                    slotNameControl.DisplayChanged += OnRackSlotNameControlDisplayChanged;
                    AssignerLib.Assigner.TheAssigner.AssignByName(slotNameControl, "Name", AssignerRegularity.FXRackSlot, regularNumber, 0, AssignerFunctionLocation.Remote);
                    controlRegulars.Add(contentControlName, new AssignerRegularityRegularEventArgs(AssignerRegularity.FXRackSlot, regularNumber));
                    AutoEventAssignerControl slotContentControl = new AutoEventAssignerControl(contentControlName, AssignerRegularity.Automation, regularNumber, 0);
                    slotContentControl.DisplayChanged += OnRackSlotContentControlDisplayChanged;
                    AssignerLib.Assigner.TheAssigner.AssignByName(slotContentControl, "FXRackSlotContent", AssignerRegularity.FXRackSlot, regularNumber, 0, AssignerFunctionLocation.Remote);
                }
                else if (regularity == AssignerRegularity.Bay)
                {
                    int? tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(regularNumber);
                    string tileName = tileId.HasValue ? ConsoleHardwareConfigStore.GetTileNameFromTileId(tileId.Value) : string.Empty;
                    // Bay regulars are named after their tile only when the tile name is
                    // non-empty; otherwise no entry is added.
                    if (tileName.Length > 0)
                    {
                        SetMappedName(controlName, tileName);
                    }
                }
                else if (regularity == AssignerRegularity.Monitor)
                {
                    // Monitor 1 and 2 become the display name followed by A and B; other monitor
                    // numbers get no entry.
                    if (regularNumber == 1)
                    {
                        SetMappedName(controlName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " A");
                    }
                    else if (regularNumber == 2)
                    {
                        SetMappedName(controlName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " B");
                    }
                }
                else
                {
                    // Every other regularity is named display name, space, number, for example the
                    // regularity's display name followed by 7.
                    SetMappedName(controlName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " " + regularNumber.ToString());
                }
            }
        }

        /// <summary>
        /// Updates the mapped names of a rack and its slots.
        /// </summary>
        /// <param name="rackNumber">The rack number.</param>
        private void UpdateRackNames(int rackNumber)
        {
            StringBuilder builder = new StringBuilder();
            // Builds the same rack key that RegisterRegularNames used for the FXRack control and
            // the rackSlotsByRack list.
            builder.Append(AssignerRegularity.FXRack).Append(rackNumber);
            string rackControlName = builder.ToString();
            lock (nameMapLock)
            {
                // The rack entry in the name map takes the reported rack name once one has
                // arrived.
                if (rackNames.ContainsKey(rackControlName))
                {
                    SetMappedName(rackControlName, rackNames[rackControlName]);
                }

                if (rackSlotsByRack.ContainsKey(rackControlName))
                {
                    // ToArray copies the slot list before iterating it.
                    foreach (string slotControlName in rackSlotsByRack[rackControlName].ToArray())
                    {
                        // A slot name is set only once the rack name, slot name and slot content
                        // are all known; an empty slot name falls back to the content name.
                        // Example: rack name Drums, empty slot name, content Delay gives Drums;
                        // Delay.
                        if (rackSlotNames.ContainsKey(slotControlName) && rackSlotContents.ContainsKey(slotControlName + "Content") && rackNames.ContainsKey(rackControlName))
                        {
                            SetMappedName(
                                slotControlName,
                                rackNames[rackControlName] + "; " + (rackSlotNames[slotControlName].Length == 0 ? rackSlotContents[slotControlName + "Content"] : rackSlotNames[slotControlName]));
                        }
                    }
                }
            }

            // Name changes only matter to the details grid, so its rebuild is throttled and
            // skipped when no row is detailed.
            if (DetailedRowName != null)
            {
                ThrottleDetailsUpdate();
            }
        }

        /// <summary>
        /// Name change callback method of the rack slot name control.
        /// </summary>
        /// <param name="sender">The sender - the name control.
        /// </param>
        /// <param name="args">The event args.</param>
        private void OnRackSlotNameControlDisplayChanged(object sender, NetworkTypes.ValueEventArgs args)
        {
            try
            {
                // The casts throw if the event carries another args or sender type; the catch
                // traces that and drops the change.
                TextValueEventArgs e = (TextValueEventArgs)args;
                AutoEventAssignerControl senderControl = (AutoEventAssignerControl)sender;
                // Only controls registered in controlRegulars are handled; their entry gives the
                // slot regular.
                if (!this.controlRegulars.ContainsKey(senderControl.Name))
                {
                    return;
                }

                int inputNumber = this.controlRegulars[senderControl.Name].Regular;
                lock (nameMapLock)
                {
                    if (this.rackSlotNames.ContainsKey(senderControl.Name))
                    {
                        this.rackSlotNames[senderControl.Name] = e.TxtValue;
                    }
                    else
                    {
                        this.rackSlotNames.Add(senderControl.Name, e.TxtValue);
                    }
                }

                // The slot regular is split into rack and element so every slot name of that rack
                // is recomposed.
                NetworkTypes.EffectsRackMap.GetRackAndRackElement(
                    inputNumber,
                    out int rackNumber,
                    out int rackElementNumber);

                UpdateRackNames(rackNumber);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"RackSlotNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Content change callback method of the effects rack slot content control.
        /// </summary>
        /// <param name="sender">The sender - the content control.
        /// </param>
        /// <param name="args">The event args.</param>
        private void OnRackSlotContentControlDisplayChanged(object sender, NetworkTypes.ValueEventArgs args)
        {
            try
            {
                EffectsRackSlotContentValueEventArgs e = (EffectsRackSlotContentValueEventArgs)args;
                AutoEventAssignerControl sendNode = (AutoEventAssignerControl)sender;
                if (!this.controlRegulars.ContainsKey(sendNode.Name))
                {
                    return;
                }

                int inputNumber = this.controlRegulars[sendNode.Name].Regular;

                lock (nameMapLock)
                {
                    if (this.rackSlotContents.ContainsKey(sendNode.Name))
                    {
                        // The content is stored as the effect type's display name, which
                        // UpdateRackNames uses when the slot has no name of its own.
                        this.rackSlotContents[sendNode.Name] = EffectsRackTypeNames.FullDisplayName(e.EffectsRackType);
                    }
                    else
                    {
                        this.rackSlotContents.Add(sendNode.Name, EffectsRackTypeNames.FullDisplayName(e.EffectsRackType));
                    }
                }

                NetworkTypes.EffectsRackMap.GetRackAndRackElement(
                    inputNumber,
                    out int rackNumber,
                    out int rackElementNumber);

                UpdateRackNames(rackNumber);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"RackSlotNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Name change callback method of the rack name control.
        /// </summary>
        /// <param name="sender">The sender - the name control.
        /// </param>
        /// <param name="args">The event args.</param>
        private void OnRackNameControlDisplayChanged(object sender, NetworkTypes.ValueEventArgs args)
        {
            try
            {
                TextValueEventArgs e = (TextValueEventArgs)args;
                AutoEventAssignerControl senderControl = (AutoEventAssignerControl)sender;
                if (!this.controlRegulars.ContainsKey(senderControl.Name))
                {
                    return;
                }

                int inputNumber = this.controlRegulars[senderControl.Name].Regular;

                lock (nameMapLock)
                {
                    if (this.rackNames.ContainsKey(senderControl.Name))
                    {
                        this.rackNames[senderControl.Name] = e.TxtValue;
                    }
                    else
                    {
                        this.rackNames.Add(senderControl.Name, e.TxtValue);
                    }
                }

                // For a rack control the registered regular is the rack number itself, so it goes
                // straight to UpdateRackNames.
                this.UpdateRackNames(inputNumber);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"RackNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Name change callback method of the path label control.
        /// </summary>
        /// <param name="sender">The sender - the path label control.
        /// </param>
        /// <param name="args">The event args.</param>
        private void OnPathNameControlDisplayChanged(object sender, ValueEventArgs args)
        {
            try
            {
                NameDisplayValueEventArgs e = (NameDisplayValueEventArgs)args;
                AutoEventAssignerControl senderControl = (AutoEventAssignerControl)sender;
                // The long name replaces any entry for this control; unlike the rack handlers
                // there is no controlRegulars check, since path-label controls are never added to
                // it.
                this.SetMappedName(senderControl.Name, e.LongName);
                if (DetailedRowName != null)
                {
                    ThrottleDetailsUpdate();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"PathNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Callback method of the details update timer.
        /// </summary>
        /// <param name="sender">The sender .
        /// </param>
        /// <param name="args">The timer args.</param>
        private void OnUpdateDetailsStoreRecallFilterTimerCallback(object sender, ElapsedEventArgs args)
        {
            // Runs on the timer's thread; the debug name is set for the callback and cleared in
            // finally.
            ThreadManager.AddAndSetDebugName("OnUpdateDetailsStoreRecallFilterTimerCallback");
            try
            {
                lock (this.m_sceneFilterArgsLock)
                {
                    // Reads the backing field directly while holding its lock and rebuilds the
                    // details for the currently named row; any exception is traced.
                    this.BuildDetailsDataTable(this.sceneFilterValueEventArgs, AssignerRegularityNamesHelper.GetRegularity(this.DetailedRowName));
                }

            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    $"OnDetailsUpdateStoreRecallFilterTimerCallback failed with {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Method which throttles updates to the details table when names are changing
        /// </summary>
        private void ThrottleDetailsUpdate()
        {
            // Stop then Start restarts the two-second countdown, so a stream of name changes
            // yields one rebuild two seconds after the last.
            this.updateDetailsTimer.Stop();
            this.updateDetailsTimer.Start();
        }

        /// <summary>
        /// Callback method of the store recall filter update timer.
        /// </summary>
        /// <param name="sender">The sender .
        /// </param>
        /// <param name="args">The timer args.</param>
        private void OnUpdateStoreRecallFilterTimerCallback(object sender, ElapsedEventArgs args)
        {
            ThreadManager.AddAndSetDebugName("OnUpdateStoreRecallFilterTimerCallback");
            try
            {
                // Refreshes the summary and details tables without re-reading edit cells.
                this.UpdateStoreRecallFilterDataTable(false);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    $"OnUpdateStoreRecallFilterTimerCallback failed with {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Method which throttles updates to the store recall filter when the regular map is changing
        /// </summary>
        private void ThrottleNameUpdate()
        {
            // Stop then Start restarts the countdown, as in ThrottleDetailsUpdate, so repeated map
            // changes lead to a single table refresh.
            this.nameUpdateRegularityTimer.Stop();
            this.nameUpdateRegularityTimer.Start();
        }

        /// <summary>
        /// Callback method of the regular map change.
        /// </summary>
        private void OnMapChanged(object sender, AssignerRegularityEventArgs args)
        {
            try
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "Map changed!");
                // A map change alters which regulars have display numbers, so summary counts and
                // details rows are refreshed once the changes settle.
                this.ThrottleNameUpdate();

                // Force toggle of edt status to instantiate new regulars in edit state
                // (that is populate the accumulators)
                this.vm.DisposeTemplate(args.Regularity);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"MapChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Method used to refresh the edit global button state
        /// </summary>
        /// <param name="filterType">
        /// The filter type
        /// </param>
        public void RefreshEditIsSelected(FilterType filterType)
        {
            try
            {
                // Any exception from the tracker is traced and leaves the current button state
                // unchanged.
                EditIsSelected = vm.TestNode(filterType);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"RefreshEditIsSelected failed because {ex}");
            }
        }

        /// <summary>
        /// Resets all the edits in the relevant field
        /// </summary>
        public void ResetAllEdits()
        {
            var sw = Environment.TickCount;
            var beforeTests = sw;
            // All four tracker calls are made before anything is checked; their results decide
            // which tables and buttons are touched below.
            bool recallRefReset = vm.UpdateReference(FilterType.Recall);
            bool storeRefReset = vm.UpdateReference(FilterType.Store);
            bool recallExpansionReset = vm.CopyOptions(FilterType.Recall);
            bool storeExpansionReset = vm.CopyOptions(FilterType.Store);

            // If none of them reports a reset, no lock is taken and no table is touched.
            if (!(recallRefReset || storeRefReset || recallExpansionReset || storeExpansionReset))
            {
                return;
            }

            int now;
            lock (this.m_sceneFilterArgsLock)
            {
                SceneFilterValueEventArgs filterArgs = this.SceneFilterArgs;
                if (filterArgs == null)
                {
                    return;
                }

                // DeployView runs for a filter type only when that type had something reset.
                if (recallRefReset || recallExpansionReset)
                {
                    vm.DeployView(FilterType.Recall);
                }

                now = Environment.TickCount;
                traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"ResetAllEdits Reset all Recall took {now - sw} ms.");

                sw = Environment.TickCount;
                if (storeRefReset || storeExpansionReset)
                {
                    vm.DeployView(FilterType.Store);
                }

                now = Environment.TickCount;
                traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"ResetAllEdits Reset all Store took {now - sw} ms.");

                sw = Environment.TickCount;
                // The two Ref results gate the summary-table reset and the two Expansion results
                // gate the details-table reset; in both, edit cells are set to EditOff directly
                // rather than re-read from the tracker.
                if (recallRefReset || storeRefReset)
                {
                    lock (this.dataTableLock)
                    {
                        ResetDataTableEdits(filterArgs);
                    }
                }

                now = Environment.TickCount;
                traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"ResetAllEdits Update data table took {now - sw} ms.");

                sw = Environment.TickCount;
                if (recallExpansionReset || storeExpansionReset)
                {
                    ResetDetailsTableEdits(filterArgs);
                }

                now = Environment.TickCount;
                traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"ResetAllEdits Update expanded took {now - sw} ms.");

                sw = Environment.TickCount;
                // Each Edit button state is refreshed only for the filter type that had something
                // reset.
                if (recallRefReset || recallExpansionReset)
                {
                    this.RefreshEditIsSelected(FilterType.Recall);
                }
                if (storeRefReset || storeExpansionReset)
                {
                    this.RefreshEditIsSelected(FilterType.Store);
                }
            }

            // The last step trace measures the EditIsSelected refresh; the total is measured from
            // before the tracker calls.
            now = Environment.TickCount;
            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                $"ResetAllEdits Refresh Store took {now - sw} ms.");

            traceSource.TraceEvent(TraceEventType.Information, 0, $"ResetAllEdits took {now - beforeTests} ms.");
        }

        /// <summary>
        /// Turns off all edit cells in the store recall filter data table.
        /// </summary>
        private void ResetDataTableEdits(SceneFilterValueEventArgs filterArgs)
        {
            ObservableDataTable table = StoreRecallFilterDataTable;
            if (table == null)
            {
                return;
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "    Resetting edit status in data table");
            // Visits each regularity in the args; rows that are missing are traced and skipped.
            foreach (AssignerRegularity regularity in filterArgs.Store.Keys)
            {
                DataRow row = FindRegularityRow(regularity);
                if (row == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {regularity}");
                }
                else
                {
                    StoreRecallFilterCellData editCell = (StoreRecallFilterCellData)row[EditString];
                    editCell.StoreStatus = StoreRecallFilterCellData.Status.EditOff;
                    editCell.RecallStatus = StoreRecallFilterCellData.Status.EditOff;
                }
            }

            // Then every section cell of the global Edit row is switched off as well.
            DataRow editRow = table.Select("Type = 'Edit'")[0];
            foreach (Dictionary<AutoSection, Dictionary<int, bool>> sections in filterArgs.Store.Values)
            {
                foreach (AutoSection section in sections.Keys)
                {
                    string sectionName = AutoSectionNamesHelper.FullDisplayName(section);
                    StoreRecallFilterCellData cell = (StoreRecallFilterCellData)editRow[sectionName];
                    cell.StoreStatus = StoreRecallFilterCellData.Status.EditOff;
                    cell.RecallStatus = StoreRecallFilterCellData.Status.EditOff;
                }
            }
        }

        /// <summary>
        /// Turns off all edit cells in the details data table.
        /// </summary>
        private void ResetDetailsTableEdits(SceneFilterValueEventArgs filterArgs)
        {
            // Only the detailed regularity's rows are reset, and only when a details table exists
            // and the args still hold that regularity.
            AssignerRegularity regularity = AssignerRegularityNamesHelper.GetRegularity(DetailedRowName);
            if (DetailsDataTable == null || !filterArgs.Store.ContainsKey(regularity))
            {
                return;
            }

            // The like filter with * selects every row of the regularity, the same form
            // UpdateDetailsTable uses for regular 0.
            string filter = "RegularType like '" + regularity.ToString() + "*'";
            traceSource.TraceEvent(TraceEventType.Information, 0, "    Select \"" + filter + "\"");
            DataRow[] rows = DetailsDataTable.Select(filter);
            traceSource.TraceEvent(TraceEventType.Information, 0, $"    Resetting {rows.Length} rows edit status for all sections and {regularity}");
            foreach (DataRow row in rows)
            {
                StoreRecallFilterCellData editCell = (StoreRecallFilterCellData)row[EditString];
                editCell.StoreStatus = StoreRecallFilterCellData.Status.EditOff;
                editCell.RecallStatus = StoreRecallFilterCellData.Status.EditOff;
            }

            DetailsDataTable.AcceptChanges();
        }

        #endregion methods

        #region IFilterEditTrackerHost

        /// <summary>
        ///     Gets a trace object.
        /// </summary>
        SeverityTraceSource global::ViewModel.StoreRecallFilterEditTracker.IFilterEditTrackerHost.Trace => traceSource;

        /// <summary>
        ///     Gets the current filter args.
        /// </summary>
        SceneFilterValueEventArgs global::ViewModel.StoreRecallFilterEditTracker.IFilterEditTrackerHost.ReplaceEditorAndDeleteImage()
        {
            // Explicit members are reachable only through an IFilterEditTrackerHost reference,
            // such as the one the tracker receives in CreateVM; this one returns the current args
            // through the locked property.
            return SceneFilterArgs;
        }

        /// <summary>
        ///     Updates the data tables after an edit toggle for the corresponding filter type.
        /// </summary>
        bool global::ViewModel.StoreRecallFilterEditTracker.IFilterEditTrackerHost.AllocateQueueAndDeleteImage(FilterType filterType)
        {
            // Forwards to RefreshAfterToggle, so a refresh requested through the host updates both
            // tables and the Edit button.
            return RefreshAfterToggle(filterType);
        }

        #endregion
    }
}
