/*
 * Tracks the currently selected path and mirrors it onto text displays. Initialise builds two
 * path-number displays and two regularity-label displays, hands both lists to a
 * SelectedPathFunction, and subscribes to the "Overview" layer's change event. A new
 * regularity/regular value reaches SelectedPathFunction.Input, which sends it to its own displays
 * and then pushes the regularity and regular into every child display. Load, Clear and the
 * layer-change check follow the same steps. The selection is saved and restored as a
 * MasterSelectedPathMemento through the project client, and a layer change that leaves the last
 * value unselectable resets every display to no path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    using Project = PRIRORA.ProjectLib.Project;
    /// <summary>
    /// A class to display the currently-selected Path.
    /// </summary>
    public class MasterSelectedPath : Singleton<MasterSelectedPath>
    {
        #region Public properties
        /// <summary>
        /// Static, so it can be read before any instance is initialised; it is the same identifier
        /// SelectedPathFunction passes to its base constructor.
        /// </summary>
        public static NetworkFunctionId FunctionId => _functionId;
        #endregion


        #region Public methods
        /// <summary>
        /// Initialises the Console Path Function.
        /// </summary>
        public void Initialise()
        {
            // The third argument is the text shown when there is no path. For a display number of
            // 7, the short display shows "7" and the long one "007". With no path they show "-"
            // and "---".
            _textualDisplays = new List<PathNumberDisplayFunction>
            {
                // Short format showing just the path number.
                new PathNumberDisplayFunction("MasterSelectedPathShortFormatRegular", "{0}", "-"),
                // Long format showing the path number padded to three digits.
                new PathNumberDisplayFunction("MasterSelectedPathLongFormatRegular", "{0:000}", "---")
            };

            // The bool picks the long label form, so the first monitor shows the short regularity
            // label and the second the long one.
            _regularityMonitors = new List<RegularityDisplayFunction>
            {
                new RegularityDisplayFunction("MasterSelectedPathShortFormatRegularity", false),
                new RegularityDisplayFunction("MasterSelectedPathLongFormatRegularity", true)
            };


            // Both lists must exist before this call, because SelectedPathFunction keeps these
            // list references and updates their items on every input, load and clear.
            _pathFunction = new SelectedPathFunction(_textualDisplays, _regularityMonitors);
            // If the layer is missing or is not an OverviewLayer, the as-cast yields null.
            _layerManager = Singleton<LayerManager>.Instance.GetLayer("Overview") as OverviewLayer;


            // From here on, every layer change runs RecheckMasterCue against the last displayed
            // path.
            _layerManager.OnLayerChanged += RecheckMasterCue;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The old and new layer numbers are not used. Only the last value sent by _pathFunction
        /// decides whether to reset.
        /// </summary>
        private void RecheckMasterCue(int oldLayer, int newLayer)
        {
            // This is null when nothing has been displayed yet or when the last value was some
            // other ValueEventArgs type. In either case the method returns without changing
            // anything.
            RegularityRegularValueEventArgs value = _pathFunction.LastDisplayedValue as RegularityRegularValueEventArgs;

            if (value == null || _layerManager == null)
            {
                return;
            }

            // if the old regular is no longer selectable
            if (_layerManager.IndexOfRegular(0, value.Regular, value.Regularity) == -1)
            {
                // out_noPath carries regularity None and regular 0. Each path-number display
                // therefore skips the map lookup and shows its no-path text, and each regularity
                // monitor shows the None label.
                _pathFunction.SendToDisplays(out_noPath);

                foreach (var pd in _textualDisplays)
                {
                    pd.SetPath(out_noPath.Regularity, out_noPath.Regular);
                }

                foreach (var pd in _regularityMonitors)
                {
                    pd.DisplayedRegularity = out_noPath.Regularity;
                }


            }

        }
        #endregion

        /// <summary>
        /// The function used to expose the functionality publicly.
        /// </summary>
        private sealed class SelectedPathFunction : AssignerFunction, IProjectItem
        {
            /// <summary>
            /// DataMajorVersion reports this value, and CheckValidDataVersion accepts any saved
            /// major version up to it.
            /// </summary>
            private const int s_projectMajorVersion = 1;
            private const int s_projectMinorVersion = 1;

            /// <summary>
            /// The base call uses the outer class's static _functionId with no default value.
            /// Project registration happens only when the project has a client; without one, this
            /// item is neither listed nor serialised.
            /// </summary>
            public SelectedPathFunction(List<PathNumberDisplayFunction> textualDisplays, List<RegularityDisplayFunction> regularityMonitors)
                : base(_functionId, DisplayAs.PathDisplay, null, InputValidity.OnOff, OutputValidity.OnOff, DisplayUnits.None, LedColourType.NoDisplay, true)
            {
                //Cache these values so we can use them in the Input method
                _textualDisplaysList = textualDisplays;
                // Input, Load and Clear all fan out to these two lists in the same order: first
                // the path-number displays, then the regularity monitors.
                _regularityMonitorsList = regularityMonitors;

                // Registration order matters: the item is added to the project before its memento
                // type is declared for LZ4 data-contract serialisation.
                if (Singleton<Project>.Instance.Client != null)
                {
                    // Register this item as a project item for this plugin
                    Singleton<Project>.Instance.Client.AddProjectItem(this, MementoSerializationScheme.NotSpecified);

                    // Register memento persistence so we can store the current path when saving off the current state
                    Singleton<Project>.Instance.Client.AddDataContractLz4Serialization(this, new List<Type>
                    {
                        typeof(MasterSelectedPathMemento)
                    });
                }
            }

            private readonly List<PathNumberDisplayFunction> _textualDisplaysList;
            private readonly List<RegularityDisplayFunction> _regularityMonitorsList;
            /// <summary>
            /// Set only by Input when a new value arrives. Cleared through ClearUnsavedDataFlag and
            /// reported by UnsavedData. Load and Clear leave it unchanged.
            /// </summary>
            private bool _dirtyDataFlag;

            /// <summary>
            /// One trace source shared by all instances. It is used only to warn when Load receives
            /// no memento.
            /// </summary>
            private static readonly SeverityTraceSource _trace = new SeverityTraceSource("MasterSelectedPath");

            /// <summary>
            /// Each value that passes the guard is sent to this function's displays and then to
            /// every child display, and marks the item as unsaved.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                // Any input that is not a regularity/regular pair becomes null here and is dropped
                // by the guard below.
                RegularityRegularValueEventArgs regVal = e as RegularityRegularValueEventArgs;

                // Handle invalid cue or repeats
                if (regVal == null || regVal.Equals(LastDisplayedValue))
                {
                    return;
                }

                SendToDisplays(regVal);

                // Set after the value has been displayed, so the next project save sees that the
                // selection has changed.
                _dirtyDataFlag = true;

                foreach (var pd in _textualDisplaysList)
                {
                    pd.SetPath(regVal.Regularity, regVal.Regular);
                }

                foreach (var pd in _regularityMonitorsList)
                {
                    pd.DisplayedRegularity = regVal.Regularity;
                }
            }

            // Begin 'IProjectItem' options...
            string IProjectItem.Name()
            {
                // FileName returns this same string, so the project item's name and file name are
                // always equal.
                return MasterSelectedPath.FunctionName;
            }

            string IProjectItem.FileName()
            {
                return ((IProjectItem)this).Name();
            }

            int IProjectItem.DataMajorVersion()
            {
                return s_projectMajorVersion;
            }

            int IProjectItem.DataMinorVersion()
            {
                return s_projectMinorVersion;
            }

            bool IProjectItem.UnsavedData()
            {
                return _dirtyDataFlag;
            }

            void IProjectItem.ClearUnsavedDataFlag()
            {
                _dirtyDataFlag = false;
            }

            /// <summary>
            /// Path is null when the last displayed value is not a RegularityRegularValueEventArgs;
            /// Load then returns without changing the displays. The unsaved flag is copied into the
            /// memento as it stands, not cleared.
            /// </summary>
            void IProjectItem.Save(out ProjectItemMemento memento)
            {
                var projectData = new MasterSelectedPathMemento
                {
                    Path = LastDisplayedValue as RegularityRegularValueEventArgs
                };
                var projectDataMetaData = (IProjectItem)this;
                memento = new ProjectItemMemento(
                    projectData,
                    projectDataMetaData.Name(),
                    projectDataMetaData.FileName(),
                    projectDataMetaData.DataMajorVersion(),
                    projectDataMetaData.DataMinorVersion(),
                    projectDataMetaData.UnsavedData());
            }

            /// <summary>
            /// The failure cases differ. A null memento only logs a warning. A memento holding no
            /// data throws NullReferenceException. Data of another type throws
            /// InvalidCastException. A saved null Path leaves the displays unchanged.
            /// </summary>
            void IProjectItem.Load(ProjectItemMemento memento)
            {
                if (memento == null)
                {
                    _trace.TraceEvent(TraceEventType.Warning, 0,
                        "No project data for project item {0}",
                        ((IProjectItem)this).Name());
                    return;
                }

                if (memento.Memento == null)
                {
                    throw new NullReferenceException("Memento is null.");
                }

                MasterSelectedPathMemento projectData = memento.Memento as MasterSelectedPathMemento;
                if (projectData == null)
                {
                    throw new InvalidCastException(
                        $"Memento is of type {memento.Memento.GetType()}, but expected {typeof(MasterSelectedPathMemento)}.");
                }

                if (projectData.Path == null)
                {
                    return;
                }

                // A saved path whose regularity counts as a slave regularity is not restored; it
                // is replaced by None with regular 0, so the displays show no path. Any other
                // saved path is displayed unchanged.
                RegularityRegularValueEventArgs sentItem = AssignerRegularityHelper.IsSlaveRegularity(projectData.Path.Regularity)
                    ? new RegularityRegularValueEventArgs(AssignerRegularity.None, 0)
                    : projectData.Path;

                SendToDisplays(sentItem);

                foreach (var pd in _textualDisplaysList)
                {
                    pd.SetPath(sentItem.Regularity, sentItem.Regular);
                }

                foreach (var pd in _regularityMonitorsList)
                {
                    pd.DisplayedRegularity = sentItem.Regularity;
                }
            }

            void IProjectItem.WaitForLoadCompletion()
            {
                // No actual blocking happening here
            }

            /// <summary>
            /// Resets everything to None/0, the same value a slave-regularity load produces. The
            /// unsaved flag is not changed.
            /// </summary>
            void IProjectItem.Clear()
            {
                RegularityRegularValueEventArgs sentItem = new RegularityRegularValueEventArgs(AssignerRegularity.None, 0);

                SendToDisplays(sentItem);

                foreach (var pd in _textualDisplaysList)
                {
                    pd.SetPath(sentItem.Regularity, sentItem.Regular);
                }

                foreach (var pd in _regularityMonitorsList)
                {
                    pd.DisplayedRegularity = sentItem.Regularity;
                }
            }

            void IProjectItem.SafeShutdown()
            {
                // No actual blocking happening here
            }

            void IProjectItem.WaitForSafeShutdownCompletion()
            {
                // No actual blocking happening here
            }

            /// <summary>
            /// With major version 1, saved data of major version 0 or 1 is accepted and version 2
            /// is rejected. The minor version is not checked.
            /// </summary>
            bool IProjectItem.CheckValidDataVersion(int majorVersion)
            {
                return majorVersion <= ((IProjectItem)this).DataMajorVersion();
            }
            // End 'IProjectItem' options...
        }

        /// <summary>
        /// An internal class allowing text-based displays to display the currently-selected path.
        /// </summary>
        private class PathNumberDisplayFunction : AssignerFunction
        {
            /// <summary>
            /// The base starts with the no-path text as its value, which matches the initial
            /// _currentIndex of -1. Subscribing to MapChanged lets the shown number follow changes
            /// to the path-number map.
            /// </summary>
            public PathNumberDisplayFunction(string name, string format, string noPathText) :
                             base(name, AssignerRegularity.Global, 0, 0, DisplayAs.RegularIndex, new TextValueEventArgs(noPathText),
                         InputValidity.None, OutputValidity.OnOff, DisplayUnits.None, LedColourType.NoDisplay, true)
            {
                _format = format;
                _noPathText = noPathText;

                PathNumMapViewer.TheViewer.MapChanged += UpdatePath;
            }

            /// <summary>
            /// Handle external inputs from Controllers and GPIO etc.
            /// </summary>
            /// <param name="e">Event name</param>
            protected override void Input(ValueEventArgs e)
            {
                // Don't support any inputs, as this is under control of the SelectedPathFunction object.
            }

            /// <summary>
            /// Stores the pair and recomputes the text. Nothing is sent if the resolved number is
            /// unchanged.
            /// </summary>
            public void SetPath(AssignerRegularity currentRegularity, int currentRegular)
            {
                _currentRegularity = currentRegularity;
                _currentRegular = currentRegular;
                UpdateDisplay();
            }

            /// <summary>
            /// Map changes for other regularities are ignored. Only a change to the regularity
            /// currently shown triggers a recompute.
            /// </summary>
            private void UpdatePath(object sender, AssignerRegularityEventArgs e)
            {
                if (e.Regularity == _currentRegularity)
                {
                    UpdateDisplay();
                }
            }

            /// <summary>
            /// The regularity None always resolves to -1. Any other regularity asks the viewer for
            /// its display number, and a result of -1 from the viewer also shows the no-path text.
            /// For example, with a display number of 12 and the format "{0:000}", the text sent is
            /// "012".
            /// </summary>
            private void UpdateDisplay()
            {
                int newIndex = -1;
                if (_currentRegularity != AssignerRegularity.None)
                {
                    newIndex = PathNumMapViewer.TheViewer.GetDisplayNumber(_currentRegularity, _currentRegular);
                }

                // Skipping equal indexes avoids resending the same text on repeated SetPath calls
                // or unrelated map updates.
                if (_currentIndex == newIndex)
                {
                    return;
                }

                _currentIndex = newIndex;
                SendToDisplays(_currentIndex != -1 ? new TextValueEventArgs(string.Format(_format, _currentIndex)) : new TextValueEventArgs(_noPathText));
            }

            private readonly string _format;
            private readonly string _noPathText;

            private AssignerRegularity _currentRegularity = AssignerRegularity.None;
            private int _currentRegular;
            /// <summary>
            /// Starts at -1, matching the no-path default. A first SetPath with None therefore
            /// sends nothing.
            /// </summary>
            private int _currentIndex = -1;
        }

        /// <summary>
        /// An internal class allowing text-based displays to display the regularisation of the current selected Path.
        /// </summary>
        private class RegularityDisplayFunction : AssignerFunction
        {
            /// <summary>
            /// The initial value is the None label, and _currentRegularity also starts as None, so
            /// setting None first sends nothing.
            /// </summary>
            public RegularityDisplayFunction(string name, bool longFormat) :
                             base(name, AssignerRegularity.Global, 0, 0, DisplayAs.RegularIndex, new TextValueEventArgs(AssignerRegularityHelper.Label(AssignerRegularity.None)),
                         InputValidity.None, OutputValidity.OnOff, DisplayUnits.None, LedColourType.NoDisplay, true)
            {
                _longRegularity = longFormat;
            }

            /// <summary>
            /// Handle external inputs from Controllers and GPIO etc.
            /// </summary>
            /// <param name="e">Event name</param>
            protected override void Input(ValueEventArgs e)
            {
                // Don't support any inputs, as this is under control of the SelectedPathFunction object.
            }

            /// <summary>
            /// Sets the regularity shown by the display component.
            /// </summary>
            public AssignerRegularity DisplayedRegularity
            {
                // Write-only. Text is sent only when the regularity actually changes, so repeated
                // assignments of the same value are silent.
                set
                {
                    if (_currentRegularity != value)
                    {
                        _currentRegularity = value;
                        UpdateDisplay();
                    }
                }
            }

            private void UpdateDisplay()
            {
                // The long or short form is fixed at construction by the longFormat flag.
                string text = _longRegularity
                    ? AssignerRegularityHelper.LongLabel(_currentRegularity)
                    : AssignerRegularityHelper.Label(_currentRegularity);

                SendToDisplays(new TextValueEventArgs(text));
            }

            readonly bool _longRegularity;

            AssignerRegularity _currentRegularity = AssignerRegularity.None;
        }

        /// <summary>
        /// The function exposing the currently-selected path.
        /// </summary>
        private SelectedPathFunction _pathFunction;

        /// <summary>
        /// The list of objects which handle the plugin display logic.
        /// </summary>
        private List<PathNumberDisplayFunction> _textualDisplays;

        /// <summary>
        /// The list of objects handling the regularity display logic.
        /// </summary>
        private List<RegularityDisplayFunction> _regularityMonitors;
        /// <summary>
        /// Null if Initialise has not run or the cast failed. RecheckMasterCue checks for this
        /// before using it.
        /// </summary>
        private OverviewLayer _layerManager;

        public const string FunctionName = "MasterSelectedPath";
        /// <summary>
        /// Built from FunctionName with Global regularity, regular 0 and index 0, located in the
        /// group collection. It is the identifier used by SelectedPathFunction.
        /// </summary>
        private static readonly NetworkFunctionId _functionId = new NetworkFunctionId(FunctionName, AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.GroupCollection);

        /// <summary>
        /// The value representing no selected path.
        /// </summary>
        private static readonly RegularityRegularValueEventArgs out_noPath = new RegularityRegularValueEventArgs(AssignerRegularity.None, 0);
    }



    /// <summary>
    /// A memento holding the selected path for persistence purposes.
    /// </summary>
    [DataContract]
    public class MasterSelectedPathMemento : ProjectMemento
    {
        /// <summary>
        /// The current Path represented by this memento, which is persisted via a DataMember.
        /// </summary>
        [DataMember]
        public RegularityRegularValueEventArgs Path { get; set; }
    }



}
