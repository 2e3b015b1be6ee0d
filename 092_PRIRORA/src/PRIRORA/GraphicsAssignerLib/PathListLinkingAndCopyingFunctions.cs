/*
 * Turns a path list of switches into a copy tool with one source path and a list of destination
 * paths. It is driven by a link mode (Disabled, LayerMetadata, SourcePath, BusFeedCopy) and a
 * one-shot select mode, whose functions call ClearDisabled and ModeChangeIndicated. Presses passed
 * on by the base class arrive through RequestAddPath and RequestRemovePath, which keep
 * SelectedPathId and m_selectedPathIds up to date and recolour switches. Copy requests from the
 * ChannelCopy and BusFeedCopy functions turn that source and destination set into commands sent
 * through event controls assigned to network functions. Other controls feed cached state back in:
 * the master selected path, the layers on screen and the suspend link state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.ProjectLib;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PathNumMapViewer = PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer;

namespace PRIRORA.GraphicsAssignerLib
{
    using Project = PRIRORA.ProjectLib.Project;
    /// <summary>
    /// Path list switch functions with linking and copying modes.
    /// 
    /// A source path is selected first, further paths are collected as destinations, and channel settings or bus feeds
    /// are copied from the source path to them. Paths can also be collected from the banks and layers shown on screen.
    /// </summary>
    public class PathListLinkingAndCopyingFunctions : PathListSwitchFunctions
    {
        /// <summary>
        /// Function to handle the user interface for channel copying.
        /// </summary>
        private class ChannelCopyFunction : AssignerFunction
        {
            /// <summary>
            /// Callback given the requested sections; the constructor passes CopyChannels.
            /// </summary>
            private readonly Action<IEnumerable<AutoSection>> m_action;

            public ChannelCopyFunction(FunctionId functionId, Action<IEnumerable<AutoSection>> action)
                :
                base(functionId, DisplayAs.IntegerIncrementer, null, InputValidity.Fixed, OutputValidity.NumberNoRange, DisplayUnits.NoUnits, LedColourType.LedOff, true)
            {
                m_action = action;
            }

            /// <summary>
            /// Acts only on ChannelCopyParamsValueEventArgs; any other value type, or a missing
            /// callback, is ignored without error.
            /// </summary>
            protected override void Input(ValueEventArgs value)
            {
                var args = value as ChannelCopyParamsValueEventArgs;
                if (args != null && m_action != null)
                {
                    m_action(args.AutoSections);
                }
            }
        }

        /// <summary>
        /// Function to handle the user interface for bus feed copying.
        /// </summary>
        private class BusFeedCopyFunction : AssignerFunction
        {
            /// <summary>
            /// Callback given the requested bus regularities; the constructor passes CopyBusFeeds.
            /// </summary>
            private readonly Action<IEnumerable<AssignerRegularity>> m_action;

            public BusFeedCopyFunction(FunctionId functionId, Action<IEnumerable<AssignerRegularity>> action)
                :
                base(functionId, DisplayAs.IntegerIncrementer, null, InputValidity.Fixed, OutputValidity.NumberNoRange, DisplayUnits.NoUnits, LedColourType.LedOff, true)
            {
                m_action = action;
            }

            /// <summary>
            /// Acts only on BusFeedCopyBatchParamsValueEventArgs; any other value type, or a
            /// missing callback, is ignored.
            /// </summary>
            protected override void Input(ValueEventArgs value)
            {
                var args = value as BusFeedCopyBatchParamsValueEventArgs;
                if (args != null && m_action != null)
                {
                    m_action(args.AssignerRegularities);
                }
            }
        }

        /// <summary>
        /// In LayerMetadata mode the source switch gets this colour and the other switches get
        /// LayerMetadataColour.
        /// </summary>
        private const LedColourType SelectedLayerMetadataColour = LedColourType.Magenta;
        private const LedColourType LayerMetadataColour = LedColourType.Green;
        /// <summary>
        /// In SourcePath and BusFeedCopy modes the source switch gets this colour and the other
        /// switches get CopyColour.
        /// </summary>
        private const LedColourType SelectedCopyColour = LedColourType.Yellow;
        private const LedColourType CopyColour = LedColourType.Orange;

        /// <summary>
        /// Number of AssignBankToScreen controls made by the constructor; screens are numbered from
        /// 1, so the loop covers 1 to ScreenCount.
        /// </summary>
        private const int ScreenCount = 1;

        /// <summary>
        /// Modes in which the base class path list is driven: prepare and update data are forwarded
        /// to it, and adds and removes reach base.RequestAddPath and base.RequestRemovePath.
        /// </summary>
        private static readonly HashSet<PathLinkMode> ChannelCopyModes = new HashSet<PathLinkMode>() { PathLinkMode.SourcePath, PathLinkMode.BusFeedCopy };
        /// <summary>
        /// Modes whose switch LEDs are set in ShowModeLeds from m_selectedPathIds, not by the base
        /// class.
        /// </summary>
        private static readonly HashSet<PathLinkMode> FlushForEachModes = new HashSet<PathLinkMode>() { PathLinkMode.LayerMetadata };
        /// <summary>
        /// Modes that, when entered from Disabled, take the last master selected path as the
        /// starting source.
        /// </summary>
        private static readonly HashSet<PathLinkMode> JustMetadataModes = new HashSet<PathLinkMode>() { PathLinkMode.LayerMetadata };
        /// <summary>
        /// Modes in which a change of source is also pushed to the master selected path control;
        /// together they cover every mode except Disabled.
        /// </summary>
        private static readonly HashSet<PathLinkMode> RegularityChangedFlushModes = new HashSet<PathLinkMode>() { PathLinkMode.LayerMetadata, PathLinkMode.SourcePath, PathLinkMode.BusFeedCopy };
        /// <summary>
        /// Modes in which clearing the source is also pushed to the master selected path; in
        /// LayerMetadata only a source that is set gets sent.
        /// </summary>
        private static readonly HashSet<PathLinkMode> UpdateAllChannelsModes = new HashSet<PathLinkMode>() { PathLinkMode.SourcePath, PathLinkMode.BusFeedCopy };

        /// <summary>
        /// Marker for no source path. RequestRemovePath relies on LastOrDefault of an empty list
        /// giving this same default value.
        /// </summary>
        private static readonly PathListValueEventArgs.PathId NoSource = default(PathListValueEventArgs.PathId);

        private PathLinkMode m_pathLinkMode;
        /// <summary>
        /// Setting a different mode updates the mode function's displays; setting the current mode
        /// sends nothing.
        /// </summary>
        private PathLinkMode PathLinkMode
        {
            get => m_pathLinkMode;
            set
            {
                if (m_pathLinkMode != value)
                {
                    m_pathLinkMode = value;
                    m_pathListModeFunction?.SendEnumValueToDisplays(m_pathLinkMode);
                }
            }
        }

        private PathSelectMode m_pathSelectMode;
        /// <summary>
        /// Setting a different select mode updates the select function's displays; setting the
        /// current one sends nothing.
        /// </summary>
        private PathSelectMode PathSelectMode
        {
            get => m_pathSelectMode;
            set
            {
                if (m_pathSelectMode != value)
                {
                    m_pathSelectMode = value;
                    m_pathListSelectFunction?.SendEnumValueToDisplays(m_pathSelectMode);
                }
            }
        }

        /// <summary>
        /// When true, the next added path becomes the new source and the old source moves into the
        /// destinations. RequestRemovePath sets it when the source is removed while destinations
        /// remain. ClearDisabled and an emptied destination list clear it, and CopyFromSource holds
        /// it false while it adds paths.
        /// </summary>
        private bool m_useAllChannels;

        private PathListValueEventArgs.PathId m_selectedPathId = NoSource;
        /// <summary>
        /// On a change the new source is shown on the source path displays and, outside Disabled,
        /// sent to the master selected path control, except that a cleared source is not sent in
        /// LayerMetadata. Setting the current value does nothing.
        /// </summary>
        private PathListValueEventArgs.PathId SelectedPathId
        {
            get => m_selectedPathId;
            set
            {
                if (!m_selectedPathId.Equals(value))
                {
                    m_selectedPathId = value;
                    var regularityRegular = new RegularityRegularValueEventArgs(m_selectedPathId.Regularity, m_selectedPathId.Regular);
                    m_sourcePathFunction?.SendToDisplays(regularityRegular);
                    if (RegularityChangedFlushModes.Contains(m_pathLinkMode))
                    {
                        if (!m_selectedPathId.Equals(NoSource) || UpdateAllChannelsModes.Contains(m_pathLinkMode))
                        {
                            m_selectedPathControl?.Send(regularityRegular);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Id of the function that displays the current source path.
        /// </summary>
        public FunctionId SourcePathFunctionId => m_sourcePathFunction.Id;

        // my operating mode
        private readonly List<PathListValueEventArgs.PathId> m_selectedPathIds;
        /// <summary>
        /// Last prepare data from the path list control. PrepareSwitchesFromControl forwards it
        /// only while a channel copy mode is active, so ClearDisabled replays it when such a mode
        /// is entered.
        /// </summary>
        private PrepareEventArgs m_prepareData;
        /// <summary>
        /// Select mode function; each choice goes to ModeChangeIndicated.
        /// </summary>
        private readonly EventEnumAssignerFunction<PathSelectMode> m_pathListSelectFunction;
        /// <summary>
        /// Link mode function; each choice goes to ClearDisabled.
        /// </summary>
        private readonly EventEnumAssignerFunction<PathLinkMode> m_pathListModeFunction;

        // my channel copy and bus feed copy and sourcepath and layer metadata assigns
        private readonly EventAssignerControl m_selectedPathControl;
        /// <summary>
        /// Sends channel copy batch commands to the ChannelCopyFunc network function.
        /// </summary>
        private readonly EventAssignerControl m_channelCopyControl;
        /// <summary>
        /// Sends one bus feed copy command per destination and bus to the BusFeedCopyFunc network
        /// function.
        /// </summary>
        private readonly EventAssignerControl m_busFeedCopyControl;
        /// <summary>
        /// Receives the layers on screen from LayerManager.Metadata for the layer and rank
        /// selections.
        /// </summary>
        private readonly EventAssignerControl m_layerMetadataControl;

        // my channel copy and bus feed copy and sourcepath assigns
        private readonly EventAssignerControl m_suspendLinkControl;

        // my path list assigns
        private readonly ChannelCopyFunction m_channelCopyFunction;
        private readonly BusFeedCopyFunction m_busFeedCopyFunction;
        private readonly SelectedRegularityRegularFunction m_sourcePathFunction;

        // suspend function
        private readonly EventTriggerSwitchAssignerFunction m_suspendLinkFunctionStrip;

        // last path reported by the master selected path
        private RegularityRegularValueEventArgs m_masterSelectedPath;

        // layer metadata control data
        private List<LayerMetadata> m_activeScreenLayers;

        // banks on screen
        private readonly Dictionary<EventAssignerControl, LayerPositionValueEventArgs> m_bankOnScreenControlArgs;

        /// <summary>
        /// All functions and controls share the LocalConsole regularity with zero indexes, and
        /// function names are built from switchFunctionName. The controls are assigned here so that
        /// their display events start filling the caches. The suspend control starts on NoFunction
        /// until AssignToSuspendLinkFunction is called.
        /// </summary>
        public PathListLinkingAndCopyingFunctions(NetworkFunctionId linkingPathListFunctionId, string switchFunctionName, IEnumerable<AssignerRegularity> supportedRegularities, ControlId linkingPathListControlId = null)
            : base(linkingPathListFunctionId, switchFunctionName, supportedRegularities, linkingPathListControlId)
        {
            // The field already holds NoSource, so this set changes nothing and sends nothing
            // while the controls are still unassigned.
            SelectedPathId = NoSource;

            // my operating mode
            m_selectedPathIds = new List<PathListValueEventArgs.PathId>();
            const int regularity = (int)AssignerRegularity.LocalConsole;
            // Starts at Disabled, so no path is collected until a mode is chosen.
            m_pathListModeFunction = new EventEnumAssignerFunction<PathLinkMode>(switchFunctionName + ".Mode", (AssignerRegularity)regularity, 0, 0, PathLinkMode.Disabled, ClearDisabled);
            m_pathListSelectFunction = new EventEnumAssignerFunction<PathSelectMode>(switchFunctionName + ".Select", (AssignerRegularity)regularity, 0, 0, PathSelectMode.Nothing, ModeChangeIndicated);

            // my path list assigns
            m_channelCopyFunction = new ChannelCopyFunction(new FunctionId(switchFunctionName + ".ChannelCopy", (AssignerRegularity)regularity, 0, 0), CopyChannels);
            m_busFeedCopyFunction = new BusFeedCopyFunction(new FunctionId(switchFunctionName + ".BusFeedCopy", (AssignerRegularity)regularity, 0, 0), CopyBusFeeds);
            m_sourcePathFunction = new SelectedRegularityRegularFunction(switchFunctionName + ".SourcePath", (AssignerRegularity)regularity, 0, 0);
            m_sourcePathFunction.SetInputValidity(InputValidity.Valid, true);

            // my suspend button
            m_suspendLinkFunctionStrip = new EventTriggerSwitchAssignerFunction(switchFunctionName + ".SuspendLink", (AssignerRegularity)regularity, 0, 0, new[] { "Susp", "Suspend Link" }, SuspendLinkCommand, null, null, LedStatus.Off, LedColourType.LedOff);
            m_suspendLinkFunctionStrip.SetInputValidity(InputValidity.Valid, true);
            m_suspendLinkFunctionStrip.SetOutputValidity(OutputValidity.NumberNoRange, true);

            // The two copy functions are on the network server, while the layer metadata function
            // is on the network client.
            var channelCopyFunctionId = new NetworkFunctionId("ChannelCopyFunc", (AssignerRegularity)regularity, 0, 0, AssignerFunctionLocation.AssignerToNetworkServer);
            var busFeedCopyFunctionId = new NetworkFunctionId("BusFeedCopyFunc", (AssignerRegularity)regularity, 0, 0, AssignerFunctionLocation.AssignerToNetworkServer);
            var layerMetadataFunctionId = new NetworkFunctionId("LayerManager.Metadata", (AssignerRegularity)regularity, 0, 0, AssignerFunctionLocation.AssignerToNetworkClient);

            // my channel copy and bus feed copy and sourcepath and layer metadata assigns
            m_selectedPathControl = new EventAssignerControl("PathList.SelectedPathCtrl", (AssignerRegularity)regularity, 0, 0);
            // Master selected path displays are cached in m_masterSelectedPath.
            m_selectedPathControl.DisplayChanged += SelectedPathControlDisplayChanged;
            m_channelCopyControl = new EventAssignerControl("PathList.ChannelCopyCtrl", (AssignerRegularity)regularity, 0, 0);
            m_busFeedCopyControl = new EventAssignerControl("PathList.BusFeedCopyCtrl", (AssignerRegularity)regularity, 0, 0);
            m_layerMetadataControl = new EventAssignerControl("PathList.LayerMetadataCtrl", (AssignerRegularity)regularity, 0, 0);
            m_layerMetadataControl.DisplayChanged += LayerMetadataDisplayChanged;

            // my channel copy and bus feed copy and sourcepath assigns
            m_suspendLinkControl = new EventAssignerControl("PathList.SuspendLinkCtrl", (AssignerRegularity)regularity, 0, 0);
            // The suspend control's prepare state and display values are mirrored onto the strip
            // function.
            m_suspendLinkControl.PrepareChanged += SuspendLinkState;
            m_suspendLinkControl.DisplayChanged += SuspendLinkChanged;

            AssignerLib.Assigner.TheAssigner.AssignById(m_selectedPathControl, MasterSelectedPath.FunctionId, MasterSelectedPath.FunctionId.Location);
            AssignerLib.Assigner.TheAssigner.AssignById(m_channelCopyControl, channelCopyFunctionId, channelCopyFunctionId.Location);
            AssignerLib.Assigner.TheAssigner.AssignById(m_busFeedCopyControl, busFeedCopyFunctionId, busFeedCopyFunctionId.Location);
            AssignerLib.Assigner.TheAssigner.AssignById(m_layerMetadataControl, layerMetadataFunctionId, layerMetadataFunctionId.Location);
            AssignerLib.Assigner.TheAssigner.Assign(m_suspendLinkControl, AssignerLib.Assigner.TheAssigner.NoFunction);

            // banks on screen
            m_bankOnScreenControlArgs = new Dictionary<EventAssignerControl, LayerPositionValueEventArgs>();
            for (var screen = 1; screen <= ScreenCount; screen++)
            {
                var id = new NetworkFunctionId("AssignBankToScreen", AssignerRegularity.Project, 0, screen, AssignerFunctionLocation.AssignerToNetworkClient);
                var control = new EventAssignerControl("PathList.AssignBankToScreenCtrl", (AssignerRegularity)regularity, 0, screen);
                // Starts with no bank position; BankOnScreenControlDisplayChanged fills it in.
                m_bankOnScreenControlArgs.Add(control, null);
                control.DisplayChanged += BankOnScreenControlDisplayChanged;
                AssignerLib.Assigner.TheAssigner.AssignById(control, id, id.Location);
            }

            // On disconnect the link mode is forced to Disabled, which clears the source and the
            // destinations.
            Singleton<Project>.Instance.Client.CommandModeChanged += (x, y) =>
            {
                if (y.NewMode == CommandMode.Disconnected) // mainly used to flip the operating mode to disabled when it disconnects.
                {
                    ClearDisabled(PathLinkMode.Disabled);
                }
            };
        }

        private void SuspendLinkChanged(object sender, ValueEventArgs e)
        {
            m_suspendLinkFunctionStrip.SendToDisplays(e);
        }

        /// <summary>
        /// Copies the assigned function's input and output validity and its base colour to the
        /// strip, so the strip shows the state of the function it presses.
        /// </summary>
        private void SuspendLinkState(object sender, PrepareEventArgs e)
        {
            m_suspendLinkFunctionStrip.SetInputValidity(e.InputValid, true);
            m_suspendLinkFunctionStrip.SetOutputValidity(e.OutputValid, true);
            m_suspendLinkFunctionStrip.SetBaseColour(e.BaseColour, true);
        }

        /// <summary>
        /// Points the suspend control at a network function; before this call it is assigned to
        /// NoFunction.
        /// </summary>
        public void AssignToSuspendLinkFunction(NetworkFunctionId suspendFunctionId)
        {
            AssignerLib.Assigner.TheAssigner.AssignById(m_suspendLinkControl, suspendFunctionId, suspendFunctionId.Location);
        }

        /// <summary>
        /// Sends the press through the control, so the effect depends on the function assigned by
        /// AssignToSuspendLinkFunction.
        /// </summary>
        private void SuspendLinkCommand()
        {
            m_suspendLinkControl.Send(SwitchValueEventArgs.Press);
        }

        /// <summary>
        /// Caches the latest master selected path; ClearDisabled uses it to seed the source when
        /// LayerMetadata is entered from Disabled.
        /// </summary>
        private void SelectedPathControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (sender is EventAssignerControl)
            {
                if (e is RegularityRegularValueEventArgs regularityRegularValueEventArgs)
                {
                    m_masterSelectedPath = regularityRegularValueEventArgs;
                }
            }
        }

        /// <summary>
        /// Stores the latest bank position for each screen control; values of other types are
        /// ignored.
        /// </summary>
        private void BankOnScreenControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (sender is EventAssignerControl control)
            {
                if (e is LayerPositionValueEventArgs layerPositionValueEventArgs)
                {
                    m_bankOnScreenControlArgs[control] = layerPositionValueEventArgs;
                }
            }
        }

        /// <summary>
        /// Copies the metadata into a new list read by CopyLayerMetadata and CopyRank; until one
        /// arrives, both return without adding anything.
        /// </summary>
        private void LayerMetadataDisplayChanged(object sender, ValueEventArgs e)
        {
            var layerMetadataValueEventArgs = e as LayerMetadataValueEventArgs;
            if (layerMetadataValueEventArgs != null)
            {
                m_activeScreenLayers = new List<LayerMetadata>(layerMetadataValueEventArgs.Metdata);
            }
        }

        /// <summary>
        /// Choosing the current select mode again, or any mode while Disabled, resets it to
        /// Nothing. Folding clears the source and destinations. Any other mode is kept pending:
        /// CopyFromSource runs it at once if a source exists, otherwise it waits until
        /// UnregisterSwitch sets a source.
        /// </summary>
        private void ModeChangeIndicated(PathSelectMode mode)
        {
            if (PathSelectMode == mode || PathLinkMode == PathLinkMode.Disabled)
            {
                PathSelectMode = PathSelectMode.Nothing;
            }
            else if (mode == PathSelectMode.Folding)
            {
                ClearModeSelection();
                PathSelectMode = PathSelectMode.Nothing;
            }
            else
            {
                PathSelectMode = mode;
            }

            CopyFromSource();
        }

        /// <summary>
        /// Handles each link mode choice; choosing the current mode does nothing. The path list
        /// control gets the destinations followed by the source in channel copy modes and an empty
        /// list otherwise. Switches are then recoloured for the new mode and the LEDs refreshed.
        /// </summary>
        private void ClearDisabled(PathLinkMode mode)
        {
            if (mode == PathLinkMode)
            {
                return;
            }
            var lastMode = PathLinkMode;
            // SourcePath and BusFeedCopy need quick links in the options; for example, choosing
            // BusFeedCopy without them gives Disabled, which then clears the selection below.
            PathLinkMode = ChannelCopyModes.Contains(mode) && !Options.Options.HasFunctionQuickLinks ? PathLinkMode.Disabled : mode;
            if (ChannelCopyModes.Contains(PathLinkMode))
            {
                // linking modes get the list of selected path ids and the source path.
                var commandArgs = new ActionPathListValueEventArgs(ActionPathListValueEventArgs.ValueAction.None, m_selectedPathIds.Concat(new[] { SelectedPathId }));
                m_pathListControl.Send(commandArgs);
            }
            else
            {
                var commandArgs = new ActionPathListValueEventArgs(ActionPathListValueEventArgs.ValueAction.None, new List<PathListValueEventArgs.PathId>());
                m_pathListControl.Send(commandArgs);
            }
            m_useAllChannels = false;
            switch (PathLinkMode)
            {
                case PathLinkMode.Disabled: ClearModeSelection(); break;
                case PathLinkMode.LayerMetadata:
                    SetSwitchColour(LayerMetadataColour);
                    SetSwitchColour(SelectedLayerMetadataColour, SelectedPathId);
                    break;
                case PathLinkMode.SourcePath:
                case PathLinkMode.BusFeedCopy:
                    // Prepare data was not forwarded outside channel copy modes, so the cached
                    // copy brings the base switches up to date.
                    if (m_prepareData != null)
                    {
                        base.PrepareSwitchesFromControl(m_prepareData);
                    }
                    SetSwitchColour(CopyColour);
                    SetSwitchColour(SelectedCopyColour, SelectedPathId);
                    break;
            }
            // Only on the move from Disabled into LayerMetadata: the master selected path goes to
            // RequestAddPath, which makes it the source when none is set.
            if (lastMode == PathLinkMode.Disabled && m_masterSelectedPath != null && JustMetadataModes.Contains(PathLinkMode))
            {
                RequestAddPath(m_masterSelectedPath.Regularity, m_masterSelectedPath.Regular);
            }
            ShowModeLeds();
        }

        /// <summary>
        /// Runs the pending select mode once against the current source. The mode is reset to
        /// Nothing first, so the nested CopyFromSource called when an add sets a new source finds
        /// nothing to do. m_useAllChannels is held false during the copy so that each path is added
        /// as a destination instead of replacing the source, then restored.
        /// </summary>
        private void CopyFromSource()
        {
            if(SelectedPathId.Regularity == AssignerRegularity.None) return;
            var lastSelectMode = PathSelectMode;
            PathSelectMode = PathSelectMode.Nothing;
            var lastUseAllChannelsFromBank = m_useAllChannels;
            m_useAllChannels = false;
            switch (lastSelectMode)
            {
                case PathSelectMode.Bank:
                    CopyBank();
                    break;
                case PathSelectMode.LayerMetadata:
                    CopyLayerMetadata();
                    break;
                case PathSelectMode.Rank:
                    CopyRank();
                    break;
            }
            m_useAllChannels = lastUseAllChannelsFromBank;
        }

        /// <summary>
        /// Adds each regular the viewer shows for the source's regularity; RequestAddPath skips the
        /// source and paths already listed.
        /// </summary>
        private void CopyBank()
        {
            var viewer = PathNumMapViewer.TheViewer;
            foreach (var regular in viewer.GetVisibleRegulars(SelectedPathId.Regularity))
            {
                RequestAddPath(SelectedPathId.Regularity, regular);
            }
        }

        /// <summary>
        /// Takes the on-tile banks of every active layer, keeps regulars of the source's
        /// regularity, drops repeats and adds each one.
        /// </summary>
        private void CopyLayerMetadata()
        {
            if(m_activeScreenLayers == null) return;
            var paths = m_activeScreenLayers.SelectMany(layer => layer.Banks.Where(bank => bank.BankOnTile).SelectMany(bank => bank.Regulars));
            foreach (var path in paths.Where(IsMatchingSelectedRegularity).Distinct())
            {
                RequestAddPath(path.Regularity, path.Regular);
            }
        }

        /// <summary>
        /// Differs from CopyLayerMetadata: it takes every bank of each on-tile layer, whereas that
        /// method takes the on-tile banks of any layer.
        /// </summary>
        private void CopyRank()
        {
            if (m_activeScreenLayers == null) return;
            var paths = m_activeScreenLayers.Where(layer => layer.LayerOnTile).SelectMany(layer => layer.Banks.SelectMany(bank => bank.Regulars));
            foreach (var path in paths.Where(IsMatchingSelectedRegularity).Distinct())
            {
                RequestAddPath(path.Regularity, path.Regular);
            }
        }

        /// <summary>
        /// Needs a source and a non-empty filter. Destinations must have a regularity and be bus
        /// routing destinations. Each bus in the filter that has crosspoint control to a
        /// destination's regularity gives one command; for example, 2 destinations and 3 matching
        /// buses send 6 commands.
        /// </summary>
        private void CopyBusFeeds(IEnumerable<AssignerRegularity> filter)
        {
            if(SelectedPathId.Regularity == AssignerRegularity.None) return;
            // Repeated buses in the request are sent only once per destination.
            var distinctFilter = filter.Distinct().ToArray();
            if (distinctFilter.Length == 0) return;
            var destinations = m_selectedPathIds.Where(pathId => pathId.Regularity != AssignerRegularity.None && PathRegularityConfig.IsBusRoutingDest(pathId.Regularity));
            foreach (var destination in destinations)
            {
                foreach (var busRegularity in distinctFilter.Where(bus => PathRegularityConfig.HasCrosspointControlToBusRegularity(bus, destination.Regularity)))
                {
                    m_busFeedCopyControl.Send(new BusFeedCopyCmdValueEventArgs(busRegularity, SelectedPathId.Regularity, SelectedPathId.Regular, destination.Regularity, destination.Regular));
                }
            }
        }

        /// <summary>
        /// Needs a source and at least one section after repeats are removed. Unlike CopyBusFeeds,
        /// it sends a single batch command with all destinations and does not filter them by
        /// regularity.
        /// </summary>
        private void CopyChannels(IEnumerable<AutoSection> autoSections)
        {
            if (SelectedPathId.Regularity == AssignerRegularity.None) return;
            var sectionsToUse = autoSections.Distinct().ToList();
            if (sectionsToUse.Count == 0) return;
            var sourcePath = new RegularityRegularValueEventArgs(SelectedPathId.Regularity, SelectedPathId.Regular);
            var destinationPaths = m_selectedPathIds.Select(selectedPathId => new RegularityRegularValueEventArgs(selectedPathId.Regularity, selectedPathId.Regular)).ToList();
            var args = new ChannelCopyParamsValueEventArgs(sectionsToUse);
            m_channelCopyControl.Send(new ChannelCopyBatchCmdAssignerArgs(sourcePath, destinationPaths, args));
        }

        /// <summary>
        /// Adds a path as the source or as a destination. For example, in SourcePath with no
        /// source, pressing A makes A the source, then B and C give destinations [B, C]. Pressing A
        /// again changes nothing, because the source is never its own destination and duplicates
        /// are skipped.
        /// </summary>
        protected override void RequestAddPath(AssignerRegularity regularity, int regular)
        {
            // The && terms bind first: Disabled refuses every path, and SourcePath or BusFeedCopy
            // with a source set refuses paths of any other regularity.
            if (PathLinkMode == PathLinkMode.Disabled || (PathLinkMode == PathLinkMode.SourcePath || PathLinkMode == PathLinkMode.BusFeedCopy) && SelectedPathId.Regularity != AssignerRegularity.None && regularity != SelectedPathId.Regularity)
            {
                return;
            }
            // Slave regularities are never collected.
            if (AssignerRegularityHelper.IsSlaveRegularity(regularity))
            {
                return;
            }

            var pathId = new PathListValueEventArgs.PathId(regularity, regular);
            // With no source, or after the source was removed while destinations remained, the new
            // path becomes the source; an existing source is first moved into the destinations.
            if (m_useAllChannels || SelectedPathId.Regularity == AssignerRegularity.None)
            {
                if (SelectedPathId.Regularity != AssignerRegularity.None)
                {
                    m_selectedPathIds.Add(SelectedPathId);
                }

                UnregisterSwitch(pathId);
            }
            else if (!m_selectedPathIds.Contains(pathId))
            {
                if (!SelectedPathId.Equals(pathId))
                {
                    m_selectedPathIds.Add(pathId);
                }
            }

            // The base switch list is only updated in channel copy modes; in LayerMetadata,
            // ShowModeLeds sets the LEDs.
            if (ChannelCopyModes.Contains(PathLinkMode))
            {
                base.RequestAddPath(regularity, regular);
            }

            ShowModeLeds();
        }

        /// <summary>
        /// Ignored while Disabled. Removing a destination just drops it, and m_useAllChannels is
        /// cleared once none remain.
        /// </summary>
        protected override void RequestRemovePath(AssignerRegularity regularity, int regular)
        {
            if (PathLinkMode == PathLinkMode.Disabled)
            {
                return;
            }
            if (SelectedPathId.Regularity == regularity && SelectedPathId.Regular == regular)
            {
                // Removing the source promotes the last destination, or clears the source when the
                // list is empty, since LastOrDefault then gives NoSource. Example: source A with
                // [B, C]; removing A makes C the source, leaves [B] and sets m_useAllChannels, so
                // adding D next makes D the source and gives [B, C].
                UnregisterSwitch(m_selectedPathIds.LastOrDefault());
                m_selectedPathIds.Remove(SelectedPathId);
                m_useAllChannels = m_selectedPathIds.Count > 0;
            }
            else
            {
                m_selectedPathIds.Remove(new PathListValueEventArgs.PathId(regularity, regular));
                if (0 == m_selectedPathIds.Count)
                {
                    m_useAllChannels = false;
                }
            }
            if (ChannelCopyModes.Contains(PathLinkMode))
            {
                base.RequestRemovePath(regularity, regular);
            }

            ShowModeLeds();
        }

        /// <summary>
        /// Feedback from the path list control reaches the base switches only in channel copy
        /// modes; LayerMetadata LEDs come from ShowModeLeds.
        /// </summary>
        protected override void UpdateSwitchesFromControl(IEnumerable<PathListValueEventArgs.PathId> activePathIds)
        {
            if (ChannelCopyModes.Contains(PathLinkMode))
            {
                base.UpdateSwitchesFromControl(activePathIds);
            }
        }

        /// <summary>
        /// Always caches the data so ClearDisabled can replay it later, but forwards it only in
        /// channel copy modes.
        /// </summary>
        protected override void PrepareSwitchesFromControl(PrepareEventArgs prepareData)
        {
            m_prepareData = prepareData;
            if (ChannelCopyModes.Contains(PathLinkMode))
            {
                base.PrepareSwitchesFromControl(prepareData);
            }
        }

        /// <summary>
        /// Recolours the old source with the mode's plain colour, sets the new source, which
        /// updates displays, runs any pending select mode, then gives the new source the selected
        /// colour. In Disabled no colours change.
        /// </summary>
        private void UnregisterSwitch(PathListValueEventArgs.PathId newSourceChannel)
        {
            if (PathLinkMode == PathLinkMode.LayerMetadata)
            {
                SetSwitchColour(LayerMetadataColour, SelectedPathId);
            }
            else if (PathLinkMode == PathLinkMode.SourcePath ||
                     PathLinkMode == PathLinkMode.BusFeedCopy)
            {
                SetSwitchColour(CopyColour, SelectedPathId);
            }

            SelectedPathId = newSourceChannel;

            CopyFromSource();

            if (PathLinkMode == PathLinkMode.LayerMetadata)
            {
                SetSwitchColour(SelectedLayerMetadataColour, SelectedPathId);
            }
            else if (PathLinkMode == PathLinkMode.SourcePath ||
                     PathLinkMode == PathLinkMode.BusFeedCopy)
            {
                SetSwitchColour(SelectedCopyColour, SelectedPathId);
            }
        }

        /// <summary>
        /// Clears the destinations first so that the pending select copy, run while the source is
        /// cleared, starts from an empty list. It then sends an empty list to the path list control
        /// and refreshes the LEDs.
        /// </summary>
        private void ClearModeSelection()
        {
            m_selectedPathIds.Clear();
            UnregisterSwitch(NoSource);
            var commandArgs = new ActionPathListValueEventArgs(ActionPathListValueEventArgs.ValueAction.None, new List<PathListValueEventArgs.PathId>());
            m_pathListControl.Send(commandArgs);
            ShowModeLeds();
        }

        /// <summary>
        /// Disabled turns every switch off. In LayerMetadata the base switches are set straight
        /// from the destinations, calling the base method to bypass this class's mode check, and
        /// the source switch is lit. Other modes are left to the base class.
        /// </summary>
        private void ShowModeLeds()
        {
            if (PathLinkMode == PathLinkMode.Disabled)
            {
                SetSwitchState(false);
            }
            else
            {
                if (FlushForEachModes.Contains(PathLinkMode))
                {
                    base.UpdateSwitchesFromControl(m_selectedPathIds);
                    // The source's switch may not exist, so a missing one is skipped.
                    SwitchFunctionForPath(SelectedPathId)?.SetSwitchState(true);
                }
            }
        }

        /// <summary>
        /// Keeps only on-screen paths of the same regularity as the current source.
        /// </summary>
        private bool IsMatchingSelectedRegularity(RegularAndRegularity channel) => channel.Regularity == SelectedPathId.Regularity;
    }
}
