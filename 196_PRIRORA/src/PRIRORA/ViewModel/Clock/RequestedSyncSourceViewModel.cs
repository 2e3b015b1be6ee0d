/*
 * Holds one requested clock source as a set of assigner controls: the source kind, a MADI input
 * number, a Blacklight port number and one MADI sub-input per Blacklight port. When a value
 * changes, UpdateSettings rebuilds the label text and raises RequestedSettingsChanged. When a
 * range or a port's valid values change, the nested selection menu is rebuilt.
 * GetCurrentSyncSource folds the controls into one SyncSourceSelection, and RequestSyncSource
 * splits a selection back into control requests. LoadInScope builds the controls and binds them to
 * hardware functions. It puts the same prefix in front of every id, so a main instance and a
 * prefixed fallback instance stay apart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using SyncSourceType = PRIRORA.NetworkTypes.SyncSource;

namespace PRIRORA.ViewModel.Clock
{
    public class RequestedSyncSourceViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Empty for the default instance. Every control id and function id starts with this
        /// prefix.
        /// </summary>
        private readonly string idPrefix;
        private string requestedSyncSourceLabel;
        private string cachedDisplayString;
        private string syncSourceDisplayText2;
        private string syncSourceDisplayText1;
        /// <summary>
        /// Starts empty. This class only stores the value and raises a notification; the owner sets
        /// it and decides what it means.
        /// </summary>
        private SyncSourceSelection[] unavailabeSyncSources;
        private readonly EnumAssignerControlViewModel<SyncSource> syncSource;
        private readonly RealAsIntAssignerControlViewModel syncMadiInput;
        private readonly RealAsIntAssignerControlViewModel syncBlacklightInput;
        /// <summary>
        /// One control per DanteChannel regular. Element i holds the MADI sub-input for Blacklight
        /// port i + 1.
        /// </summary>
        private readonly ReadOnlyObservableCollection<RestrictedRealAsIntAssignerControlViewModel> syncMadiOverBlacklightInput;
        private readonly ObservableCollection<SyncSourceMenuItem> syncSourceMenuItems;

        public RequestedSyncSourceViewModel(string namePrefix = null)
        {
            unavailabeSyncSources = new SyncSourceSelection[0];
            idPrefix = namePrefix ?? string.Empty;
            syncSourceMenuItems = new ObservableCollection<SyncSourceMenuItem>();
            AddChildren(new UIFramework.ViewModel[]
            {
                syncSource = new EnumAssignerControlViewModel<SyncSource>(),
                syncMadiInput = new RealAsIntAssignerControlViewModel(),
                syncBlacklightInput = new RealAsIntAssignerControlViewModel(),
            });
            // Range(1, N) yields N elements, so the collection has exactly one control per port.
            AddChildren(syncMadiOverBlacklightInput = Enumerable.Range(1, AssignerRegularityHelper.NumRegulars(AssignerRegularity.DanteChannel)).Select(_ => new RestrictedRealAsIntAssignerControlViewModel()).BuildReadOnlyObservableCollection());
            SyncMadiInput.RealAsIntValueChanged += UpdateSettings;
            SyncBlacklightInput.RealAsIntValueChanged += UpdateSettings;
            // The menu depends on the MADI and Blacklight ranges and on each port's valid values, so
            // changes to those rebuild it, while value changes only refresh the label.
            SyncMadiInput.MinChanged += UpdateSyncSourceMenuItems;
            SyncMadiInput.MaxChanged += UpdateSyncSourceMenuItems;
            SyncBlacklightInput.MinChanged += UpdateSyncSourceMenuItems;
            SyncBlacklightInput.MaxChanged += UpdateSyncSourceMenuItems;
            foreach (var control in SyncMadiOverBlacklightInput)
            {
                // A port's sub-input value feeds the label, while a change to its valid values
                // reshapes that port's MADI submenu.
                control.RealAsIntValueChanged += UpdateSettings;
                control.ValidValuesChanged += UpdateSyncSourceMenuItems;
            }

            // UpdateSettings runs only from events, so RequestedSyncSourceLabel stays null until
            // the first value change after construction.
            SyncSource.ValueChanged += UpdateSettings;
            // Builds the menu once up front. If the enum control has no valid entries yet, the
            // menu stays empty until a range or valid-values event rebuilds it.
            UpdateSyncSourceMenuItems3();
        }

        public EnumAssignerControlViewModel<SyncSource> SyncSource
        {
            get { return syncSource; }
        }

        public RealAsIntAssignerControlViewModel SyncMadiInput
        {
            get { return syncMadiInput; }
        }

        public RealAsIntAssignerControlViewModel SyncBlacklightInput
        {
            get { return syncBlacklightInput; }
        }

        public ReadOnlyObservableCollection<RestrictedRealAsIntAssignerControlViewModel> SyncMadiOverBlacklightInput
        {
            get { return syncMadiOverBlacklightInput; }
        }

        public ObservableCollection<SyncSourceMenuItem> SyncSourceMenuItems
        {
            get { return syncSourceMenuItems; }
        }

        public SyncSourceSelection[] UnavailabeSyncSources
        {
            get { return unavailabeSyncSources; }
            set
            {
                unavailabeSyncSources = value;
                OnPropertyChanged("UnavailabeSyncSources");
            }
        }

        public string RequestedSyncSourceLabel
        {
            get { return requestedSyncSourceLabel; }
            private set
            {
                requestedSyncSourceLabel = value;
                OnPropertyChanged("RequestedSyncSourceLabel");
            }
        }

        public event EventHandler RequestedSettingsChanged;

        private void UpdateSettings(object sender, EventArgs e)
        {
            UpdateSettings();
        }

        private void UpdateSyncSourceMenuItems(object sender, EventArgs e)
        {
            UpdateSyncSourceMenuItems3();
        }

        private void UpdateSettings()
        {
            // Port numbers start at 1; a value of 0 or below is clamped to index 0 so the per-port
            // lookup below stays in range. A value above the port count is clamped to the last port.
            int blacklightItemIndex = SyncBlacklightInput.RealAsIntValue > 0
                ? Math.Min(SyncBlacklightInput.RealAsIntValue, SyncMadiOverBlacklightInput.Count) - 1
                : 0;

            // The first text is the input number the source uses: the MADI input for Madi, or the
            // Blacklight port for Blacklight and MadiOverBlacklight.
            BuildSyncSourceDisplayText1(SyncSource.Value,
                SyncBlacklightInput.RealAsIntValue, SyncMadiInput.RealAsIntValue);

            // The second text is the sub-input of the selected port. With 4 ports and a Blacklight
            // value of 6, the index is min(6, 4) - 1 = 3, so the sub-input is read from the last
            // port.
            BuildSyncSourceDisplayText2(SyncSource.Value,
                SyncMadiOverBlacklightInput[blacklightItemIndex].RealAsIntValue);

            cachedDisplayString = SyncSourceHelpers.ToDisplayString(SyncSource.Value);

            // Must run after both texts and the cached display string are set, because it reads
            // all three.
            UpdateRequestedMenuString();

            // Raised last, so handlers see the updated label. A handler that calls
            // GetCurrentSyncSource reads the controls directly.
            if (RequestedSettingsChanged != null)
            {
                RequestedSettingsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any source other than Madi, Blacklight or MadiOverBlacklight gets an empty string, so
        /// the label carries no number for it.
        /// </summary>
        private void BuildSyncSourceDisplayText1(SyncSource source, int blacklightInput, int madiInput)
        {
            switch (source)
            {
                case SyncSourceType.Madi:
                    syncSourceDisplayText1 = madiInput.ToString(CultureInfo.InvariantCulture);
                    break;

                case SyncSourceType.Blacklight:
                    syncSourceDisplayText1 = blacklightInput.ToString(CultureInfo.InvariantCulture);
                    break;

                case SyncSourceType.MadiOverBlacklight:
                    syncSourceDisplayText1 = blacklightInput.ToString(CultureInfo.InvariantCulture);
                    break;

                default:
                    syncSourceDisplayText1 = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Only MadiOverBlacklight has a second number; every other source clears it.
        /// </summary>
        private void BuildSyncSourceDisplayText2(SyncSource source, int blacklightInput)
        {
            switch (source)
            {
                case SyncSourceType.Madi:
                case SyncSourceType.Blacklight:
                    syncSourceDisplayText2 = string.Empty;
                    break;

                case SyncSourceType.MadiOverBlacklight:
                    syncSourceDisplayText2 = blacklightInput.ToString(CultureInfo.InvariantCulture);
                    break;

                default:
                    syncSourceDisplayText2 = string.Empty;
                    break;
            }
        }

        private void UpdateRequestedMenuString()
        {
            // A source that SyncSourceHelpers says has no inputs loses both numbers, even if the
            // switches above set them.
            if (!SyncSourceHelpers.HasInputs(SyncSource.Value))
            {
                syncSourceDisplayText1 = syncSourceDisplayText2 = string.Empty;
            }

            // With port 2 and sub-input 5, this label reads "BLII 2 MADI 5".
            if (SyncSource.Value == SyncSourceType.MadiOverBlacklight)
            {
                RequestedSyncSourceLabel = string.Format("BLII {0} MADI {1}", syncSourceDisplayText1,
                    syncSourceDisplayText2);
                return;
            }

            // Other sources show the display string, a space and the first number. A source with
            // no inputs is left with a trailing space.
            RequestedSyncSourceLabel = cachedDisplayString + " " + syncSourceDisplayText1;
        }

        public void LoadInScope(AssignerScope scope)
        {
            // Ids are the prefix plus "Clock_" plus the control name. With the prefix "Fallback",
            // the first id is "FallbackClock_SyncSource".
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                { SyncSource, idPrefix+"Clock_SyncSource" },
                { SyncMadiInput, idPrefix+"Clock_SyncMadiInput" },
                { SyncBlacklightInput, idPrefix+"Clock_SyncBlacklightInput" },
            });
            // Port suffixes are 1-based: element i - 1 is built as ".i", so the first port is
            // ".1".
            for (int i = 1; i <= AssignerRegularityHelper.NumRegulars(AssignerRegularity.DanteChannel); i++)
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { SyncMadiOverBlacklightInput[i - 1], idPrefix+"Clock_SyncMadiOverBlacklightInput." + i  },
                });
            }

            // Assignment comes after every control has been built in the scope.
            AssignControls();
        }

        private void AssignControls()
        {
            // Function ids drop the "Clock_" part used for the control ids and keep the prefix.
            // All of them point at hardware functions with no regularity.
            Dictionary<AssignerControlViewModel, string> functionIds = new Dictionary<AssignerControlViewModel, string>
            {
                { SyncSource, idPrefix +  "SyncSource" },
                { SyncMadiInput, idPrefix +  "SyncMadiInput" },
                { SyncBlacklightInput, idPrefix +  "SyncBlacklightInput" },
            };
            foreach (KeyValuePair<AssignerControlViewModel, string> item in functionIds)
            {
                item.Key.AssignControlToFunction(new NetworkFunctionId(item.Value, AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Hardware));
            }
            // The loop is 0-based, so each id gets the suffix i + 1. This matches the suffixes
            // LoadInScope used when it built the controls.
            for (int i = 0; i < AssignerRegularityHelper.NumRegulars(AssignerRegularity.DanteChannel); i++)
            {
                Dictionary<AssignerControlViewModel, string> idFunctionIds = new Dictionary<AssignerControlViewModel, string>
                {
                    { SyncMadiOverBlacklightInput[i], idPrefix + "SyncMadiOverBlacklightInput." + (i + 1) },
                };
                foreach (KeyValuePair<AssignerControlViewModel, string> item in idFunctionIds)
                {
                    item.Key.AssignControlToFunction(new NetworkFunctionId(item.Value, AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Hardware));
                }
            }
        }

        public void RequestSyncSource(SyncSourceSelection selection)
        {
            // A null selection, or one equal to the current selection, sends no request at all.
            // The source kind is requested first, then the input that belongs to it.
            if (selection != null && !selection.Equals(GetCurrentSyncSource()))
            {
                SyncSource.RequestSetValue(selection.SyncSource);
                // If a Madi or Blacklight selection has no Input, only the source kind is
                // requested. Sources outside the three cases below also stop after the source
                // kind.
                if (selection.SyncSource.Equals(SyncSourceType.Madi) && selection.Input.HasValue)
                {
                    SyncMadiInput.RequestSetValue(selection.Input.Value);
                }
                else if (selection.SyncSource.Equals(SyncSourceType.Blacklight) && selection.Input.HasValue)
                {
                    SyncBlacklightInput.RequestSetValue(selection.Input.Value);
                }
                else if (selection.SyncSource.Equals(SyncSourceType.MadiOverBlacklight) && selection.Input.HasValue
                         && selection.SubInput.HasValue)
                {
                    // The port number is 1-based. It must not exceed the number of per-port
                    // controls, because it selects element Input - 1 below.
                    if (SyncMadiOverBlacklightInput.Count < selection.Input.Value)
                    {
                        PriroraAssert.Fail("Invalid blacklight index.");
                    }
                    // Sets the port, then requests that port's own sub-input. For example, port 3
                    // with sub-input 7 sends 7 to element 2.
                    SyncBlacklightInput.RequestSetValue(selection.Input.Value);
                    SyncMadiOverBlacklightInput[selection.Input.Value - 1].RequestSetValue(selection.SubInput.Value);
                }
            }
        }

        public bool SyncSourceIsSelected(SyncSourceSelection syncSource)
        {
            return syncSource != null && syncSource.Equals(GetCurrentSyncSource());
        }

        /// <summary>
        /// Builds a new selection on each call from the live control values. Callers compare the
        /// result with Equals, never by reference.
        /// </summary>
        public SyncSourceSelection GetCurrentSyncSource()
        {
            switch (SyncSource.Value)
            {
                case SyncSourceType.Madi:
                    return new SyncSourceSelection(SyncSource.Value, SyncMadiInput.RealAsIntValue, null);
                case SyncSourceType.Blacklight:
                    return new SyncSourceSelection(SyncSource.Value, SyncBlacklightInput.RealAsIntValue, null);
                case SyncSourceType.MadiOverBlacklight:
                    int inputIndex = SyncBlacklightInput.RealAsIntValue;
                    // A port outside 1..count has no per-port control to read, so the method
                    // returns null. Callers treat null as an unknown selection.
                    if (inputIndex < 1 || SyncMadiOverBlacklightInput.Count < inputIndex)
                    {
                        return null;
                    }

                    var subValue = SyncMadiOverBlacklightInput[inputIndex - 1];
                    return new SyncSourceSelection(SyncSource.Value, inputIndex, subValue.RealAsIntValue);
                default:
                    // Sources with no inputs carry neither an input nor a sub-input.
                    return new SyncSourceSelection(SyncSource.Value, null, null);
            }
        }

        private void UpdateSyncSourceMenuItems3()
        {
            // Rebuilds the whole menu from scratch. Items from an earlier build are dropped rather
            // than updated.
            SyncSourceMenuItems.Clear();
            if (SyncSource?.ValidEnumEntries == null)
            {
                return;
            }

            foreach (SyncSource source in SyncSource.ValidEnumEntries)
            {
                // External and Unknown get no entry. MadiOverBlacklight gets no top-level entry
                // because its choices are nested under each Blacklight port.
                if (source.Equals(SyncSourceType.External) || source.Equals(SyncSourceType.Unknown) || source.Equals(SyncSourceType.MadiOverBlacklight))
                {
                    continue;
                }
                SyncSourceMenuItem menuItem =
                new SyncSourceMenuItem()
                {
                    DisplayName = SyncSourceHelpers.ToDisplayString(source)
                };

                SyncSourceMenuItems.Add(menuItem);

                if (source.Equals(SyncSourceType.Blacklight))
                {
                    // Under Blacklight, each port in Min..Max gets an entry with two children:
                    // "BLII", which selects the port itself, and "MADI", which lists that port's
                    // valid sub-inputs.
                    PopulateSubMenu(menuItem, MakeRange(SyncBlacklightInput.Min, SyncBlacklightInput.Max));
                    for (int i = 0; i < menuItem.SubItems.Count; i++)
                    {
                        SyncSourceMenuItem blacklightOnMadiItem = menuItem.SubItems[i];
                        // The selection is built from the entry's position, i + 1, and not from
                        // its displayed number.
                        int blacklighton = i + 1;
                        SyncSourceMenuItem blacklightInputItem =
                            new SyncSourceMenuItem()
                            {
                                DisplayName = "BLII",
                                SyncSourceSelection = new SyncSourceSelection(source, blacklighton, null)
                            };
                        SyncSourceMenuItem madiInputItem =
                            new SyncSourceMenuItem()
                            {
                                DisplayName = "MADI"
                            };
                        blacklightOnMadiItem.SubItems = new List<SyncSourceMenuItem>()
                        {
                            blacklightInputItem,
                            madiInputItem,
                        };

                        // The Blacklight range must not list more ports than there are per-port
                        // controls, since port i reads element i.
                        if (SyncMadiOverBlacklightInput.Count <= i)
                        {
                            PriroraAssert.Fail("Invalid blacklight index.");
                        }
                        // If a port has no valid values, PopulateSubMenu leaves its MADI entry
                        // without new children, so no sub-input can be chosen from it.
                        HashSet<int> validMadiOnBlacklightValues = SyncMadiOverBlacklightInput[i]?.ValidValues;
                        PopulateSubMenu(madiInputItem, validMadiOnBlacklightValues);
                        if (validMadiOnBlacklightValues != null)
                        {
                            // PopulateSubMenu adds one child per value. Both loops enumerate the
                            // same unchanged set, so child j pairs with value j.
                            PriroraAssert.Assert(validMadiOnBlacklightValues.Count == madiInputItem.SubItems.Count,
                                "BuildMenuItems: validMadiOnBlacklightValues.Count is not equal to madiOnBlacklightRangeItem.SubItems.Count");
                            int j = 0;
                            foreach (int value in validMadiOnBlacklightValues)
                            {
                                madiInputItem.SubItems[j].SyncSourceSelection = new SyncSourceSelection(SyncSourceType.MadiOverBlacklight,
                                    blacklighton, value);
                                ++j;
                            }
                        }
                    }
                }
                else if (source.Equals(SyncSourceType.Madi))
                {
                    // Madi entries cover Min..Max, and each selects Madi with its position i + 1
                    // as the input.
                    PopulateSubMenu(menuItem, MakeRange(SyncMadiInput.Min, SyncMadiInput.Max));
                    for (int i = 0; i < menuItem.SubItems.Count; i++)
                    {
                        menuItem.SubItems[i].SyncSourceSelection = new SyncSourceSelection(source, i + 1, null);
                    }
                }
                else
                {
                    // Sources with no inputs are leaf items that carry their selection directly.
                    menuItem.SyncSourceSelection = new SyncSourceSelection(source, null, null);
                }
            }
            // Clearing and refilling the collection already raises collection events. This also
            // reports the property itself as changed.
            OnPropertyChanged(nameof(SyncSourceMenuItems));
        }

        /// <summary>
        /// A null list leaves the parent's SubItems as they were. Otherwise SubItems is replaced
        /// with one child per number, labeled with its ToString text; an empty list gives an empty
        /// submenu.
        /// </summary>
        private void PopulateSubMenu(SyncSourceMenuItem parent, IEnumerable<int> items)
        {
            if (items == null)
            {
                return;
            }

            List<SyncSourceMenuItem> menuItems = new List<SyncSourceMenuItem>();
            foreach (int item in items)
            {
                SyncSourceMenuItem menuItem =
                    new SyncSourceMenuItem { DisplayName = item.ToString() };
                menuItems.Add(menuItem);
            }
            parent.SubItems = menuItems;
        }

        /// <summary>
        /// Both ends are inclusive: 1 and 4 yield 1, 2, 3, 4. A start above the stop yields
        /// nothing. Values are produced lazily, on each enumeration.
        /// </summary>
        private static IEnumerable<int> MakeRange(int startIndex, int stopIndex)
        {
            for (int index = startIndex; index <= stopIndex; index++)
            {
                yield return index;
            }
        }
    }
}
