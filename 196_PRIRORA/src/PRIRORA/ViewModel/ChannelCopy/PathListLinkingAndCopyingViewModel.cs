/*
 * Backs a path-linking and channel-copy panel. It owns a tree of assigner control view models,
 * binds them to named assigner controls in LoadInScope, and turns fast-setup presses into server
 * requests or switch presses. Which controls exist depends on Options flags: the live family adds
 * stem level and full/dry bus-send selectors, and the broadcast family adds second dynamics, delay
 * and track-bus switches. When the source path's regularity changes, the labels are rebuilt and a
 * per-path-type map of crosspoint availability is recomputed; that map drives
 * BusFeedCopyIsAvailable, RegularityCanBusRouteToCopySource and
 * BusFeedCopySourceRegularitiesChanged. Four custom-value entries pair with the trim, fader,
 * aux-level and stem-level controls: each entry is re-prepared and reset to 0 when its control's
 * prepare args change, and each typed value is sent back through that control.
 */
using System;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework.Assigner;
using AttachedCommandBehavior;
using PRIRORA.DisplayUtils;
using System.Collections.Generic;
using PRIRORA.UIConfig;
using System.Linq;
using Options;

namespace PRIRORA.ViewModel.ChannelCopy
{
    /// <summary>
    /// Construction creates the children and wires them together; LoadInScope binds them to named
    /// assigner controls under the scope it is given.
    /// </summary>
    public class PathListLinkingAndCopyingViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Parameter values for FastLinkCommand. Out and In values send off or on to the matching
        /// In switch, Reset values press the matching Reset switch, and ToOff or ToZero values send
        /// a fixed absolute level through the matching real control.
        /// </summary>
        public enum FastLinkCommandParam
        {
            InputTrimToZero,
            InputTrimToSpecificValue,
            FaderGainToOff,
            FaderGainToZero,
            FaderGainToSpecificValue,
            PanLeft,
            PanRight,
            PanReset,
            EqOut,
            EqIn,
            EqReset,
            FiltersOut,
            FiltersIn,
            FiltersReset,
            CompOut,
            CompIn,
            CompReset,
            GateOut,
            GateIn,
            GateReset,
            Comp2Out,
            Comp2In,
            Comp2Reset,
            Gate2Out,
            Gate2In,
            Gate2Reset,
            DelayOut,
            DelayIn,
            DelayReset,
            StemSendsAllOut,
            StemSendsAllIn,
            StemSendsAllToOff,
            StemSendsAllToZero,
            StemSendsAllToSpecificValue,
            AuxSendsAllOut,
            AuxSendsAllIn,
            AuxSendsAllToOff,
            AuxSendsAllToZero,
            AuxSendsAllToSpecificValue,
            MastersAllOut,
            MastersAllIn,
            TrackBusAllOut,
            TrackBusAllIn
        }

        /// <summary>
        /// The setter calls Equals on this field, so the constructor sets it to string.Empty rather
        /// than leaving it null.
        /// </summary>
        private string _selectedPathTypeDisplayString;

        /// <summary>
        /// Absolute 0 sent by the "to zero" fast links. Input trim and the stem and aux send levels
        /// use it, as well as fader gain.
        /// </summary>
        private const double FaderUnityDb = 0;

        /// <summary>
        /// Backing field for FastSetupExpanded; it is only read and written through that property.
        /// </summary>
        private bool _fastSetupExpanded;
        /// <summary>
        /// Controls bound under the "PathLink." scope in LoadInScope.
        /// </summary>
        private readonly EnumAssignerControlViewModel<PathLinkMode> _pathLinkMode;
        private readonly EnumAssignerControlViewModel<PathSelectMode> _pathSelectMode;
        private readonly ChannelCopyParamsViewModel _channelCopyParameters;
        private readonly BusFeedCopyBatchParamsViewModel _busFeedCopyBatchParameters;
        private readonly RegularityRegularAssignerControlViewModel _sourcePathRegularity;
        private readonly LedSwitchAssignerControlViewModel _linkSuspend;

        /// <summary>
        /// Custom-value entries, one each for trim, fader, stem level and aux level. The handlers
        /// at the end of the class keep each entry in step with its real control in both
        /// directions.
        /// </summary>
        private readonly InputRealValueDisplayStringViewModel _inputTrimCustomValue;
        private readonly InputRealValueDisplayStringViewModel _faderGainCustomValue;
        private readonly InputRealValueDisplayStringViewModel _stemBusLevelCustomValue;
        private readonly InputRealValueDisplayStringViewModel _auxBusLevelCustomValue;

