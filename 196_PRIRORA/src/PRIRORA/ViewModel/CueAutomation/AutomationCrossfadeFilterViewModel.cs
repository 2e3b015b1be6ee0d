/*
 * Shows crossfade filter settings (start time, duration, switch-at) as a grid with one row per
 * regularity and one column per automation section, plus a details grid for one expanded row that
 * lists each mapped regular, and sends edits from either grid back to the server. HandleDisplay
 * hands each incoming value to the thread pool, where onDisplayChanged stores it as the last
 * display value and then either patches the existing tables in place or rebuilds them, all under
 * _vmAccessLock. An edit goes from a CrossfadeFilterCellData through SendCrossfadeFilterSettings,
 * which records the edited regularity, section and regular. The next incoming value then updates
 * only that cell and its details rows. Regular labels come from assigner display controls that
 * registerRegularNames creates. Their callbacks, and changes to the path number map, restart
 * two-second one-shot timers that rebuild the tables from the last stored value.
 */
#region Imports

using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using Timer = System.Timers.Timer;

#endregion

namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Two locks split the shared state: _vmAccessLock serialises everything that reads the last
    /// display value and rebuilds or patches the tables, whether it runs on thread-pool display
    /// work, a timer callback or a row-expansion call. _dictionaryLock guards only the label
    /// dictionaries that the assigner display callbacks write.
    /// </summary>
    public class AutomationCrossfadeFilterViewModel : AssignerControlViewModel
    {
        #region Private Members

        private static readonly SeverityTraceSource                                       TraceSource           = new SeverityTraceSource("AutomationCrossfadeFilterViewModel");
        /// <summary>
        /// Held around every rebuild or in-place update of the tables. Monitor locks are
        /// re-entrant, so SetExpandedRow can take it again while RebuildCrossfadeFilterDataTable
        /// already holds it on the same thread.
        /// </summary>
        private readonly        object                                                    _vmAccessLock         = new object();
        /// <summary>
        /// Maps a regular key, formed from the regularity name followed by the regular number (for
        /// example EffectSlot plus 3 gives "EffectSlot3"), to the label shown in the details grid's
        /// Type column. It is read through getRegularName and written through setRegularName.
        /// </summary>
        private readonly        Dictionary<string, string>                                _namesDictionary      = new Dictionary<string, string>();
        /// <summary>
        /// Maps a rack key ("EffectRack" plus the rack number) to the list of slot keys registered
        /// in that rack. updateFurtherDetails uses it to relabel every slot when the rack's text
        /// changes.
        /// </summary>
        private readonly        Dictionary<string, List<string>>                          _rootDictionary       = new Dictionary<string, List<string>>();
        /// <summary>
        /// Slot key mapped to the text last received from that slot's "Name" display function,
        /// written by rackSlotNameControlDisplayChanged.
        /// </summary>
        private readonly        Dictionary<string, string>                                _contentDictionary    = new Dictionary<string, string>();
        /// <summary>
        /// Rack key mapped to the text last received from that rack's "Name" display function. It
        /// is written by rackNameControlDisplayChanged and becomes the prefix of every slot label
        /// in the rack.
        /// </summary>
        private readonly        Dictionary<string, string>                                _manufacturerDictionary     = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by slot key plus "Content". It holds the effects rack type display name that
        /// rackSlotTypeControlDisplayChanged received, and it is used when a slot's own name text
        /// is empty.
        /// </summary>
        private readonly        Dictionary<string, string>                                _nameDictionary   = new Dictionary<string, string>();
        /// <summary>
        /// Maps an assigner control's name to its regularity and regular, so that the display
        /// callbacks can recover the regular number from the sender. Dictionary.Add throws on a
        /// repeated key, so each control name must be registered only once. _singularRegulars
        /// provides that guarantee.
        /// </summary>
        private readonly        Dictionary<string, AssignerRegularityRegularEventArgs>    _handleNameDictionary = new Dictionary<string, AssignerRegularityRegularEventArgs>();
        private readonly        object                                                    _dictionaryLock       = new object();
        /// <summary>
        /// Regularities whose labels have already been registered. registerRegularNames returns
        /// early for any regularity in this list, so each regularity's controls and dictionary
        /// entries are created once.
        /// </summary>
        private readonly        List<AssignerRegularity>                                  _singularRegulars     = new List<AssignerRegularity>();
        /// <summary>
        /// Regularities whose per-regular labels come from a "PathLabel" display control that
        /// onRackNameChanged handles, instead of labels built in registerRegularNames.
        /// </summary>
        private readonly        List<AssignerRegularity>                                  _rackedRegulars       = new List<AssignerRegularity>
                                                                                                                {
                                                                                                                    (AssignerRegularity.Rack1),
                                                                                                                    (AssignerRegularity.Rack1Slot1),
                                                                                                                    (AssignerRegularity.Rack1Slot2),
                                                                                                                    (AssignerRegularity.Rack1Slot3),
                                                                                                                    (AssignerRegularity.Rack1Slot4),
                                                                                                                    (AssignerRegularity.Rack1Slot5),
                                                                                                                    (AssignerRegularity.Rack1Slot6),
                                                                                                                    (AssignerRegularity.Rack2),
                                                                                                                    (AssignerRegularity.Rack2Slot1),
                                                                                                                    (AssignerRegularity.Rack2Slot2),
                                                                                                                    (AssignerRegularity.Rack2Slot3),
                                                                                                                    (AssignerRegularity.Rack2Slot4),
                                                                                                                    (AssignerRegularity.Rack2Slot5),
                                                                                                                    (AssignerRegularity.Rack2Slot6),
                                                                                                                    (AssignerRegularity.Rack3),
                                                                                                                    (AssignerRegularity.Rack3Slot1),
                                                                                                                    (AssignerRegularity.Rack3Slot2),
                                                                                                                    (AssignerRegularity.Rack3Slot3),
                                                                                                                    (AssignerRegularity.Rack3Slot4),
                                                                                                                    (AssignerRegularity.Rack4),
                                                                                                                    (AssignerRegularity.Rack4Slot1),
                                                                                                                    (AssignerRegularity.Rack4Slot2),
                                                                                                                    (AssignerRegularity.Rack4Slot3),
                                                                                                                    (AssignerRegularity.Rack4Slot4),
                                                                                                                    (AssignerRegularity.Rack4Slot5),
                                                                                                                    (AssignerRegularity.SideChainSource),
                                                                                                                    (AssignerRegularity.ExternalSideChainSource),
                                                                                                                    (AssignerRegularity.InternalVocalAssistInputSource),
                                                                                                                    (AssignerRegularity.ExternalVocalAssistInputSource),
                                                                                                                    (AssignerRegularity.ExternalCompLinkSources),
                                                                                                                    (AssignerRegularity.InternalCompLinkSources),
                                                                                                                    (AssignerRegularity.ExternalGateLinkSources),
                                                                                                                    (AssignerRegularity.InternalGateLinkSources),
                                                                                                                    (AssignerRegularity.ExternalVocalAssistLinkSources),
                                                                                                                    (AssignerRegularity.InternalVocalAssistLinkSources),
                                                                                                                    (AssignerRegularity.Desk)

                                                                                                                };


        /// <summary>
        /// Per-section flags that say which of start time, duration and switch-at can be edited.
        /// The constructor fills this once. A section missing from it leaves all three cell flags
        /// false, which forces that cell's Enabled to false.
        /// </summary>
        private readonly        Dictionary<AutoSection, SectionValidity>     _parameterNameDictionary
                                = new Dictionary<AutoSection, SectionValidity>();

        /// <summary>
        /// Last CrossfadeFilterValueEventArgs received. It is null until the first display value
        /// arrives. Both timers and SetExpandedRow replay it to rebuild tables without waiting for
        /// the server.
        /// </summary>
        private CrossfadeFilterValueEventArgs     _lastDisplayCrossfadeFilterValueEventArgs;
        private ObservableDataTable _crossfadeFilterDataTable;
        private ObservableDataTable _crossfadeFilterDetailsDataTable;
        /// <summary>
        /// Display name of the main row whose details grid is shown, compared against
        /// AssignerRegularityNamesHelper.FullDisplayName of each regularity. A null value means no
        /// row is expanded.
        /// </summary>
        private string              _expandedRowName;


        /// <summary>
        /// One-shot debounce for an in-place update of the main grid.
        /// UpdateCrossfadeFilterDataTable() restarts it, so a burst of map changes gives one update
        /// two seconds after the last change.
        /// </summary>
        private readonly Timer _onUpdateCrossfadeFilterTimer;


        /// <summary>
        /// One-shot debounce for rebuilding the details grid. Label changes and map changes restart
        /// it.
        /// </summary>
        private readonly Timer _onUpdateDetailsCrossfadeFilterTimer;
        /// <summary>
        /// This and the three fields after it record the last edit sent to the server.
        /// updateCrossfadeFilterSingleCell and UpdateDetailsCrossfadeFilterDataTable read them to
        /// decide which cell and which details rows the next incoming value should patch.
        /// </summary>
        private AssignerRegularity _displayedCrossfadeFilterRegularity;
        

        private AutoSection _displayedCrossfadeFilterSection;
        /// <summary>
        /// Null when the edit came from a main-grid cell, whose Regular is -1 and which covers the
        /// whole regularity. Otherwise it holds the single regular edited in the details grid.
        /// </summary>
        private int?        _displayedCrossfadeFilterRegular;
        /// <summary>
        /// Set by SendCrossfadeFilterSettings and cleared after the next in-place update completes.
        /// While it is set, the next display value patches only the edited cell, not every row.
        /// </summary>
        private bool        _crossfadeFilterUpdated;
        /// <summary>
        /// Sent with every SetCrossfadeFilterValueEventArgs. The constructor sets it to Automation.
        /// </summary>
        private FilterUpdateMode _filterUpdateMode;

        #endregion

        #region Constructor

        /// <summary>
        /// The section validity table is filled before anything else, because every cell created
        /// later looks up its editable flags there. Both timers use AutoReset false, so each Start
        /// produces exactly one Elapsed callback on a timer thread, and a Stop followed by Start
        /// restarts the two-second window.
        /// </summary>
        public AutomationCrossfadeFilterViewModel()
        {
            initializeSectionValidity();

            _onUpdateCrossfadeFilterTimer                    = new Timer();
            _onUpdateCrossfadeFilterTimer.AutoReset          = false;
            _onUpdateCrossfadeFilterTimer.Enabled            = false;
            _onUpdateCrossfadeFilterTimer.Interval           = 2000;
            _onUpdateCrossfadeFilterTimer.Elapsed            += onUpdateCrossfadeFilterTimerCallback;
            _onUpdateDetailsCrossfadeFilterTimer             = new Timer();
            _onUpdateDetailsCrossfadeFilterTimer.AutoReset   = false;
            _onUpdateDetailsCrossfadeFilterTimer.Enabled     = false;
            _onUpdateDetailsCrossfadeFilterTimer.Interval    = 2000; 
            _onUpdateDetailsCrossfadeFilterTimer.Elapsed     += onUpdateDetailsCrossfadeFilterTimerCallback;
            // Any path number map change restarts the debounce timers, because display numbers
            // decide which regulars count toward a cell and which details rows exist.
            PathNumMapViewModel.Instance.MapChanged          += onMapChanged;
            this.FilterUpdateMode = FilterUpdateMode.Automation;
        }

        /// <summary>
        /// Returns null when no label has been registered for the key, because TryGetValue leaves
        /// the out value at its default. This happens, for example, for an input channel whose tile
        /// has no name.
        /// </summary>
        private string getRegularName(string key)
        {
            string ret;
            lock (_dictionaryLock)
                _namesDictionary.TryGetValue(key, out ret);
            return ret;
        }

        /// <summary>
        /// Overwrites any earlier label for the key. Several sources write here: the defaults from
        /// registerRegularNames, rack labels and PathLabel callbacks.
        /// </summary>
        private void setRegularName(string key, string name)
        {
            lock (_dictionaryLock)
            {
                _namesDictionary[key] = name;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The value travels with every settings message from SendCrossfadeFilterSettings.
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public FilterUpdateMode FilterUpdateMode
        {
            get { return this._filterUpdateMode; }
            set
            {
                if (this._filterUpdateMode != value)
                {
                    this._filterUpdateMode = value;
                    this.OnPropertyChanged("FilterUpdateMode");
                }
            }
        }

        #endregion

        #region ViewModel Methods

        /// <summary>
        /// The row name must not be null, because its Length is read straight away. A name that
        /// ends in a digit always collapses the details. For example, "Rack1" sets ExpandedRowName
        /// to null. With collapseIfSame, passing the name that is already expanded toggles it
        /// closed. Any other name becomes the expanded row.
        /// </summary>
        public void SetExpandedRow(string rowName, bool collapseIfSame = false)
        {
            string oldRow = this.ExpandedRowName;

            if (rowName.Length > 0 && char.IsDigit(rowName[rowName.Length - 1]))
            {
                this.ExpandedRowName = null;
            }
            else if (collapseIfSame && rowName == ExpandedRowName)
            {
                ExpandedRowName = null;
            }
            else
            {
                ExpandedRowName = rowName;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "Expanded row name set to " + this.ExpandedRowName);

            // The details grid is cleared only on a collapse request whose name is empty, equal to
            // the previous row, or ends in a digit. Example: with "Desk" expanded,
            // SetExpandedRow("Desk", true) nulls both ExpandedRowName and the details grid. Calls
            // with collapseIfSame false always fall through to a rebuild.
            if (collapseIfSame && (rowName.Equals(string.Empty) || rowName.Equals(oldRow) ||
                (rowName.Length > 0 && char.IsDigit(rowName[rowName.Length - 1]))))
            {
                this.CrossfadeFilterDetailsDataTable = null;
            }
            else
            {
                // The rebuild passes preserveDataTable true, so the main grid stays as it is and
                // only the details grid for the new ExpandedRowName is produced. Nothing happens
                // before the first display value arrives.
                if (_lastDisplayCrossfadeFilterValueEventArgs != null)
                {
                    lock (_vmAccessLock)
                    {
                        this.RebuildCrossfadeFilterDataTable(this._lastDisplayCrossfadeFilterValueEventArgs, true);
                    }
                }
            }
        }

        /// <summary>
        /// Passing the current name with collapseIfSame true goes through the same-name branch,
        /// which clears both the expanded name and the details grid.
        /// </summary>
        public void CollapseExpandedRow()
        {
            if (this.ExpandedRowName != null)
                this.SetExpandedRow(this.ExpandedRowName, true);
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string ExpandedRowName
        {
            get { return this._expandedRowName; }
            set
            {
                this._expandedRowName = value;
                this.OnPropertyChanged("ExpandedRowName");
            }
        }

        public ObservableDataTable CrossfadeFilterDataTable
        {
            get { return this._crossfadeFilterDataTable; }
            set
            {
                this._crossfadeFilterDataTable = value;
                this.OnPropertyChanged("CrossfadeFilterDataTable");
            }
        }

        public ObservableDataTable CrossfadeFilterDetailsDataTable
        {
            get { return this._crossfadeFilterDetailsDataTable; }
            set
            {
                this._crossfadeFilterDetailsDataTable = value;
                this.OnPropertyChanged("CrossfadeFilterDetailsDataTable");
            }
        }

        /// <summary>
        /// Marks a section valid when at least one regularity holds at least one regular for it.
        /// Example: Gate entries under one regularity and an empty Reverb dictionary everywhere
        /// give Gate true and Reverb false, so only Gate gets a column. The index is the section's
        /// integer value, so every AutoSection value must be below the count of its names.
        /// </summary>
        private  bool[] buildValidSectionFlags(CrossfadeFilterValueEventArgs eventArgs)
        {
            bool[] validSectionFlags = new bool[Enum.GetNames(typeof(AutoSection)).Length];

            foreach (KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> kvp1 in eventArgs.Settings)
            {
                foreach (KeyValuePair<AutoSection, Dictionary<int, CrossfadeSettings>> kvp2 in kvp1.Value)
                {
                    if (kvp2.Value.Count > 0)
                    {
                        validSectionFlags[(int)kvp2.Key] = true;
                    }
                }
            }
            return validSectionFlags;
        }

        /// <summary>
        /// Builds a new main grid with the columns Type and Parameter, then one
        /// CrossfadeFilterCellData column per valid section in the order of _validAutoSections,
        /// then View and Alternation. Rows follow the order of sCrossfadeFilterRegulars, and
        /// regularities absent from the settings are skipped. The details grid is built as a side
        /// effect when a row matches ExpandedRowName.
        /// </summary>
        private void RebuildCrossfadeFilterDataTable(CrossfadeFilterValueEventArgs eventArgs, bool preserveDataTable = false)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Creating new data table.");
            ObservableDataTable tempDataTable = new ObservableDataTable();
            tempDataTable.Columns.Add("Type", typeof(string));
            tempDataTable.Columns.Add("Parameter", typeof(string));
            bool[] validSectionFlags = this.buildValidSectionFlags(eventArgs);

            foreach (AutoSection section in AssignmentEditorViewModel._validAutoSections)
            {
                if (validSectionFlags[(int)section])
                {
                    tempDataTable.Columns.Add(AutoSectionNamesHelper.FullDisplayName(section), typeof(CrossfadeFilterCellData));
                }
            }
            tempDataTable.Columns.Add("View", typeof(string));
            tempDataTable.Columns.Add("Alternation", typeof(int));

            foreach (AssignerRegularity regularity in AssignmentEditorViewModel.sCrossfadeFilterRegulars)
            {
                if (eventArgs.Settings.ContainsKey(regularity))
                {
                    // This finds the same entry that indexing Settings by the regularity would
                    // find, because the key is already known to be present.
                    KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> firstKeyValuePair =
                        eventArgs.Settings.First(kvp => kvp.Key == regularity);
                    // Labels must be registered before the details grid reads them through
                    // getRegularName. The registration itself runs only once per regularity.
                    registerRegularNames(firstKeyValuePair.Key);
                    DataRow row = tempDataTable.NewRow();
                    row["Type"] = AssignerRegularityNamesHelper.FullDisplayName(firstKeyValuePair.Key);

                    foreach (KeyValuePair<AutoSection, Dictionary<int, CrossfadeSettings>> kvp2 in firstKeyValuePair.Value)
                    {
                        if (validSectionFlags[(int) kvp2.Key])
                        {
                            // Regular -1 marks a row-level cell that covers the whole regularity.
                            // SendCrossfadeFilterSettings turns -1 into a null regular, and
                            // Description leaves the number out. The zero initial values are equal
                            // to the cell's defaults, so their setters change nothing.
                            CrossfadeFilterCellData cellData = new CrossfadeFilterCellData
                            {
                                Regularity = firstKeyValuePair.Key,
                                Section = kvp2.Key,
                                Regular = -1,
                                ViewModel = this,
                                MyStartTime = 0,
                                MyDuration = 0,
                                MySwitchAt = 0,
                            };
                            // Validity must be applied before Enabled is read, because the Enabled
                            // getter also requires at least one editable field.
                            applySectionValidity(cellData);
                            bool enabled = false;

                            // The cell shows the largest value of each field across regulars that
                            // have a display number, counted separately per field. Example:
                            // regular 1 with start 0.5 and regular 2 with start 1.2 show 1.2. If
                            // regular 2 maps to -1, the cell shows 0.5. If no regular maps, the
                            // cell stays at 0 and is disabled.
                            foreach (KeyValuePair<int, CrossfadeSettings> kvp in kvp2.Value)
                            {
                                if (PathNumMapViewModel.Instance.GetDisplayNumber(firstKeyValuePair.Key, kvp.Key) !=
                                    -1)
                                {
                                    enabled = true;

                                    // The setter ignores values below 0 or above 10, so an
                                    // out-of-range value leaves the running maximum unchanged.
                                    if (kvp.Value.StartTime > cellData.MyStartTime)
                                        cellData.MyStartTime = kvp.Value.StartTime;

                                    if (kvp.Value.Duration > cellData.MyDuration)
                                        cellData.MyDuration = kvp.Value.Duration;

                                    if (kvp.Value.SwitchAt > cellData.MySwitchAt)
                                        cellData.MySwitchAt = kvp.Value.SwitchAt;
                                }
                            }

                            cellData.Enabled = enabled;
                            row[AutoSectionNamesHelper.FullDisplayName(kvp2.Key)] = cellData;
                            // View and Alternation are written only inside a shown section's
                            // branch, so a row with no valid section keeps them empty.
                            row["View"] = AssignerRegularityNamesHelper.FullDisplayName(firstKeyValuePair.Key);
                            // The row count before this row is added gives 0, 1, 0, 1… down the
                            // grid, which the view can use for alternate striping.
                            row["Alternation"] = (tempDataTable.Rows.Count & 1);
                        }
                    }
                    tempDataTable.Rows.Add(row);

                    // The details grid is built while the matching regularity's entry is at hand,
                    // using the same section flags so that its columns line up with the main grid.
                    if (AssignerRegularityNamesHelper.FullDisplayName(firstKeyValuePair.Key) == this.ExpandedRowName)
                    {
                        BuildDetailsDataTable(firstKeyValuePair, validSectionFlags);
                    }
                }
            }

            // With preserveDataTable the new main grid is thrown away and only the details side
            // effect is kept. This keeps the bound main grid and its cell objects alive during row
            // expansion and timer refreshes.
            if (!preserveDataTable)
            {
                tempDataTable.AcceptChanges();
                this.CrossfadeFilterDataTable = tempDataTable;
            }
            // When nothing is expanded, expansion defaults to the side-chain source row.
            // SetExpandedRow then rebuilds once more with preserveDataTable true to produce that
            // row's details.
            if (this.ExpandedRowName == null)
            {
                this.SetExpandedRow(AssignerRegularityNamesHelper.FullDisplayName(AssignerRegularity.SideChainSource), false);
            }
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    New data table created.");
        }

        /// <summary>
        /// The parameter holds one regularity's entry, not a whole event. RegularType holds the
        /// regular key (for example "EffectSlot3"), and UpdateDetailsCrossfadeFilterDataTable and
        /// onRackNameChanged search on it with DataTable.Select. The list of regulars is taken from
        /// the first valid section only, so every shown section must hold every regular listed
        /// there.
        /// </summary>
        private void BuildDetailsDataTable(KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> eventArgs, bool[] validSectionFlags)
        {
            ObservableDataTable detailsTable = new ObservableDataTable();
            detailsTable.Columns.Add("RegularType", typeof(string));
            detailsTable.Columns.Add("Type", typeof(string));
            detailsTable.Columns.Add("Parameter", typeof(string));

            foreach (AutoSection section in AssignmentEditorViewModel._validAutoSections)
            {
                if (validSectionFlags[(int)section])
                {
                    detailsTable.Columns.Add(AutoSectionNamesHelper.FullDisplayName(section), typeof(CrossfadeFilterCellData));
                }
            }
            detailsTable.Columns.Add("View", typeof(string));
            detailsTable.Columns.Add("Alternation", typeof(int));

            TraceSource.TraceEvent(TraceEventType.Information, 0, $"Expanding {this.ExpandedRowName}");
            int numRegulars = 0;
            var validRegulars = new List<Tuple<int, int>>();

            foreach (KeyValuePair<AutoSection, Dictionary<int, CrossfadeSettings>> kvp in eventArgs.Value)
            {
                if (validSectionFlags[(int)kvp.Key])
                {
                    foreach (KeyValuePair<int, CrossfadeSettings> kvpRegular in kvp.Value)
                    {
                        // For input channels, a regular is kept only when its bay regular resolves
                        // to a tile whose type is a channel tile type. A regular with no tile
                        // counts as TileType.NoTile.
                        if (eventArgs.Key == AssignerRegularity.InputChannel)
                        {
                            int? tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(kvpRegular.Key);

                            if (!((tileId.HasValue ? ConsoleHardwareConfigStore.GetTileTypeFromTileId(tileId.Value) : TileType.NoTile).IsChannelTileType()))
                            {
                                continue;
                            }
                        }

                        // A display number of -1 means the regular is not mapped, and it gets no
                        // row. Each tuple holds the internal regular first and the display number
                        // second.
                        int myRegularNumber = PathNumMapViewModel.Instance.GetDisplayNumber(eventArgs.Key, kvpRegular.Key);

                        if (myRegularNumber != -1)
                            validRegulars.Add(new Tuple<int, int>(kvpRegular.Key, myRegularNumber));
                    }

                    // numRegulars counts every entry in that first valid section, including the
                    // regulars skipped above. The break stops the scan after the first valid
                    // section.
                    numRegulars = kvp.Value.Count;
                    break;
                }
            }
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"Num regulars:{numRegulars}  Num valid regulars:{validRegulars.Count}");
            if (numRegulars > 0 && validRegulars.Count > 0)
            {
                List<Tuple<int, DataRow>> alteredDataRows = new List<Tuple<int, DataRow>>();

                foreach (Tuple<int, int> regular in validRegulars)
                {
                    DataRow newDataRow = detailsTable.NewRow();
                    newDataRow["RegularType"] = eventArgs.Key.ToString() + regular.Item1.ToString();
                    string displayValue = this.getRegularName((string)newDataRow["RegularType"]);
                    newDataRow["Type"] = displayValue;
                    // Each row is paired with its display number. The pairing is used for sorting,
                    // and the rows are added to the table only after sorting.
                    alteredDataRows.Add(new Tuple<int, DataRow>(regular.Item2, newDataRow));
                }

                foreach (KeyValuePair<AutoSection, Dictionary<int, CrossfadeSettings>> kvp in eventArgs.Value)
                {
                    if (validSectionFlags[(int) kvp.Key])
                    {
                        // The index i pairs each cell with its row by position. This works only
                        // because alteredDataRows is still in validRegulars order here, so the
                        // sort must stay after this loop.
                        int i = 0;

                        foreach (Tuple<int, int> regular in validRegulars)
                        {
                            // The indexer throws KeyNotFoundException if this section lacks a
                            // regular that the first section had. The outer update wrappers catch
                            // and log that exception.
                            CrossfadeSettings setting = kvp.Value[regular.Item1];
                            CrossfadeFilterCellData cellData = new CrossfadeFilterCellData
                            {
                                Regularity = eventArgs.Key,
                                Section = kvp.Key,
                                Regular = regular.Item1,
                                ViewModel = this,
                                MyStartTime = setting.StartTime,
                                MyDuration = setting.Duration,
                                MySwitchAt = setting.SwitchAt,
                                Enabled = true,
                            };
                            applySectionValidity(cellData);
                            alteredDataRows[i].Item2[AutoSectionNamesHelper.FullDisplayName(kvp.Key)] = cellData;
                            ++i;
                        }
                    }
                }

                // Effect slot rows are ordered by rack and then slot, using rack*16+slot as the
                // key, decoded from the display number. Example: rack 2 slot 3 gives 35 and sorts
                // before rack 3 slot 1, which gives 49. The order holds only while slot numbers
                // stay below 16.
                if(eventArgs.Key == AssignerRegularity.EffectSlot)
                {
                    alteredDataRows.Sort(delegate(Tuple<int, DataRow> left, Tuple<int, DataRow> right)
                    {
                        EffectsRackMap.GetRackAndRackElement(left.Item1, out int myRack, out int mySlot);
                        EffectsRackMap.GetRackAndRackElement(right.Item1, out int yourRack, out int yourSlot);

                        return (myRack * 16 + mySlot).CompareTo(yourRack * 16 + yourSlot);
                    });
                }
                else
                {
                    // All other regularities are ordered by display number, not by internal
                    // regular.
                    alteredDataRows.Sort(delegate(Tuple<int, DataRow> left, Tuple<int, DataRow> right)
                    {
                        return left.Item1.CompareTo(right.Item1);
                    });
                }

                foreach (Tuple<int, DataRow> tuple in alteredDataRows)
                {
                    // Alternation is assigned after sorting, so the stripes follow the displayed
                    // order.
                    tuple.Item2["Alternation"] = (detailsTable.Rows.Count & 1);
                    detailsTable.Rows.Add(tuple.Item2);
                }
            }

            // An empty table with only headers is still published when no regular qualifies, so
            // the view shows an empty details grid instead of the previous one.
            detailsTable.AcceptChanges();
            CrossfadeFilterDetailsDataTable = detailsTable;
        }


        /// <summary>
        /// Called from a cell's SetStructure. Besides sending, it records what was edited, so that
        /// the server's reply patches only that cell and the matching details rows instead of
        /// rolling up every regularity again.
        /// </summary>
        private void SendCrossfadeFilterSettings(int              regular,
                                                 AssignerRegularity         eventArgsRegularity,
                                                 AutoSection       section,
                                                 CrossfadeSettings setting)
        {
            int? tempRegular = null;

            if (regular != -1)
                tempRegular = regular;

            _crossfadeFilterUpdated = true;
            _displayedCrossfadeFilterRegularity = eventArgsRegularity;
            _displayedCrossfadeFilterRegular  = tempRegular;
            _displayedCrossfadeFilterSection    = section;
            TraceSource.TraceEvent(
                TraceEventType.Information, 0,
                $"send settings to server: regularity {eventArgsRegularity} section {section} settings {setting}");
            this.EventAssignerControl.Send(new SetCrossfadeFilterValueEventArgs(new FilterUpdateItem(tempRegular, eventArgsRegularity, section), setting, this.FilterUpdateMode));
        }

        /// <summary>
        /// Returns false when the in-place update gives up or throws, and the caller then rebuilds.
        /// An exception is rethrown only when the process is configured to terminate on unhandled
        /// exceptions.
        /// </summary>
        private bool UpdateCrossfadeFilterDataTable(CrossfadeFilterValueEventArgs eventArgs)
        {
            bool updated = false;

            try
            {
                updated = this.updateCrossfadeFilterDataTableImpl(eventArgs);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"UpdateCrossfadeFilterDataTable failed: {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            return updated;
        }

        /// <summary>
        /// A true return means the existing tables were patched. A false return tells
        /// onDisplayChanged to build a new main grid. In that case _crossfadeFilterUpdated stays
        /// set, because it is cleared only on the success path.
        /// </summary>
        private bool updateCrossfadeFilterDataTableImpl(CrossfadeFilterValueEventArgs eventArgs)
        {
            int startTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Updating data table");

            if (_crossfadeFilterUpdated)
            {
                // After an edit, only the edited cell is recalculated.
                if (!this.updateCrossfadeFilterSingleCell(eventArgs))
                    return false;
            }
            else
            {
                // Without a pending edit, every row-level cell is recalculated in place with the
                // same maximum-over-mapped-regulars rule that the rebuild uses. A regularity with
                // no matching row is skipped. A missing section column, or a value that is not
                // cell data, aborts the patch so the caller rebuilds with the new column set.
                foreach (KeyValuePair<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> kvp1 in eventArgs.Settings)
                {
                    DataRow mainDataRow = this.findcrossfadeFilterDataRow(kvp1.Key);

                    if (mainDataRow == null)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {kvp1}");
                        continue;
                    }

                    foreach (KeyValuePair<AutoSection, Dictionary<int, CrossfadeSettings>> kvp2 in kvp1.Value)
                    {
                        string sectionName = AutoSectionNamesHelper.FullDisplayName(kvp2.Key);

                        if (!mainDataRow.Table.Columns.Contains(sectionName))
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not a column in the table so aborting...");
                            return false;
                        }

                        if (!(mainDataRow[sectionName] is CrossfadeFilterCellData))
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not crossfade cell data so aborting...");
                            return false;
                        }

                        bool enabled = false;
                        double startTime = 0;
                        double duration = 0;
                        double switchAt = 0;

                        foreach (KeyValuePair<int, CrossfadeSettings> kvp in kvp2.Value)
                        {
                            if (PathNumMapViewModel.Instance.GetDisplayNumber(kvp1.Key, kvp.Key) != -1)
                            {
                                enabled = true;

                                if (kvp.Value.StartTime > startTime)
                                    startTime = kvp.Value.StartTime;

                                if (kvp.Value.Duration > duration)
                                    duration = kvp.Value.Duration;

                                if (kvp.Value.SwitchAt > switchAt)
                                    switchAt = kvp.Value.SwitchAt;
                            }
                        }
                        TraceSource.TraceEvent(TraceEventType.Information, 0, $"      Updated rolled up one {kvp1.Key} {kvp2.Key}");

                        CrossfadeFilterCellData cellData = (CrossfadeFilterCellData)mainDataRow[sectionName];
                        cellData.MyStartTime = startTime;
                        cellData.MyDuration  = duration;
                        cellData.MySwitchAt  = switchAt;
                        cellData.Enabled     = enabled;
                    }
                }
                // Marks the patched rows unchanged. The cell objects themselves notify the view
                // through their own property changes.
                this.CrossfadeFilterDataTable.AcceptChanges();
            }

            // No expanded row clears the details grid. After an edit, when a details grid exists,
            // only its matching rows are patched. Otherwise the details grid is rebuilt from these
            // values, with the main grid preserved.
            if (string.IsNullOrEmpty(this.ExpandedRowName))
            {
                this.CrossfadeFilterDetailsDataTable = null;
            }
            else if (this.CrossfadeFilterDetailsDataTable != null && _crossfadeFilterUpdated)
            {
                this.UpdateDetailsCrossfadeFilterDataTable(AssignerRegularityNamesHelper.GetRegularity(this.ExpandedRowName), eventArgs);
            }
            else
            {
                this.RebuildCrossfadeFilterDataTable(eventArgs, true);
            }

            _crossfadeFilterUpdated = false;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Update table complete.");
            int endTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"    UpdateCrossfadeFilterDataTable_Impl took {endTicks - startTicks} ms.");
            return true;
        }

        /// <summary>
        /// Recalculates the one row-level cell for the last edited regularity and section, using
        /// the same rule. It returns false only when the section is missing from the values or from
        /// the row, or when the cell is not cell data. A missing row is logged and still returns
        /// true, so no rebuild follows.
        /// </summary>
        private bool updateCrossfadeFilterSingleCell(CrossfadeFilterValueEventArgs eventArgs)
        {
            int startTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "      UpdateCrossfadeFilterSingleCell");
            DataRow mainDataRow = this.findcrossfadeFilterDataRow(_displayedCrossfadeFilterRegularity);

            if (mainDataRow != null && eventArgs.Settings.ContainsKey(_displayedCrossfadeFilterRegularity))
            {
                Dictionary<int, CrossfadeSettings> regularSettings;
                string sectionName = AutoSectionNamesHelper.FullDisplayName(_displayedCrossfadeFilterSection);

                if (!eventArgs.Settings[_displayedCrossfadeFilterRegularity].TryGetValue(_displayedCrossfadeFilterSection, out regularSettings))
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in filter args so aborting...");
                    return false;
                }

                if (!mainDataRow.Table.Columns.Contains(sectionName))
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "    Section " + sectionName + " is not in data row so aborting...");
                    return false;
                }

                if (!(mainDataRow[sectionName] is CrossfadeFilterCellData))
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "    Data row section " + sectionName + " is not store recall cell data so aborting...");
                    return false;
                }

                bool enabled = false;
                double startTime = 0;
                double duration = 0;
                double switchAt = 0;

                foreach (KeyValuePair<int, CrossfadeSettings> kvp in regularSettings)
                {
                    if (PathNumMapViewModel.Instance.GetDisplayNumber(_displayedCrossfadeFilterRegularity, kvp.Key) != -1)
                    {
                        enabled = true;

                        if (kvp.Value.StartTime > startTime)
                            startTime = kvp.Value.StartTime;

                        if (kvp.Value.Duration > duration)
                            duration = kvp.Value.Duration;

                        if (kvp.Value.SwitchAt > switchAt)
                            switchAt = kvp.Value.SwitchAt;
                    }
                }
                TraceSource.TraceEvent(TraceEventType.Information, 0, $"      Updated rolled up one {_displayedCrossfadeFilterRegularity} {_displayedCrossfadeFilterSection}");

                // RowNotInTableException is caught and logged, so a row that has been removed from
                // its table skips the update without failing the whole update.
                try
                {
                    CrossfadeFilterCellData cellData     = (CrossfadeFilterCellData)mainDataRow[sectionName];
                    cellData.MyStartTime = startTime;
                    cellData.MyDuration  = duration;
                    cellData.MySwitchAt  = switchAt;
                    cellData.Enabled     = enabled;
                    mainDataRow.AcceptChanges();
                }
                catch (RowNotInTableException e)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"    The row being updated was then not present in the table for {_displayedCrossfadeFilterRegularity}, {sectionName}. Error - {e.Message}");
                }
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"    No data row defined for {_displayedCrossfadeFilterRegularity}");
            }
            int endTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"    UpdateCrossfadeFilterSingleCell took {endTicks - startTicks} ms.");
            return true;
        }

        /// <summary>
        /// Copies the values of the edited section into details rows. Each row gets its own
        /// regular's exact values rather than a maximum, and is marked enabled. If the expanded
        /// regularity is missing from the values, the details grid is cleared.
        /// </summary>
        private void UpdateDetailsCrossfadeFilterDataTable(AssignerRegularity regularity, CrossfadeFilterValueEventArgs eventArgs)
        {
            int startTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    UpdateDetailsTable");

            if (!eventArgs.Settings.ContainsKey(regularity))
            {
                this.CrossfadeFilterDetailsDataTable = null;
                return;
            }

            // An edit on one regular selects its row exactly, for example "RegularType =
            // 'EffectSlot3'". A row-level edit (null regular) selects every row with that prefix,
            // for example "RegularType like 'EffectSlot*'".
            string detailsSelect = "RegularType ";

            if (this._displayedCrossfadeFilterRegular != null)
            {
                detailsSelect += "= '" + regularity.ToString() + _displayedCrossfadeFilterRegular.ToString() + "'";
            }
            else
            {
                detailsSelect += "like '" + regularity.ToString() + "*'";
            }
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Select \"" + detailsSelect + "\"");
            DataRow[] detailsDataRows = this.CrossfadeFilterDetailsDataTable.Select(detailsSelect);
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"    {detailsDataRows.Length} rows will be updated for {regularity}, {AutoSectionNamesHelper.FullDisplayName(_displayedCrossfadeFilterSection)}");

            foreach (DataRow detailsDataRow in detailsDataRows)
            {
                CrossfadeFilterCellData cellData =
                    detailsDataRow[AutoSectionNamesHelper.FullDisplayName(this._displayedCrossfadeFilterSection)] as CrossfadeFilterCellData;

                if (cellData == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"    No cell found for {regularity} {AutoSectionNamesHelper.FullDisplayName(_displayedCrossfadeFilterSection)} combination. Trying next row");
                }
                else
                {
                    Dictionary<int, CrossfadeSettings> eventSettings;
                    if (eventArgs.Settings[regularity].TryGetValue(this._displayedCrossfadeFilterSection, out eventSettings))
                    {
                        // The indexer requires every selected row's regular to be present in the
                        // incoming section. A missing regular throws, and the wrapper catches and
                        // logs the exception.
                        cellData.MyStartTime = eventSettings[cellData.Regular].StartTime;
                        cellData.MyDuration = eventSettings[cellData.Regular].Duration;
                        cellData.MySwitchAt = eventSettings[cellData.Regular].SwitchAt;
                        cellData.Enabled = true;
                    }
                }
            }

            // Runs after the loop even when no rows matched.
            this.CrossfadeFilterDetailsDataTable.AcceptChanges();
            int endTicks = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"    UpdateDetailsTable took {endTicks - startTicks} ms.");
        }

        /// <summary>
        /// Looks up the main row whose Type equals the regularity's display name. It returns null
        /// when the table does not exist yet or when the match count is not exactly one.
        /// </summary>
        private DataRow findcrossfadeFilterDataRow(AssignerRegularity regularity)
        {
            if (this.CrossfadeFilterDataTable == null)
                return null;

            string searchString = "Type = '" + AssignerRegularityNamesHelper.FullDisplayName(regularity) + "'";
            TraceSource.TraceEvent(TraceEventType.Information, 0, "    Select \"" + searchString + "\"");
            DataRow[] mainDataRows = this.CrossfadeFilterDataTable.Select(searchString);

            if (mainDataRows.Length == 1)
            {
                return mainDataRows[0];
            }
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"    Data row count is {mainDataRows.Length} so aborting...");
            return null;
        }

        /// <summary>
        /// Gives every regular of a regularity an initial label and, for rack-based regularities,
        /// creates display controls whose callbacks refine the labels later. Each key is the
        /// regularity name followed by the regular number. The builder is cleared at the start of
        /// each pass because the effect slot branch extends and reuses it.
        /// </summary>
        private void registerRegularNames(AssignerRegularity regularity)
        {
            if (this._singularRegulars.Contains(regularity))
                return;

            _singularRegulars.Add(regularity);

            StringBuilder regEndKey = new StringBuilder();

            foreach (int reg in AssignerRegularityHelper.AllRegulars(regularity))
            {
                regEndKey.Clear();
                regEndKey.Append(regularity).Append(reg);
                string tempName = regEndKey.ToString();

                // Regular 0 is skipped. For each other regular, a control bound to the regular's
                // "PathLabel" display delivers its long name to onRackNameChanged, with the key as
                // the control name.
                if (_rackedRegulars.Contains(regularity))
                {
                    if (reg > 0)
                    {
                        AutoEventAssignerControl control = new AutoEventAssignerControl(tempName, AssignerRegularity.Control, reg, 0);
                        control.DisplayChanged += onRackNameChanged;
                        Assigner.TheAssigner.AssignByName(control, "PathLabel", regularity, reg, 0, AssignerFunctionLocation.Display);
                    }
                }
                else if (regularity == AssignerRegularity.EffectRack)
                {
                    this.setRegularName(tempName, "Rack" + reg.ToString());
                    this._handleNameDictionary.Add(tempName, new AssignerRegularityRegularEventArgs(AssignerRegularity.EffectRack, reg));
                    AutoEventAssignerControl control = new AutoEventAssignerControl(tempName, AssignerRegularity.Control, reg, 0);
                    control.DisplayChanged += rackNameControlDisplayChanged;
                    Assigner.TheAssigner.AssignByName(control, "Name", AssignerRegularity.EffectRack, reg, 0, AssignerFunctionLocation.Display);
                }
                else if (regularity == AssignerRegularity.EffectSlot)
                {
                    EffectsRackMap.GetRackAndRackElement(reg, out int rack, out int device);
                    this.setRegularName(tempName, "Rack" + rack.ToString() + " Slot" + device.ToString());
                    regEndKey.Append("Content");
                    string tempContentName = regEndKey.ToString();
                    regEndKey.Clear();
                    regEndKey.Append(AssignerRegularity.EffectRack).Append(rack);
                    string tempRackDictionaryKey = regEndKey.ToString();

                    lock (_dictionaryLock)
                    {
                        if (this._rootDictionary.ContainsKey(tempRackDictionaryKey))
                        {
                            this._rootDictionary[tempRackDictionaryKey].Add(tempName);
                        }
                        else
                        {
                            this._rootDictionary.Add(tempRackDictionaryKey, new List<string> {tempName});
                        }
                    }

                    this._handleNameDictionary.Add(tempName, new AssignerRegularityRegularEventArgs(AssignerRegularity.EffectSlot, reg));
                    AutoEventAssignerControl control = new AutoEventAssignerControl(tempName, AssignerRegularity.Control, reg, 0);
                    control.DisplayChanged += rackSlotNameControlDisplayChanged;
                    Assigner.TheAssigner.AssignByName(control, "Name", AssignerRegularity.EffectSlot, reg, 0, AssignerFunctionLocation.Display);

                    this._handleNameDictionary.Add(tempContentName, new AssignerRegularityRegularEventArgs(AssignerRegularity.EffectSlot, reg));
                    AutoEventAssignerControl control2 = new AutoEventAssignerControl(tempContentName, AssignerRegularity.Control, reg, 0);
                    control2.DisplayChanged += rackSlotTypeControlDisplayChanged;
                    Assigner.TheAssigner.AssignByName(control2, "FXRackSlotContent", AssignerRegularity.EffectSlot, reg, 0, AssignerFunctionLocation.Display);
                }
                else if (regularity == AssignerRegularity.InputChannel)
                {
                    int? tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(reg);
                    string tempLongName = tileId.HasValue?ConsoleHardwareConfigStore.GetTileNameFromTileId(tileId.Value) : string.Empty;
                    if (tempLongName.Length > 0)
                    {
                        this.setRegularName(tempName, tempLongName);
                    }
                }
                else if (regularity == AssignerRegularity.DanteStageBox)
                {
                    if (reg == 1)
                    {
                        this.setRegularName(tempName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " A");
                    }
                    else if (reg == 2)
                    {
                        this.setRegularName(tempName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " B");
                    }
                }
                else
                {
                    this.setRegularName(tempName, AssignerRegularityNamesHelper.FullDisplayName(regularity) + " " + reg.ToString());
                }
            }
        }

        /// <summary>
        /// Recomputes the labels of one rack and its slots from the stored texts. A slot becomes
        /// "&lt;rack text&gt;; &lt;slot text&gt;", or "&lt;rack text&gt;; &lt;type name&gt;" when
        /// the slot text is empty. Example: rack text "FX A", empty slot text and type name "Delay"
        /// give "FX A; Delay". A slot is relabelled only once all three texts are known. Afterwards
        /// a details refresh is scheduled.
        /// </summary>
        private void updateFurtherDetails(int rack)
        {
            StringBuilder regEndKey = new StringBuilder();
            regEndKey.Append(AssignerRegularity.EffectRack).Append(rack);
            string rackName = regEndKey.ToString();

            // setRegularName takes _dictionaryLock again inside this block. This is allowed
            // because the lock is re-entrant on the same thread.
            lock (_dictionaryLock)
            {
                if (this._manufacturerDictionary.ContainsKey(rackName))
                    {
                    this.setRegularName(rackName, this._manufacturerDictionary[rackName]);
                }

                if (this._rootDictionary.ContainsKey(rackName))
                {
                    foreach (string deviceName in this._rootDictionary[rackName])
                    {
                        if (this._contentDictionary.ContainsKey(deviceName) && this._nameDictionary.ContainsKey(deviceName + "Content") &&
                            this._manufacturerDictionary.ContainsKey(rackName))
                        {
                            this.setRegularName(deviceName,
                                              this._manufacturerDictionary[rackName] + "; " +
                                              (this._contentDictionary[deviceName].Length == 0 ? this._nameDictionary[deviceName + "Content"] : this._contentDictionary[deviceName]));
                        }
                    }
                }

            }

            // When a details grid is shown, the rebuild is debounced, so a run of label callbacks
            // produces one rebuild.
            if (this.CrossfadeFilterDetailsDataTable != null)
            {
                UpdateDetailsCrossfadeFilterDataTable();
            }
        }

        /// <summary>
        /// The control name is the slot key, and the stored regular is the slot regular.
        /// GetRackAndRackElement turns the slot regular into its rack number, which is the first
        /// out value, despite being named dev here. A failed cast or lookup is logged and the event
        /// is dropped.
        /// </summary>
        private void rackSlotNameControlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                TextValueEventArgs eventArgs = (TextValueEventArgs)e;
                AutoEventAssignerControl control = (AutoEventAssignerControl)sender;

                if (!this._handleNameDictionary.ContainsKey(control.Name)) 
                    return;

                int rack = this._handleNameDictionary[control.Name].Regular;
                // Record the name
                lock (_dictionaryLock)
                {
                    if (this._contentDictionary.ContainsKey(control.Name))
                    {
                        this._contentDictionary[control.Name] = eventArgs.TxtValue;
                    }
                    else
                    {
                        this._contentDictionary.Add(control.Name, eventArgs.TxtValue);
                    }
                }
                // Update device
                int dev, slot;
                EffectsRackMap.GetRackAndRackElement(rack, out dev, out slot);
                updateFurtherDetails(dev);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"RackSlotNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// The control name here is the slot key plus "Content". That matches the key
        /// updateFurtherDetails builds when it looks up the type name.
        /// </summary>
        private void rackSlotTypeControlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                EffectsRackSlotContentValueEventArgs eventArgs = (EffectsRackSlotContentValueEventArgs)e;
                AutoEventAssignerControl control = (AutoEventAssignerControl)sender;

                if (!this._handleNameDictionary.ContainsKey(control.Name))
                    return;

                int rack = this._handleNameDictionary[control.Name].Regular;
                // Record the name
                lock (_dictionaryLock)
                {
                    if (this._nameDictionary.ContainsKey(control.Name))
                    {
                        this._nameDictionary[control.Name] = EffectsRackTypeNames.FullDisplayName(eventArgs.EffectsRackType);
                    }
                    else
                    {
                        this._nameDictionary.Add(control.Name, EffectsRackTypeNames.FullDisplayName(eventArgs.EffectsRackType));
                    }
                }

                // Update device
                int dev, slot;
                EffectsRackMap.GetRackAndRackElement(rack, out dev, out slot);
                updateFurtherDetails(dev);
            }

            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"RackSlotNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// The control name is the rack key, and the stored regular is already the rack number, so
        /// no slot-to-rack conversion is needed.
        /// </summary>
        private void rackNameControlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                TextValueEventArgs textEventArgs = (TextValueEventArgs)e;
                AutoEventAssignerControl control = (AutoEventAssignerControl)sender;

                if (!this._handleNameDictionary.ContainsKey(control.Name))
                    return;

                int rack = this._handleNameDictionary[control.Name].Regular;
                // Record the name
                lock (_dictionaryLock)
                {
                    if (this._manufacturerDictionary.ContainsKey(control.Name))
                    {
                        this._manufacturerDictionary[control.Name] = textEventArgs.TxtValue;
                    }
                    else
                    {
                        this._manufacturerDictionary.Add(control.Name, textEventArgs.TxtValue);
                    }
                }

                // Update device
                updateFurtherDetails(rack);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"RackNameControlDisplayChanged failed because {ex}");
            }
        }

        /// <summary>
        /// Runs on a timer thread. It rebuilds only the details grid, using the last display
        /// values, and only when both those values and an expanded row exist.
        /// </summary>
        private void onUpdateDetailsCrossfadeFilterTimerCallback(object sender, ElapsedEventArgs args)
        {
            ThreadManager.AddAndSetDebugName("OnUpdateDetailsCrossfadeFilterTimerCallback");

            try
            {
                lock (this._vmAccessLock)
                {
                    if (_lastDisplayCrossfadeFilterValueEventArgs != null
                        && this.ExpandedRowName != null)
                    {
                        this.RebuildCrossfadeFilterDataTable(this._lastDisplayCrossfadeFilterValueEventArgs, true);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"OnUpdateDetailsCrossfadeFilterTimerCallback failed with {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the two-second window. Example: three label changes at
        /// 0, 0.5 and 1.0 seconds give a single rebuild at about 3.0 seconds.
        /// </summary>
        private void UpdateDetailsCrossfadeFilterDataTable()
        {
            _onUpdateDetailsCrossfadeFilterTimer.Stop();
            _onUpdateDetailsCrossfadeFilterTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread and replays the last display values through the in-place update
        /// path under _vmAccessLock. A false result is not acted on here.
        /// </summary>
        private void onUpdateCrossfadeFilterTimerCallback(object sender, ElapsedEventArgs args)
        {
            ThreadManager.AddAndSetDebugName("OnUpdateCrossfadeFilterTimerCallback");

            try
            {
                lock (this._vmAccessLock)
                {
                    if (_lastDisplayCrossfadeFilterValueEventArgs != null)
                    {
                        this.UpdateCrossfadeFilterDataTable(this._lastDisplayCrossfadeFilterValueEventArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"OnUpdateCrossfadeFilterTimerCallback failed with {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Restarts the main-grid debounce in the same way as the details timer.
        /// </summary>
        private void UpdateCrossfadeFilterDataTable()
        {
            _onUpdateCrossfadeFilterTimer.Stop();
            _onUpdateCrossfadeFilterTimer.Start();
        }

        /// <summary>
        /// Handles PathLabel displays for racked regularities and stores the long name under the
        /// control name. A details refresh is scheduled only when exactly one details row carries
        /// that key, which means the renamed regular is currently visible.
        /// </summary>
        private void onRackNameChanged(object sender, ValueEventArgs args)
        {
            NameDisplayValueEventArgs eventArgs = (NameDisplayValueEventArgs)args;
            AutoEventAssignerControl control = (AutoEventAssignerControl)sender;
            this.setRegularName(control.Name, eventArgs.LongName);

            if (this.CrossfadeFilterDetailsDataTable != null)
            {
                string select = "RegularType = '" + control.Name + "'";
                if (this.CrossfadeFilterDetailsDataTable.Select(select).Length == 1)
                {
                    this.UpdateDetailsCrossfadeFilterDataTable();
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool. Values of any other type are ignored. The previous values are
        /// kept only to compare the number of regularities. An in-place update is tried when the
        /// server does not demand a refresh, a main grid exists and the count is unchanged. Success
        /// returns early. Every other case falls through to building a new main grid.
        /// </summary>
        private void onDisplayChanged(ValueEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("HandleDisplay_Impl");
                TraceSource.TraceEvent(TraceEventType.Information, 0, "Updating crossfade filter data view.");
                CrossfadeFilterValueEventArgs eventArgs = e as CrossfadeFilterValueEventArgs;

                lock (this._vmAccessLock)
                {
                    if (eventArgs != null)
                    {
                        CrossfadeFilterValueEventArgs previousEventArgs = this._lastDisplayCrossfadeFilterValueEventArgs;
                        this._lastDisplayCrossfadeFilterValueEventArgs = eventArgs;

                        if (!eventArgs.RefreshDataTable)
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0,
                                $"  Attempting to update the crossfade filter data table...");

                            try
                            {
                                if (this._crossfadeFilterDataTable != null
                                    && eventArgs.Settings.Count == previousEventArgs.Settings.Count)
                                {
                                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                                        $"  Update the data table...");

                                    if (this.UpdateCrossfadeFilterDataTable(eventArgs))
                                    {
                                        return;
                                    }

                                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                                        $"Update of data table failed.");

                                }
                            }
                            catch (Exception ex)
                            {
                                TraceSource.TraceEvent(TraceEventType.Error, 0,
                                    $"Failed to update crossfade filter data table {ex}");
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0,
                                $"  Forcing a refresh of the crossfade filter data table...");
                        }

                        try
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0,
                                $"  Create a new data table...");
                            // Without preserveDataTable, this replaces the bound main grid and all
                            // of its cell objects, and rebuilds the details grid for the expanded
                            // row.
                            this.RebuildCrossfadeFilterDataTable(eventArgs);
                        }
                        catch (Exception ex)
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0,
                                $"Failed to create new crossfade filter data table {ex}");
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDisplay_Impl: Encountered exception: {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Returns immediately. The work happens on the thread pool and is serialised with the
        /// timer callbacks through _vmAccessLock.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(delegate { onDisplayChanged(e); });
        }

        /// <summary>
        /// A map change for the expanded regularity also restarts the details debounce. The
        /// main-grid debounce restarts for any regularity, because display numbers decide which
        /// regulars count toward the rolled-up values.
        /// </summary>
        private void onMapChanged(object sender, AssignerRegularityEventArgs regularityEventArgs)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Map changed!");

            if (AssignerRegularityNamesHelper.FullDisplayName(regularityEventArgs.Regularity) == this.ExpandedRowName)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "It's our expanded row...");
                UpdateDetailsCrossfadeFilterDataTable();
            }
            UpdateCrossfadeFilterDataTable();
        }

        /// <summary>
        /// The constructor arguments are in the order start time, duration, switch-at. Example:
        /// EQCurve allows only switch-at, while DynamicsInOut allows start time and duration but
        /// not switch-at. Dictionary.Add throws on a repeated section, so this must run once per
        /// instance.
        /// </summary>
        private void initializeSectionValidity()
        {
            this._parameterNameDictionary.Add(AutoSection.ChannelFilterPlugin, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.ChannelFilterPluginSwitch, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.EQCurve, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.EQPlugin, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.Dynamics, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.DynamicsTruth, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.Expander, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.ExpanderTruth, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.DynamicsInOut, new SectionValidity(true, true, false));
            this._parameterNameDictionary.Add(AutoSection.DynProc, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.Compressor, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.CompressorMix, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.CompressorTruth, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.Gate, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.VocalAssist, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.GateVAFilter, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.DynamicFilter, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.CompressorFilterCompLink, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.CompressorFilterCompVA, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.GateBypass, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.GateKey, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.SwitchingControl, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.FaderTruth, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.FaderLevel, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.ChannelLevel, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.NormalOrAlternateSourceSelectA, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.SampleRateInput, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.SampleRateOutput, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.ClockSource, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.AutoInputTrim, new SectionValidity(true, true, false));
            this._parameterNameDictionary.Add(AutoSection.Reverb, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.DeRoll, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.DeRollBoost, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.GainMaximiserBass, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.GainMaximiserTreble, new SectionValidity(false, false, true));
            this._parameterNameDictionary.Add(AutoSection.RoutingBusDestinationSelectA, new SectionValidity(true, true, true));
            this._parameterNameDictionary.Add(AutoSection.RoutingBusDestinationSelectB, new SectionValidity(false, false, true));
        }

        /// <summary>
        /// A section with no entry keeps its cell flags at their default false. Enabled then reads
        /// false regardless of the mapped regulars.
        /// </summary>
        private void applySectionValidity(CrossfadeFilterCellData cellData)
        {
            SectionValidity service;

            if (this._parameterNameDictionary.TryGetValue(cellData.Section, out service))
            {
                cellData.StartTimeValid = service.StartTimeValid;
                cellData.DurationValid  = service.DurationValid;
                cellData.SwitchAtValid  = service.SwitchAtValid;
            }
        }

        #endregion

        #region Public Nested Types

        /// <summary>
        /// One editable cell in either grid. It holds the three timing values in the range 0 to 10,
        /// their display texts, and the regularity, section and regular it represents. It keeps a
        /// reference to the owning view model so that edits can be sent back through
        /// SendCrossfadeFilterSettings.
        /// </summary>
        public class CrossfadeFilterCellData : PRIRORA.UIFramework.ViewModel
        {
            /// <summary>
            /// Tolerance for treating two values as equal. A change smaller than this is ignored by
            /// the setters and by text parsing.
            /// </summary>
            private const double minVal                = 0.0001f;
            private const double minSwitchValue        = 0;
            private const double maxSwitchValue        = 10;

            private double _myStartTime = 0;
            private double _myDuration  = 0;
            private double _mySwitchAt  = 0;
            private string _myStartText = "0";
            private string _myDurationText = "0";
            private string _mySwitchAtText = "0";
            private bool   _enabled        = false;

            private bool _startTimeValid;
            private bool _durationValid;
            private bool _switchAtValid;
            private AutomationCrossfadeFilterViewModel _viewModel;
            private AssignerRegularity _regularity;
            private AutoSection _section;
            private int _regular;

            public CrossfadeFilterCellData()
            {
            }

            /// <summary>
            /// The editing range exposed to the view. It is the same range that the setters and
            /// handleTextValue enforce.
            /// </summary>
            public double MaximumValue
            {
                get { return maxSwitchValue; }
            }

            public double MinimumValue
            {
                get { return minSwitchValue; }
            }

            /// <summary>
            /// Negative values, values above 10 and changes within the tolerance are all ignored
            /// without any signal. An accepted value rewrites StartTimeText with up to two decimals
            /// in the invariant culture, for example 1.256 gives "1.26" and 2.0 gives "2". Only the
            /// text raises a property change.
            /// </summary>
            public double MyStartTime
            {
                get { return this._myStartTime;}
                set 
                {
                    if(value < 0 || value > maxSwitchValue)
                        return;

                    if (Math.Abs(this._myStartTime - value) < minVal) 
                        return;

                    this._myStartTime = value;
                    this.StartTimeText = this._myStartTime.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            
            /// <summary>
            /// Follows the same range, tolerance and text rules as MyStartTime.
            /// </summary>
            public double MyDuration
            {
                get { return this._myDuration;}
                set
                {
                    if (value < 0 || value > maxSwitchValue)
                        return;

                    if (Math.Abs(this._myDuration - value) < minVal) 
                        return;

                    this._myDuration = value;
                    this.DurationText = this._myDuration.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            
            /// <summary>
            /// Follows the same range, tolerance and text rules as MyStartTime.
            /// </summary>
            public double MySwitchAt
            {
                get { return this._mySwitchAt;}
                set
                {
                    if (value < 0 || value > maxSwitchValue)
                        return;

                    if (Math.Abs(this._mySwitchAt - value) < minVal) 
                        return;

                    this._mySwitchAt = value;
                    this.SwitchAtText = this._mySwitchAt.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// Reads true only when at least one field is editable for the section and the stored
            /// flag is set. The notification fires only when the stored flag changes, so the
            /// validity flags must be set before the cell is shown.
            /// </summary>
            public bool Enabled
            {
                get { return (this.StartTimeValid || this.DurationValid || this.SwitchAtValid) && this._enabled;}
                set
                {
                    if (this._enabled == value)
                        return;

                    this._enabled = value;
                    this.OnPropertyChanged("Enabled");

                }
            }

            /// <summary>
            /// Set once from the section's validity entry and never raised as a property change.
            /// </summary>
            public bool StartTimeValid
            {
                get { return this._startTimeValid;}
                set { this._startTimeValid = value; }
            }

            public bool DurationValid
            {
                get { return this._durationValid; }
                set { this._durationValid = value; }
            }

            public bool SwitchAtValid
            {
                get { return this._switchAtValid; }
                set { this._switchAtValid = value; }
            }

            /// <summary>
            /// IsNullOrWhiteSpace already covers null and empty strings, so the first check never
            /// changes the result.
            /// </summary>
            private static bool textIsEmpty(string txt)
            {
                return string.IsNullOrEmpty(txt) || string.IsNullOrWhiteSpace(txt);
            }

            /// <summary>
            /// Parses the text with the invariant culture and writes straight into the backing
            /// field, bypassing the setter and its text formatting. It accepts 0 to 10 and a change
            /// larger than the tolerance, and stores the value rounded to one decimal, so "2.34"
            /// stores 2.3. Empty, unparsable, out-of-range or unchanged text returns false. A parse
            /// failure is logged, not thrown.
            /// </summary>
            private bool handleTextValue(string txt, ref double doubleHolder)
            {
                if (!textIsEmpty(txt))
                {
                    try
                    {
                        // Parsed with the invariant culture, as the display text is written.
                        double tempVal = Convert.ToDouble(txt, System.Globalization.CultureInfo.InvariantCulture);

                        if (tempVal < minSwitchValue || tempVal > maxSwitchValue)
                            return false;

                        if (Math.Abs(tempVal - doubleHolder) > minVal)
                        {
                            doubleHolder = Math.Round(tempVal, 1);
                            // Inside UpdateBlock this call only marks that a send is pending,
                            // because the dirty flag is set.
                            this.SetStructure();
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, $"Failed to convert string to double value {ex}");
                    }

                }
                return false;
            }

            public string StartTimeText
            {
                get { return this._myStartText; }

                set
                {
                    this._myStartText = value;
                    this.OnPropertyChanged("StartTimeText");
                }
            }

            public string DurationText
            {
                get { return this._myDurationText; }

                set
                {
                    this._myDurationText = value;
                    this.OnPropertyChanged("DurationText");
                }
            }

            public string SwitchAtText
            {
                get { return this._mySwitchAtText; }

                set
                {
                    _mySwitchAtText = value;
                    this.OnPropertyChanged("SwitchAtText");
                }
            }

            bool _dirty;
            bool _notifyDirty;

            /// <summary>
            /// Applies up to three texts as one edit. Example: changing start time and duration
            /// sets dirty, each accepted field records a pending send, and clearing dirty sends a
            /// single settings message carrying all three values. It returns true only when
            /// something changed and was sent. A changed field's text keeps the string the user
            /// typed.
            /// </summary>
            public bool UpdateBlock(string startTimeText, string durationText, string switchAtText)
            {
                updateNotifyDirty(true);

                if (this.handleTextValue(startTimeText, ref this._myStartTime))
                {
                    this.StartTimeText = startTimeText;
                }

                if (this.handleTextValue(durationText, ref this._myDuration))
                {
                    this.DurationText = durationText;
                }

                if (this.handleTextValue(switchAtText, ref this._mySwitchAt))
                {
                    this.SwitchAtText = switchAtText;
                }

                return updateNotifyDirty(false);
            }

            /// <summary>
            /// Rewrites the three texts from the stored values, which discards any typed text that
            /// was not accepted.
            /// </summary>
            public void ResetValues()
            {
                StartTimeText = this.MyStartTime.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                DurationText = this.MyDuration.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                SwitchAtText = this.MySwitchAt.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Only send the crossfade update to the server when the current UpdateBlock is done.
            /// </summary>
            private bool updateNotifyDirty(bool newDirty)
            {
                bool ret = false;

                // Acts only on a real transition. Going from clean to dirty clears any stale
                // pending flag. Going from dirty to clean sends once if a field changed during the
                // block, then clears the pending flag.
                if (newDirty != _dirty)
                {
                    this._dirty = newDirty;

                    if (!newDirty && _notifyDirty)
                    {
                        ret = true;
                        SetStructure();
                    }
                    _notifyDirty = false;
                }
                return ret;
            }

            /// <summary>
            /// While a block is open, this only records that a send is pending. Outside a block it
            /// sends the current three values at once, together with the cell's regular, which is
            /// -1 for a row-level cell, and its regularity and section.
            /// </summary>
            private void SetStructure()
            {
                if (_dirty)
                {
                    _notifyDirty = true;
                    return;
                }

                CrossfadeSettings setting = new CrossfadeSettings
                {
                    Duration  = MyDuration,
                    SwitchAt  = MySwitchAt,
                    StartTime = MyStartTime,
                };
                ViewModel.SendCrossfadeFilterSettings(Regular, Regularity, Section, setting);
            }

            public AutomationCrossfadeFilterViewModel ViewModel
            {
                get { return this._viewModel; }
                set { this._viewModel = value; }
            }

            public AssignerRegularity Regularity
            {
                get { return this._regularity; }
                set { this._regularity = value; }
            }

            public AutoSection Section
            {
                get { return this._section; }
                set { this._section = value; }
            }

            public int Regular
            {
                get { return this._regular; }
                set { this._regular = value; }
            }

            /// <summary>
            /// Builds text of the form "&lt;regularity display name&gt; 3 / &lt;section display
            /// name&gt;". The number is omitted for row-level cells, whose Regular is -1.
            /// </summary>
            public string Description
            {
                get
                {
                    string tempDisplay;
                    tempDisplay = AssignerRegularityNamesHelper.FullDisplayName(Regularity);

                    if(this.Regular != -1)
                    {
                        tempDisplay += string.Format(" {0}", this.Regular);
                    }
                    tempDisplay += " / " + AutoSectionNamesHelper.FullDisplayName(Section);
                    return tempDisplay;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Immutable per-section record of which timing fields can be edited. applySectionValidity
        /// copies it onto each cell.
        /// </summary>
        private class SectionValidity
        {
            private readonly bool _startTimeValid;
            private readonly bool _durationValid;

            private readonly bool _switchAtValid;


            public SectionValidity(bool startTimeValid, bool durationValid, bool switchAtValid)
            {
                this._durationValid  = durationValid;
                this._startTimeValid = startTimeValid;
                this._switchAtValid  = switchAtValid;
            }

            public bool StartTimeValid
            {
                get { return this._startTimeValid; }
            }

            public bool DurationValid
            {
                get { return this._durationValid; }
            }

            public bool SwitchAtValid
            {
                get { return this._switchAtValid; }
            }
        }
    }
}
