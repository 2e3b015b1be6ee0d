/*
 * Assembles a large options view model from many child view models, each created once in the
 * constructor, registered as a child through AddChildren and exposed through a getter for binding.
 * One child, the offline I/O indication, exists only when the global option flag is set. A
 * setup-option selector is kept private and surfaced as an integer index. That index's change
 * notification is forwarded from the selector's own CurrentValueChanged event. When loaded into an
 * assigner scope, all scoped children are loaded first, and then four of this container's controls
 * are built in that scope under fixed names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl;
using PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig;
using PRIRORA.UI.FFTOverlay;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    /// <summary>
    /// Children get an assigner scope only when LoadInScope is called; the constructor binds
    /// nothing to a scope.
    /// </summary>
    public sealed class OptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// All fields but allSelectablePathsMenuList are readonly and are assigned inside the
        /// constructor's AddChildren arguments; only offlineIoIndication can remain null after
        /// construction.
        /// </summary>
        private readonly DateAndTimeViewModel dateAndTime;
        private readonly TileSetupViewModel tileSetup;
        private readonly ChannelViewOptionsViewModel channelViewOptions;
        private readonly BrightnessViewModel brightness;
        private readonly HibernationTimesViewModel hibernationTimes;
        private readonly FollowSetupViewModel followSetup;
        private readonly QuerySetupViewModel querySetup;
        private readonly ExternalScreenGroupBoxViewModel overviewScreen;
        private readonly MouseAndTouchGroupBoxViewModel mouseAndTouch;
        private readonly MeterBallisticsViewModel meterBallistics;
        private readonly MeterSourcesViewModel meterSources;
        private readonly LoudnessMeterGlobalViewModel loudnessMeterGlobal;
        /// <summary>
        /// Stays null unless global::Options.Options.HasOfflineIoIndication was true when this
        /// object was constructed.
        /// </summary>
        private readonly OfflineIoIndicationViewModel offlineIoIndication;
        private readonly PanFolddownsViewModel panFolddown;
        private readonly MeterColourBreakViewModel meterColourBreak;
        private readonly ClockingSetupViewModel clockingSetup;
        private readonly ClockSetupViewModel systemClockSetup;
        private readonly ValueDisplayStringViewModel operatingLevel;
        private readonly FaderViewModel fader;
        private readonly SoloSetupViewModel soloSetup;
        private readonly ConnectivityViewModel connectivity;
        private readonly AutoMixSetupViewModel autoMixSetup;
        private readonly VcaSetupViewModel vcaSetup;
        private readonly ChannelNameOptionsViewModel channelNameOptions;
        private readonly ExternalCommsViewModel externalCommsSetup;
        private readonly MonitoringViewModel monitoring;
        private readonly StringAssignerControlViewModel keyboardInputLanguageCulture;
        private readonly RehearseModeSetupViewModel rehearseModeSetup;
        private readonly SampleRateSetupViewModel sampleRateSetup;
        private readonly ModelSetupViewModel modelSetup;
        private readonly FrameRateSetupViewModel frameRateSetup;
        private readonly SoftKeysViewModel softKeys;
        private readonly ProductionAutomationSetupViewModel productionAutomationSetup;
        /// <summary>
        /// Not readonly because the constructor, and any outside caller, assign it through the
        /// public AllSelectablePathsMenuList setter.
        /// </summary>
        private SelectablePathsMenuViewModel allSelectablePathsMenuList;
        private readonly DawControlViewModel dawControlSetup;
        private readonly ConsoleNameViewModel consoleNameSetup;
        private readonly QuickControlOptionsViewModel quickControlOptions;
        private readonly LedAssignerControlViewModel meterBridgeConnectedAndSubscribed;
        private readonly DynamicAutomationSetupViewModel dynAutoSetup;
        private readonly SurfaceToEngineConfigViewModel surfaceToEngine;
        private readonly FftOverlayGlobalSettingsViewModel fftOverlayGlobalSettings;
        private readonly FaderCallAssignmentViewModel faderCallAssignment;
        /// <summary>
        /// No property exposes this control directly. Bindings see it as the integer
        /// SelectedSetupOptionIndex, and the assigner scope sees it under the name
        /// "SelectedSetupOption".
        /// </summary>
        private readonly EnumValueAssignerControlViewModel selectedSetupOption;

        public OptionsViewModel()
        {
            // Each field is assigned within the argument list, so all fields are set by the time
            // AddChildren runs, and the children are passed in the order written here. The paths
            // menu gets only the layerable path regularities for which IsSlaveRegularity() returns
            // false. That selection is copied to an array once here, so later changes to the
            // config's sequence do not reach the menu.
            AddChildren(
                dateAndTime = new DateAndTimeViewModel(),
                tileSetup = new TileSetupViewModel(),
                channelViewOptions = new ChannelViewOptionsViewModel(),
                brightness = new BrightnessViewModel(),
                hibernationTimes = new HibernationTimesViewModel(),
                followSetup = new FollowSetupViewModel(),
                querySetup = new QuerySetupViewModel(),
                overviewScreen = new ExternalScreenGroupBoxViewModel(),
                mouseAndTouch = new MouseAndTouchGroupBoxViewModel(),
                meterBallistics = new MeterBallisticsViewModel(),
                meterSources = new MeterSourcesViewModel(),
                loudnessMeterGlobal = new LoudnessMeterGlobalViewModel(),
                panFolddown = new PanFolddownsViewModel(),
                meterColourBreak = new MeterColourBreakViewModel(),
                clockingSetup = new ClockingSetupViewModel(),
                systemClockSetup = new ClockSetupViewModel(),
                operatingLevel = new ValueDisplayStringViewModel(),
                fader = new FaderViewModel(),
                soloSetup = new SoloSetupViewModel(),
                connectivity = new ConnectivityViewModel(),
                autoMixSetup = new AutoMixSetupViewModel(),
                vcaSetup = new VcaSetupViewModel(),
                channelNameOptions = new ChannelNameOptionsViewModel(),
                softKeys = new SoftKeysViewModel(),
                externalCommsSetup = new ExternalCommsViewModel(),
                monitoring = new MonitoringViewModel(),
                keyboardInputLanguageCulture = new StringAssignerControlViewModel(),
                selectedSetupOption = new EnumValueAssignerControlViewModel(),
                productionAutomationSetup = new ProductionAutomationSetupViewModel(),
                AllSelectablePathsMenuList = new SelectablePathsMenuViewModel(PathRegularityConfig.AllLayerablePathRegularities.Where(regularity => !regularity.IsSlaveRegularity()).ToArray()),
                rehearseModeSetup = new RehearseModeSetupViewModel(),
                sampleRateSetup = new SampleRateSetupViewModel(),
                modelSetup = ModelSetupViewModel.Instance,
                frameRateSetup = new FrameRateSetupViewModel(),
                dawControlSetup = new DawControlViewModel(),
                consoleNameSetup = new ConsoleNameViewModel(),
                quickControlOptions = new QuickControlOptionsViewModel(),
                meterBridgeConnectedAndSubscribed = new LedAssignerControlViewModel(),
                dynAutoSetup = new DynamicAutomationSetupViewModel(),
                surfaceToEngine = new SurfaceToEngineConfigViewModel(),
                fftOverlayGlobalSettings = new FftOverlayGlobalSettingsViewModel(),
                faderCallAssignment = new FaderCallAssignmentViewModel());

            // Checked once here; if the flag changes later, the child is neither added nor
            // removed.
            if (global::Options.Options.HasOfflineIoIndication)
            {
                // Registered in a separate AddChildren call, so when present it is added after
                // every other child.
                AddChildren(
                    offlineIoIndication = new OfflineIoIndicationViewModel());
            }

            // Without this subscription, changes to the selector would not notify bindings of
            // SelectedSetupOptionIndex, since its setter only requests a value.
            selectedSetupOption.CurrentValueChanged += OnSelectedSetupOptionChanged;
        }

        public DateAndTimeViewModel DateAndTime
        {
            get { return dateAndTime; }
        }

        public TileSetupViewModel TileSetup
        {
            get { return tileSetup; }
        }

        public ChannelViewOptionsViewModel ChannelViewOptions
        {
            get { return channelViewOptions; }
        }

        public BrightnessViewModel Brightness
        {
            get { return brightness; }
        }

        public HibernationTimesViewModel HibernationTimes
        {
            get { return hibernationTimes; }
        }

        public FollowSetupViewModel FollowSetup
        {
            get { return followSetup; }
        }

        public QuerySetupViewModel QuerySetup
        {
            get { return querySetup; }
        }

        public ExternalScreenGroupBoxViewModel OverviewScreen
        {
            get { return overviewScreen; }
        }

        public MouseAndTouchGroupBoxViewModel MouseAndTouch
        {
            get { return mouseAndTouch; }
        }

        public MeterBallisticsViewModel MeterBallistics
        {
            get { return meterBallistics; }
        }

        public MeterSourcesViewModel MeterSources
        {
            get { return meterSources; }
        }

        public LoudnessMeterGlobalViewModel LoudnessMeterGlobal
        {
            get { return loudnessMeterGlobal; }
        }

        /// <summary>
        /// Returns null when the offline I/O indication flag was off at construction, so bindings
        /// must tolerate a missing child.
        /// </summary>
        public OfflineIoIndicationViewModel OfflineIoIndication
        {
            get { return offlineIoIndication; }
        }

        public PanFolddownsViewModel PanFolddown
        {
            get { return panFolddown; }
        }

        public MeterColourBreakViewModel MeterColourBreak
        {
            get { return meterColourBreak; }
        }

        public ClockingSetupViewModel ClockingSetup
        {
            get { return clockingSetup; }
        }

        public ClockSetupViewModel SystemClockSetup
        {
            get { return systemClockSetup; }
        }

        public ValueDisplayStringViewModel OperatingLevel
        {
            get { return operatingLevel; }
        }

        public FaderViewModel Fader
        {
            get { return fader; }
        }

        public SoloSetupViewModel SoloSetup
        {
            get { return soloSetup; }
        }

        public ConnectivityViewModel Connectivity
        {
            get { return connectivity; }
        }

        public AutoMixSetupViewModel AutoMixSetup
        {
            get { return autoMixSetup; }
        }

        public VcaSetupViewModel VcaSetup
        {
            get { return vcaSetup; }
        }

        public ChannelNameOptionsViewModel ChannelNameOptions
        {
            get { return channelNameOptions; }
        }

        public ExternalCommsViewModel ExternalCommsSetup
        {
            get { return externalCommsSetup; }
        }

        public MonitoringViewModel Monitoring
        {
            get { return monitoring; }
        }

        public StringAssignerControlViewModel KeyboardInputLanguageCulture
        {
            get { return keyboardInputLanguageCulture; }
        }

        public RehearseModeSetupViewModel RehearseModeSetup
        {
            get { return rehearseModeSetup; }
        }

        public SampleRateSetupViewModel SampleRateSetup
        {
            get { return sampleRateSetup; }
        }

        /// <summary>
        /// Taken from ModelSetupViewModel.Instance in the constructor instead of being created
        /// there.
        /// </summary>
        public ModelSetupViewModel ModelSetup
        {
            get { return modelSetup; }
        }

        public FrameRateSetupViewModel FrameRateSetup
        {
            get { return frameRateSetup; }
        }

        public SoftKeysViewModel SoftKeys
        {
            get { return softKeys; }
        }

        public ProductionAutomationSetupViewModel ProductionAutomationSetup
        {
            get { return productionAutomationSetup; }
        }

        /// <summary>
        /// The setter only replaces the field. It neither calls AddChildren nor raises a property
        /// change, so a replacement is not registered as a child and bindings are not told.
        /// </summary>
        public SelectablePathsMenuViewModel AllSelectablePathsMenuList
        {
            get { return allSelectablePathsMenuList; }
            set { allSelectablePathsMenuList = value; }
        }

        public DawControlViewModel DawControlSetup
        {
            get { return dawControlSetup; }
        }

        public ConsoleNameViewModel ConsoleNameSetup
        {
            get { return consoleNameSetup; }
        }

        public QuickControlOptionsViewModel QuickControlOptions
        {
            get { return quickControlOptions; }
        }

        public LedAssignerControlViewModel MeterBridgeConnectedAndSubscribed
        {
            get { return meterBridgeConnectedAndSubscribed; }
        }

        public DynamicAutomationSetupViewModel DynAutoSetup
        {
            get { return dynAutoSetup; }
        }

        public SurfaceToEngineConfigViewModel SurfaceToEngine
        {
            get { return surfaceToEngine; }
        }

        public FftOverlayGlobalSettingsViewModel FftOverlayGlobalSettings => fftOverlayGlobalSettings;

        public FaderCallAssignmentViewModel FaderCallAssignment => faderCallAssignment;

        /// <summary>
        /// Reading returns the selector's CurrentValue. Writing only calls RequestSetValue; the
        /// change notification for this property comes from OnSelectedSetupOptionChanged when the
        /// selector raises CurrentValueChanged, not from this setter.
        /// </summary>
        public int SelectedSetupOptionIndex
        {
            get { return selectedSetupOption.CurrentValue; }
            set { selectedSetupOption.RequestSetValue(value); }
        }

        /// <summary>
        /// Ignores sender and arguments and re-announces the index property by name, so bindings
        /// re-read the selector's CurrentValue.
        /// </summary>
        private void OnSelectedSetupOptionChanged(object sender, EventArgs e) { OnPropertyChanged(propertyName: nameof(SelectedSetupOptionIndex)); }

        /// <summary>
        /// Children are loaded into the scope before this container builds its own controls, and
        /// both steps use the same scope object.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            // Maps each control to the name it is built under. The first two names come from
            // nameof, so renaming those properties changes the names. The last two are literals,
            // and "MeterBridgeConnected" differs from the property name
            // MeterBridgeConnectedAndSubscribed. Each key must be distinct, since the collection
            // initializer calls Dictionary.Add, which throws on a duplicate key.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {OperatingLevel, nameof(OperatingLevel)},
                {KeyboardInputLanguageCulture, nameof(KeyboardInputLanguageCulture)},
                {selectedSetupOption, "SelectedSetupOption"},
                {MeterBridgeConnectedAndSubscribed, "MeterBridgeConnected"}
            });
        }
    }
}