        /// <summary>
        /// Fast-setup controls. _comp2In, _comp2Reset, _gate2In, _gate2Reset, _delayIn, _delayReset
        /// and _trackBusInOut are assigned only when Options.Options.IsBroadcastFamily is true; the
        /// constructor creates the rest on every build.
        /// </summary>
        private readonly RealAssignerControlViewModel _inputTrim;
        private readonly RealAssignerControlViewModel _faderGain;
        private readonly RealAssignerControlViewModel _panLeftRight;
        private readonly LedSwitchAssignerControlViewModel _panReset;
        private readonly LedSwitchAssignerControlViewModel _eqIn;
        private readonly LedSwitchAssignerControlViewModel _eqReset;
        private readonly LedSwitchAssignerControlViewModel _filterIn;
        private readonly LedSwitchAssignerControlViewModel _filterReset;
        private readonly LedSwitchAssignerControlViewModel _compIn;
        private readonly LedSwitchAssignerControlViewModel _compReset;
        private readonly LedSwitchAssignerControlViewModel _gateIn;
        private readonly LedSwitchAssignerControlViewModel _gateReset;
        private readonly EffectiveRealAssignerControlViewModel _auxBusLevel;
        private readonly LedSwitchAssignerControlViewModel _auxBusInOut;
        private readonly LedSwitchAssignerControlViewModel _stemBusInOut;
        private readonly LedSwitchAssignerControlViewModel _masterBusInOut;
        private readonly EffectiveRealAssignerControlViewModel _stemBusLevel;
        private readonly LedSwitchAssignerControlViewModel _selectFullBusSends;
        private readonly LedSwitchAssignerControlViewModel _selectDryBusSends;
        private readonly LedSwitchAssignerControlViewModel _comp2In;
        private readonly LedSwitchAssignerControlViewModel _comp2Reset;
        private readonly LedSwitchAssignerControlViewModel _gate2In;
        private readonly LedSwitchAssignerControlViewModel _gate2Reset;
        private readonly LedSwitchAssignerControlViewModel _delayIn;
        private readonly LedSwitchAssignerControlViewModel _delayReset;
        private readonly LedSwitchAssignerControlViewModel _trackBusInOut;

        /// <summary>
        /// Assigned once, by SetupFastLinkCommand at the end of the constructor.
        /// </summary>
        private ICommand _fastLinkCommand;
        /// <summary>
        /// Maps each PathTypes entry to whether that type has crosspoint control to the current
        /// source regularity. It is null until the source regularity first changes and is replaced
        /// as a whole on each change.
        /// </summary>
        private Dictionary<AssignerRegularity, bool> _sourceRegularitiesBusFeedCopyIsAvailableFrom;

        /// <summary>
        /// Order matters here. Each control is assigned to its field inside the array passed to
        /// AddChildren, so it is registered with the container as it is created. The event hookups
        /// then reach the controls through the properties, which needs the fields filled first. The
        /// command is built last.
        /// </summary>
        public PathListLinkingAndCopyingViewModel()
        {
            // Must be non-null before any assignment through SelectedPathTypeDisplayString,
            // because the setter calls Equals on the current value.
            _selectedPathTypeDisplayString = string.Empty;

            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                _pathLinkMode = new EnumAssignerControlViewModel<PathLinkMode>(),
                _pathSelectMode = new EnumAssignerControlViewModel<PathSelectMode>(),
                _channelCopyParameters = new ChannelCopyParamsViewModel(),
                _busFeedCopyBatchParameters = new BusFeedCopyBatchParamsViewModel(),
                _sourcePathRegularity = new RegularityRegularAssignerControlViewModel(),
                _linkSuspend = new LedSwitchAssignerControlViewModel(),

                _inputTrim = new RealAssignerControlViewModel(),
                _faderGain = new RealAssignerControlViewModel(),
                _panLeftRight = new RealAssignerControlViewModel(),
                _panReset = new LedSwitchAssignerControlViewModel(),
                _eqIn = new LedSwitchAssignerControlViewModel(),
                _eqReset = new LedSwitchAssignerControlViewModel(),
                _filterIn = new LedSwitchAssignerControlViewModel(),
                _filterReset = new LedSwitchAssignerControlViewModel(),
                _compIn = new LedSwitchAssignerControlViewModel(),
                _compReset = new LedSwitchAssignerControlViewModel(),
                _gateIn = new LedSwitchAssignerControlViewModel(),
                _gateReset = new LedSwitchAssignerControlViewModel(),
                _auxBusInOut = new LedSwitchAssignerControlViewModel(),
                _auxBusLevel = new EffectiveRealAssignerControlViewModel(),
                _stemBusInOut = new LedSwitchAssignerControlViewModel(),
                _stemBusLevel = new EffectiveRealAssignerControlViewModel(),
                _masterBusInOut = new LedSwitchAssignerControlViewModel(),

                _inputTrimCustomValue = new InputRealValueDisplayStringViewModel(true),
                _faderGainCustomValue = new InputRealValueDisplayStringViewModel(true),
                _stemBusLevelCustomValue = new InputRealValueDisplayStringViewModel(true),
                _auxBusLevelCustomValue = new InputRealValueDisplayStringViewModel(true),

                _selectFullBusSends = new LedSwitchAssignerControlViewModel(),
                _selectDryBusSends = new LedSwitchAssignerControlViewModel()
            });

            // On live-family builds, the stem level control, its custom value and the full/dry
            // bus-send selectors are created here and added as children.
            if (Options.Options.IsLiveFamily)
            {
                AddChildren(new PRIRORA.UIFramework.ViewModel[]
                {
                    _stemBusLevel = new EffectiveRealAssignerControlViewModel(),
                    _stemBusLevelCustomValue = new InputRealValueDisplayStringViewModel(true),
                    _selectFullBusSends = new LedSwitchAssignerControlViewModel(),
                    _selectDryBusSends = new LedSwitchAssignerControlViewModel()
                });
            }
            // Only broadcast-family builds get the second compressor and gate, the delay and the
            // track-bus switches. On other builds these fields are never assigned.
            if (Options.Options.IsBroadcastFamily)
            {
                AddChildren(new PRIRORA.UIFramework.ViewModel[]
                {
                    _comp2In = new LedSwitchAssignerControlViewModel(),
                    _comp2Reset = new LedSwitchAssignerControlViewModel(),
                    _gate2In = new LedSwitchAssignerControlViewModel(),
                    _gate2Reset = new LedSwitchAssignerControlViewModel(),
                    _delayIn = new LedSwitchAssignerControlViewModel(),
                    _delayReset = new LedSwitchAssignerControlViewModel(),
                    _trackBusInOut = new LedSwitchAssignerControlViewModel()
                });
            }

            // A regularity change rebuilds the path-type label and the availability map. A change
            // of the regular value only refreshes SelectedSourcePathDisplayString.
            SourcePath.RegularityValueChanged += SelectedSourcePathChanged;
            SourcePath.RegularValueChanged += SelectedSourcePathRegularChanged;
            // Each real control and its custom entry are linked both ways: prepare-arg changes
            // flow from the control to the entry, and values typed into the entry flow back to the
            // control.
            InputTrim.LastRealPrepareArgsChanged += InputTrimLastRealPrepareArgsChanged;
            InputTrimCustomValue.RealValueChanged += InputTrimCustomValueOnRealValueChanged;
            FaderGain.LastRealPrepareArgsChanged += FaderGainLastRealPrepareArgsChanged;
            FaderGainCustomValue.RealValueChanged += FaderGainCustomValueOnRealValueChanged;
            ((RealAssignerControlViewModel)_auxBusLevel).LastRealPrepareArgsChanged += AuxBusLevelLastRealPrepareArgsChanged;
            // The aux level subscription above goes through the RealAssignerControlViewModel view
            // of the effective-real control, as do every other aux and stem level call in this
            // class.
            AuxBusLevelCustomValue.RealValueChanged += AuxBusLevelCustomValueOnRealValueChanged;
            // Stem level is wired only on live-family builds, the same builds on which LoadInScope
            // binds a stem gain.
            if (Options.Options.IsLiveFamily)
            {
                ((RealAssignerControlViewModel)_stemBusLevel).LastRealPrepareArgsChanged += StemBusLevelLastRealPrepareArgsChanged;
                StemBusLevelCustomValue.RealValueChanged += StemBusLevelCustomValueOnRealValueChanged;
            }

            // Runs last, after every control that the command dispatches to has been assigned.
            SetupFastLinkCommand();
        }

        /// <summary>
        /// Candidate bus-route source types for bus-feed copy. The list is evaluated once, when the
        /// class's statics initialize, so the Options flags must already be settled then. Dry types
        /// are dropped unless HasDryPaths is set. Track bus, mix-minus and bus-send grouping
        /// entries are appended only when their flags are on. The entries are distinct, which
        /// ToDictionary in SelectedSourcePathChanged requires.
        /// </summary>
        private static readonly AssignerRegularity[] PathTypes = new[]
        {
            AssignerRegularity.Inputs,
            AssignerRegularity.Grids,
            AssignerRegularity.MixesStereo,
            AssignerRegularity.MixesMultiMono,
            AssignerRegularity.MixesLCR,
            AssignerRegularity.MixesLCRS,
            AssignerRegularity.MixesQuad,
            AssignerRegularity.MixesSurround
        }
        .Where(type => Options.Options.HasDryPaths || !AssignerRegularityHelper.IsDry(type))
        .Concat(Options.Options.HasTrackBusPaths ? new[] { AssignerRegularity.BusTrack } : new AssignerRegularity[0])
        .Concat(Options.Options.HasMixMinusPaths ? new[] { AssignerRegularity.MixMinus } : new AssignerRegularity[0])
        .Concat(Options.Options.HasBusSendGainGrouping ? new[] { AssignerRegularity.QMixsBusSends } : new AssignerRegularity[0])
        .ToArray();

        #region Properties

        /// <summary>
        /// Plain get/set over the backing field; setting it raises no PropertyChanged.
        /// </summary>
        public bool FastSetupExpanded
        {
            get { return _fastSetupExpanded; }
            set { _fastSetupExpanded = value; }
        }

        /// <summary>
        /// The getters below return the readonly fields. The constructor's wiring, LoadInScope and
        /// the command all reach the controls through these properties.
        /// </summary>
        public EnumAssignerControlViewModel<PathLinkMode> LinkMode { get { return _pathLinkMode; } }
        public EnumAssignerControlViewModel<PathSelectMode> SelectMode { get { return _pathSelectMode; } }

        public ChannelCopyParamsViewModel ChannelCopy { get { return _channelCopyParameters; } }
        public BusFeedCopyBatchParamsViewModel BusFeedCopy { get { return _busFeedCopyBatchParameters; } }
        public RegularityRegularAssignerControlViewModel SourcePath { get { return _sourcePathRegularity; } }
        public LedSwitchAssignerControlViewModel SuspendLink { get { return _linkSuspend; } }

        public InputRealValueDisplayStringViewModel InputTrimCustomValue { get { return _inputTrimCustomValue; } }
        public InputRealValueDisplayStringViewModel FaderGainCustomValue { get { return _faderGainCustomValue; } }
        public InputRealValueDisplayStringViewModel StemBusLevelCustomValue { get { return _stemBusLevelCustomValue; } }
        public InputRealValueDisplayStringViewModel AuxBusLevelCustomValue { get { return _auxBusLevelCustomValue; } }


        public RealAssignerControlViewModel InputTrim { get { return _inputTrim; } }
        public RealAssignerControlViewModel FaderGain { get { return _faderGain; } }
        public RealAssignerControlViewModel PanLeftRight { get { return _panLeftRight; } }
        public LedSwitchAssignerControlViewModel PanReset { get { return _panReset; } }
        public LedSwitchAssignerControlViewModel EqIn { get { return _eqIn; } }
        public LedSwitchAssignerControlViewModel EqReset { get { return _eqReset; } }
        public LedSwitchAssignerControlViewModel FilterIn { get { return _filterIn; } }
        public LedSwitchAssignerControlViewModel FilterReset { get { return _filterReset; } }
        public LedSwitchAssignerControlViewModel CompIn { get { return _compIn; } }
        public LedSwitchAssignerControlViewModel CompReset { get { return _compReset; } }
        public LedSwitchAssignerControlViewModel GateIn { get { return _gateIn; } }
        public LedSwitchAssignerControlViewModel GateReset { get { return _gateReset; } }
        public EffectiveRealAssignerControlViewModel AuxBusLevel { get { return _auxBusLevel; } }
        public LedSwitchAssignerControlViewModel AuxBusInOut { get { return _auxBusInOut; } }
        public LedSwitchAssignerControlViewModel StemBusInOut { get { return _stemBusInOut; } }
        public LedSwitchAssignerControlViewModel MasterBusInOut { get { return _masterBusInOut; } }
        public EffectiveRealAssignerControlViewModel StemBusLevel { get { return _stemBusLevel; } }
        public LedSwitchAssignerControlViewModel SelectFullBusSends { get { return _selectFullBusSends; } }
        public LedSwitchAssignerControlViewModel SelectDryBusSends { get { return _selectDryBusSends; } }
        public LedSwitchAssignerControlViewModel Comp2In { get { return _comp2In; } }
        public LedSwitchAssignerControlViewModel Comp2Reset { get { return _comp2Reset; } }
        public LedSwitchAssignerControlViewModel Gate2In { get { return _gate2In; } }
        public LedSwitchAssignerControlViewModel Gate2Reset { get { return _gate2Reset; } }
        public LedSwitchAssignerControlViewModel DelayIn { get { return _delayIn; } }
        public LedSwitchAssignerControlViewModel DelayReset { get { return _delayReset; } }
        public LedSwitchAssignerControlViewModel TrackBusInOut { get { return _trackBusInOut; } }

        /// <summary>
        /// Only SetupFastLinkCommand assigns it, through the private setter.
        /// </summary>
        public ICommand FastLinkCommand
        {
            get { return _fastLinkCommand; }
            private set { _fastLinkCommand = value; }
        }

        /// <summary>
        /// An equal value returns early, so bindings see PropertyChanged only on a real change.
        /// </summary>
        public string SelectedPathTypeDisplayString
        {
            get { return _selectedPathTypeDisplayString; }
            set
            {
                if (_selectedPathTypeDisplayString.Equals(value))
                    return;

                _selectedPathTypeDisplayString = value;
                OnPropertyChanged("SelectedPathTypeDisplayString");
            }
        }

        /// <summary>
        /// Built on every read from the source regularity's full display name, a space and the
        /// mapped display number; for example, a name X with number 3 reads as "X 3". Nothing is
        /// cached, so the two source-path handlers raise the change notification.
        /// </summary>
        public string SelectedSourcePathDisplayString
        {
            get { return AssignerRegularityNamesHelper.FullDisplayName(SourcePath.RegularityValue) + " " + SourcePath.MappedDisplayNumber; }
        }

        /// <summary>
        /// False before the first regularity change, while the map is still null. After that it is
        /// true as soon as any one path type can route to the source.
        /// </summary>
        public bool BusFeedCopyIsAvailable
        {
            get
            {
                return _sourceRegularitiesBusFeedCopyIsAvailableFrom != null
                    && _sourceRegularitiesBusFeedCopyIsAvailableFrom.Values.Any(available => available);
            }
        }

        /// <summary>
        /// True only when the map exists, contains the type and holds true for it. Types that were
        /// filtered out of PathTypes, such as dry types without HasDryPaths, always give false.
        /// </summary>
        public bool RegularityCanBusRouteToCopySource(AssignerRegularity busRouteSourceRegularity)
        {
            return _sourceRegularitiesBusFeedCopyIsAvailableFrom != null
                && _sourceRegularitiesBusFeedCopyIsAvailableFrom.ContainsKey(busRouteSourceRegularity)
                && _sourceRegularitiesBusFeedCopyIsAvailableFrom[busRouteSourceRegularity];
        }

        #endregion

        /// <summary>
        /// Runs on each regularity change of the source path, including a change to None.
        /// </summary>
        private void SelectedSourcePathChanged(object sender, EventArgs e)
        {
            var pathTypeStr = string.Empty;
            // With None, the label stays empty.
            if (SourcePath.RegularityValue != AssignerRegularity.None)
            {
                pathTypeStr = AssignerRegularityNamesHelper.ShorterFullDisplayName(SourcePath.RegularityValue);

                // Pluralizes the shorter display name: a name ending in "Aux" or "Minus" gets
                // "es", and any other name gets "s". For example, a name ending "Minus" becomes
                // "...Minuses".
                if (pathTypeStr.EndsWith("Aux") || pathTypeStr.EndsWith("Minus"))
                    pathTypeStr += "es";
                else
                    pathTypeStr += "s";
            }
            // Assigned through the property, so PropertyChanged fires only if the label text
            // actually changed.
            SelectedPathTypeDisplayString = pathTypeStr;

            // The map is rebuilt from scratch rather than updated, so every path type is evaluated
            // again against the new source regularity.
            _sourceRegularitiesBusFeedCopyIsAvailableFrom = PathTypes.ToDictionary(busRoutePath => busRoutePath, CanBusRoutePathBasedCopyFromSource);

            // Both properties read state that was replaced just above, so they are notified only
            // after the new map is in place.
            OnPropertyChanged("BusFeedCopyIsAvailable");
            OnPropertyChanged("SelectedSourcePathDisplayString");

            // External listeners are told last, once the map and the properties agree.
            OnBusFeedCopySourceRegularitiesChanged();
        }

        /// <summary>
        /// The regular value only affects the number in the full source name, so the label and the
        /// availability map are left as they are.
        /// </summary>
        private void SelectedSourcePathRegularChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("SelectedSourcePathDisplayString");
        }

        /// <summary>
        /// Each BuildAssignerControls call binds each control to a name under the scope extended by
        /// a prefix. Names such as "AllRouteIn" repeat across calls, and the bus-specific prefixes
        /// keep them apart. SuspendLink is bound under the name "LinkSuspend".
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            Extensions.BuildAssignerControls(assignerScope.Extend("PathLink."), new Dictionary<IBuildsAssignerControl, string>
            {
                { LinkMode, "LinkMode" },
                { SelectMode, "SelectMode" },
                { ChannelCopy, "ChannelCopy" },
                { BusFeedCopy, "BusFeedCopy" },
                { SourcePath, "SourcePath" },
                { SuspendLink, "LinkSuspend" }
            });

            // Path processing controls that every build binds.
            Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetup."), new Dictionary<IBuildsAssignerControl, string>
            {
                { InputTrim, "InputTrim" },
                { FaderGain, "FaderGain" },
                { PanLeftRight, "PanLeftRight" },
                { PanReset, "PanReset" },
                { EqIn, "EqIn" },
                { EqReset, "EqReset" },
                { FilterIn, "FilterIn" },
                { FilterReset, "FilterReset" },
                { CompIn, "CompIn" },
                { CompReset, "CompReset" },
                { GateIn, "GateIn" },
                { GateReset, "GateReset" }
            });

            // Aux sends: one in/out switch and one gain for all routes.
            Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetupBusAux."), new Dictionary<IBuildsAssignerControl, string>
            {
               { AuxBusInOut, "AllRouteIn" },
               { AuxBusLevel, "AllRouteGain" }
            });

            // Master bus: in/out only, with no level control.
            Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetupBusMaster."), new Dictionary<IBuildsAssignerControl, string>
            {
               { MasterBusInOut, "AllRouteIn" }
            });

            // The live family adds the full/dry send selectors and the stem in/out switch with its
            // gain.
            if (Options.Options.IsLiveFamily)
            {
                Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetup."), new Dictionary<IBuildsAssignerControl, string>
                {
                   { SelectFullBusSends, "SelectFastSetupFullBus" },
                   { SelectDryBusSends, "SelectFastSetupDryBus" }
                });

                Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetupBusStem."), new Dictionary<IBuildsAssignerControl, string>
                {
                   { StemBusInOut, "AllRouteIn" },
                   { StemBusLevel, "AllRouteGain" }
                });
            }

            // The broadcast family adds the second dynamics and delay switches, a stem in/out
            // switch without a gain, and a track-bus in/out switch.
            if (Options.Options.IsBroadcastFamily)
            {
                Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetup."), new Dictionary<IBuildsAssignerControl, string>
                {
                    { Comp2In, "Comp2In" },
                    { Comp2Reset, "Comp2Reset" },
                    { Gate2In, "Gate2In" },
                    { Gate2Reset, "Gate2Reset" },
                    { DelayIn, "DelayIn" },
                    { DelayReset, "DelayReset" }
                });

                Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetupBusStem."), new Dictionary<IBuildsAssignerControl, string>
                {
                   { StemBusInOut, "AllRouteIn" }
                });

                Extensions.BuildAssignerControls(assignerScope.Extend("PathLinkFastSetupBusTrack."), new Dictionary<IBuildsAssignerControl, string>
                {
                   { TrackBusInOut, "AllRouteIn" }
                });
            }
        }

        /// <summary>
        /// Raised after the availability map has been rebuilt for a new source regularity, so
        /// handlers can query RegularityCanBusRouteToCopySource straight away.
        /// </summary>
        public event EventHandler BusFeedCopySourceRegularitiesChanged;
        private void OnBusFeedCopySourceRegularitiesChanged()
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave it null.
            var handler = BusFeedCopySourceRegularitiesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void SetupFastLinkCommand()
        {
            FastLinkCommand = new SimpleCommand
            {
                ExecuteDelegate = p =>
                {
                    // Acts only on a boxed FastLinkCommandParam. Any other parameter, including
                    // null or a string, does nothing.
                    if (!(p is FastLinkCommandParam))
                        return;

                    var lPar = (FastLinkCommandParam)p;
                    switch (lPar)
                    {
                        // Input trim to zero reuses FaderUnityDb, so it also sends an absolute 0.
                        case FastLinkCommandParam.InputTrimToZero:
                            InputTrim.RequestSetInServer(FaderUnityDb, RealValueLinkingMode.Absolute);
                            break;
                        // -10000 is sent as an absolute value; the stem and aux "to off" cases
                        // send the same number.
                        case FastLinkCommandParam.FaderGainToOff:
                            FaderGain.RequestSetInServer(-10000, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.FaderGainToZero:
                            FaderGain.RequestSetInServer(FaderUnityDb, RealValueLinkingMode.Absolute);
                            break;
                        // -1 and 1 are sent as absolute pan values for the two sides.
                        case FastLinkCommandParam.PanLeft:
                            PanLeftRight.RequestSetInServer(-1, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.PanRight:
                            PanLeftRight.RequestSetInServer(1, RealValueLinkingMode.Absolute);
                            break;
                        // Reset cases call SendPress on the reset switch instead of sending on or
                        // off.
                        case FastLinkCommandParam.PanReset:
                            PanReset.SendPress();
                            break;
                        // Out and In both act on the same In switch: Out sends off and In sends
                        // on.
                        case FastLinkCommandParam.EqOut:
                            EqIn.SendOff();
                            break;
                        case FastLinkCommandParam.EqIn:
                            EqIn.SendOn();
                            break;
                        case FastLinkCommandParam.EqReset:
                            EqReset.SendPress();
                            break;
                        case FastLinkCommandParam.FiltersOut:
                            FilterIn.SendOff();
                            break;
                        case FastLinkCommandParam.FiltersIn:
                            FilterIn.SendOn();
                            break;
                        case FastLinkCommandParam.FiltersReset:
                            FilterReset.SendPress();
                            break;
                        case FastLinkCommandParam.CompOut:
                            CompIn.SendOff();
                            break;
                        case FastLinkCommandParam.CompIn:
                            CompIn.SendOn();
                            break;
                        case FastLinkCommandParam.CompReset:
                            CompReset.SendPress();
                            break;
                        case FastLinkCommandParam.GateOut:
                            GateIn.SendOff();
                            break;
                        case FastLinkCommandParam.GateIn:
                            GateIn.SendOn();
                            break;
                        case FastLinkCommandParam.GateReset:
                            GateReset.SendPress();
                            break;
                        // The Comp2, Gate2 and Delay cases use controls that are created only for
                        // the broadcast family.
                        case FastLinkCommandParam.Comp2Out:
                            Comp2In.SendOff();
                            break;
                        case FastLinkCommandParam.Comp2In:
                            Comp2In.SendOn();
                            break;
                        case FastLinkCommandParam.Comp2Reset:
                            Comp2Reset.SendPress();
                            break;
                        case FastLinkCommandParam.Gate2Out:
                            Gate2In.SendOff();
                            break;
                        case FastLinkCommandParam.Gate2In:
                            Gate2In.SendOn();
                            break;
                        case FastLinkCommandParam.Gate2Reset:
                            Gate2Reset.SendPress();
                            break;
                        case FastLinkCommandParam.DelayOut:
                            DelayIn.SendOff();
                            break;
                        case FastLinkCommandParam.DelayIn:
                            DelayIn.SendOn();
                            break;
                        case FastLinkCommandParam.DelayReset:
                            DelayReset.SendPress();
                            break;
                        // Stem in/out uses the stem switch, which every build creates.
                        case FastLinkCommandParam.StemSendsAllOut:
                            StemBusInOut.SendOff();
                            break;
                        case FastLinkCommandParam.StemSendsAllIn:
                            StemBusInOut.SendOn();
                            break;
                        // Level cases go through the RealAssignerControlViewModel view of the
                        // effective-real control to call RequestSetInServer.
                        case FastLinkCommandParam.StemSendsAllToOff:
                            ((RealAssignerControlViewModel)StemBusLevel).RequestSetInServer(-10000, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.StemSendsAllToZero:
                            ((RealAssignerControlViewModel)StemBusLevel).RequestSetInServer(FaderUnityDb, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.AuxSendsAllOut:
                            AuxBusInOut.SendOff();
                            break;
                        case FastLinkCommandParam.AuxSendsAllIn:
                            AuxBusInOut.SendOn();
                            break;
                        case FastLinkCommandParam.AuxSendsAllToOff:
                            ((RealAssignerControlViewModel)AuxBusLevel).RequestSetInServer(-10000, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.AuxSendsAllToZero:
                            ((RealAssignerControlViewModel)AuxBusLevel).RequestSetInServer(FaderUnityDb, RealValueLinkingMode.Absolute);
                            break;
                        case FastLinkCommandParam.MastersAllOut:
                            MasterBusInOut.SendOff();
                            break;
                        case FastLinkCommandParam.MastersAllIn:
                            MasterBusInOut.SendOn();
                            break;
                        // The track-bus switch is created only for the broadcast family.
                        case FastLinkCommandParam.TrackBusAllOut:
                            TrackBusInOut.SendOff();
                            break;
                        case FastLinkCommandParam.TrackBusAllIn:
                            TrackBusInOut.SendOn();
                            break;
                    }
                }
            };
        }

        /// <summary>
        /// Sends the typed trim with the entry's own LinkingMode, rather than forcing Absolute as
        /// the fast-link cases do.
        /// </summary>
        private void InputTrimCustomValueOnRealValueChanged(object sender, EventArgs e)
        {
            InputTrim.RequestSetInServer(InputTrimCustomValue.RealValue, InputTrimCustomValue.LinkingMode);
        }

        /// <summary>
        /// Each time the trim control's prepare args change, the entry takes them over and its
        /// value is reset to 0, so an earlier typed value is not carried across.
        /// </summary>
        private void InputTrimLastRealPrepareArgsChanged(object sender, EventArgs e)
        {
            InputTrimCustomValue.SetPrepare(InputTrim.LastRealPrepareArgs);
            InputTrimCustomValue.SetInitialValue(new RealValueEventArgs(0));
        }

        /// <summary>
        /// Same forwarding as for trim, through the fader gain control.
        /// </summary>
        private void FaderGainCustomValueOnRealValueChanged(object sender, EventArgs e)
        {
            FaderGain.RequestSetInServer(FaderGainCustomValue.RealValue, FaderGainCustomValue.LinkingMode);
        }

        /// <summary>
        /// Keeps the fader entry prepared like the fader control and resets it to 0.
        /// </summary>
        private void FaderGainLastRealPrepareArgsChanged(object sender, EventArgs e)
        {
            FaderGainCustomValue.SetPrepare(FaderGain.LastRealPrepareArgs);
            FaderGainCustomValue.SetInitialValue(new RealValueEventArgs(0));
        }

        /// <summary>
        /// Aux send level entry: the typed value goes to the server through the aux level control
        /// with the entry's linking mode.
        /// </summary>
        private void AuxBusLevelCustomValueOnRealValueChanged(object sender, EventArgs e)
        {
            ((RealAssignerControlViewModel)AuxBusLevel).RequestSetInServer(AuxBusLevelCustomValue.RealValue, AuxBusLevelCustomValue.LinkingMode);
        }

        /// <summary>
        /// The aux entry takes the aux level control's prepare args and restarts at 0.
        /// </summary>
        private void AuxBusLevelLastRealPrepareArgsChanged(object sender, EventArgs e)
        {
            AuxBusLevelCustomValue.SetPrepare(((RealAssignerControlViewModel)AuxBusLevel).LastRealPrepareArgs);
            AuxBusLevelCustomValue.SetInitialValue(new RealValueEventArgs(0));
        }

        /// <summary>
        /// Stem send level entry, wired only on live-family builds: the typed value is forwarded
        /// with its linking mode.
        /// </summary>
        private void StemBusLevelCustomValueOnRealValueChanged(object sender, EventArgs e)
        {
            ((RealAssignerControlViewModel)StemBusLevel).RequestSetInServer(StemBusLevelCustomValue.RealValue, StemBusLevelCustomValue.LinkingMode);
        }

        /// <summary>
        /// The stem entry takes the stem level control's prepare args and restarts at 0.
        /// </summary>
        private void StemBusLevelLastRealPrepareArgsChanged(object sender, EventArgs e)
        {
            StemBusLevelCustomValue.SetPrepare(((RealAssignerControlViewModel)StemBusLevel).LastRealPrepareArgs);
            StemBusLevelCustomValue.SetInitialValue(new RealValueEventArgs(0));
        }

        /// <summary>
        /// Asks PathRegularityConfig whether the given bus-route type has crosspoint control to the
        /// current source regularity. It is called once for each PathTypes entry while the map is
        /// rebuilt.
        /// </summary>
        private bool CanBusRoutePathBasedCopyFromSource(AssignerRegularity busRoutePath)
        {
            return PathRegularityConfig.HasCrosspointControlToBusRegularity(busRoutePath, SourcePath.RegularityValue);
        }
    }
}
