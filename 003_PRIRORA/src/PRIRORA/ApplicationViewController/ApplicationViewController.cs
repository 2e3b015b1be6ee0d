/*
 * Decides which application view occupies each console screen (Internal1, Internal3, External) and
 * publishes that state. Requests arrive through the assigner functions built in AllocateResource
 * and through the KVM, call-to-screen and tile controls built in OpenServer. Most handlers edit
 * the per-view entries of versionCollection under that dictionary's lock and, when something
 * changed, call UnregisterProcess. It fills blank screens through one of six layout methods picked
 * by AttachDomain, then republishes the display list, select list and menu selection. A background
 * thread re-checks liveness roughly every 35 seconds, and start-sequencer progress defers repairs
 * until start-up completes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ApplicationViewController;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.MultiTouchDrivers;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.TempestUtils;
using MethodTable = ApplicationViewController.ApplicationInstance;
using AddinLoader = ApplicationViewController.ApplicationViewListAssignerFunction;
using WindowToken = ApplicationViewController.ApplicationViewAnchorChannelViewAssignerFunction;
using LineLoader = ApplicationViewController.ApplicationViewRegistrationAssignerFunction;
using BuilderInfo = ApplicationViewController.ApplicationViewFilter;

namespace PRIRORA.ApplicationViewController
{
    using Assigner = PRIRORA.AssignerLib.Assigner;

    /// <summary>
    ///     The Singleton that controls the physical application screens.
    ///     For example, it recieves App registrations, commands and publishes information.
    /// </summary>
    public class ApplicationViewController : PRIRORA.UtilsLib.Singleton<ApplicationViewController>
    {
        #region Fields
        //-------------------------------------------------------------------------------------------
        private bool captionSet;
        /// <summary>
        /// Set by FindResource when the KVM function does not report its right screen as internal.
        /// The layout methods then count Internal3 as occupied and leave it unfilled, the same way
        /// captionSet does for Internal1.
        /// </summary>
        private bool urlInitialized;
        /// <summary>
        /// Maps a channel tile's regular number to the control assigned to that tile's
        /// ActualTileBankToScreen function. It is created only in OpenServer, so it stays null when
        /// the KVM card or the assigner is missing; OrderContext checks for that before use.
        /// </summary>
        private Dictionary<int, AutoEventAssignerControl> generatorID;
        /// <summary>
        /// App network mode viewer that decides which switch the KVM sniff control and the ReturnTo
        /// controls are assigned to. It is read and subscribed under the rootColor lock, and stays
        /// null until OpenServer reaches that step.
        /// </summary>
        private AppNetworkModeSettingsViewer.AppNetworkModeViewerControl versionCache;
        /// <summary>
        /// Marks a call to screen started by OrderContext. It is set just before the tile press and
        /// cleared by the next PublishToolbar call, which then skips the layout refresh and may
        /// update the menu selection instead.
        /// </summary>
        private bool namesToken;
        /// <summary>
        /// Screen that a call to screen asked for while channel view was anchored, recorded by
        /// QuoteIcon. OrderContext refuses one call to screen toward this screen and then resets it
        /// to None; GeneratePciture resets it whenever the view is not anchored.
        /// </summary>
        private ScreenID rootNode;
        /// <summary>
        /// Screen on which GeneratePciture last showed a channel view after a call to screen.
        /// UncheckDomain puts channel view back there when only one channel view is allowed.
        /// </summary>
        private ScreenID rootLock;
        /// <summary>
        /// Set by LoadImage when a channel-view request is refused because channel view is anchored
        /// elsewhere, and reset at the start of each console validation. LoadSymbol returns its
        /// negation for channel-view requests.
        /// </summary>
        private bool queryID;
        /// <summary>
        /// One entry per ScreenViewMenuRootItem value, created in the constructor and not resized
        /// afterwards. The dictionary object also serves as the lock most methods take before
        /// touching the entries, and nested takes on one thread re-enter.
        /// </summary>
        private readonly Dictionary<ScreenViewMenuRootItem, MethodTable> versionCollection;
        /// <summary>
        /// True when the screen configuration has an Internal3 screen. ConnectBuilder refreshes it
        /// at start and on each screen add or remove.
        /// </summary>
        private bool categorySet;
        /// <summary>
        /// True when an External screen is present. ConnectBuilder refreshes it together with
        /// categorySet.
        /// </summary>
        private bool managerInitialized;
        /// <summary>
        /// Whether the External screen has touch enabled. Besides ConnectBuilder, only the
        /// DisplayDefaults diagnostic output reads it.
        /// </summary>
        private bool firstName;
        /// <summary>
        /// True while channel view is anchored to fontHandle. AnchorChannelViewToScreen sets and
        /// clears it, and clears it directly when a lock without a screen arrives and no anchor
        /// control exists.
        /// </summary>
        private bool nextMessage;
        /// <summary>
        /// True while only one channel view may be shown. RebuildGroup sets it, and while it is
        /// true UncheckStub reports channel view 2 as not alive.
        /// </summary>
        private bool addressToken;
        /// <summary>
        /// Written by ResolveConfig from the showfile status listener and read by AttachControl on
        /// the sweep thread.
        /// </summary>
        private bool generatorHeader;
        /// <summary>
        /// Records a screen add or remove seen during start-up, so that ReplaceEmulator refreshes
        /// once at 100 percent. That refresh clears it.
        /// </summary>
        private bool currentLock;
        /// <summary>
        /// Set when a view re-registers during start-up. While set, PublishToolbar ignores
        /// call-to-screen LED changes and ReplaceEmulator skips CheckGroup; ReplaceEmulator then
        /// clears it at 100 percent.
        /// </summary>
        private bool nameCount;
        /// <summary>
        /// Screen channel view is anchored to, or None when not anchored. ReduceDatabase copies it
        /// into every display-list entry.
        /// </summary>
        private ScreenID fontHandle;
        /// <summary>
        /// The default view. Layouts prefer it on External, and UpdateCommand skips it when
        /// choosing alternates. Initialise sets it to Overview, and the setup request replaces it.
        /// </summary>
        private ScreenViewMenuRootItem lastCancel;
        /// <summary>
        /// Control on the AnchorChannelViewFunction, created in OpenServer.
        /// AnchorChannelViewToScreen sends an unanchored value through it when a lock arrives
        /// without a screen.
        /// </summary>
        private AutoEventAssignerControl activeLog;
        /// <summary>
        /// Longest wait in milliseconds between liveness sweeps on the background thread: 35000 ms
        /// is 35 seconds.
        /// </summary>
        private const int wrapperInstance = 35000;
        /// <summary>
        /// Function that ReduceDatabase sends the display list through.
        /// </summary>
        private AddinLoader dataMap;
        /// <summary>
        /// Function that ExitEditor sends the select list through.
        /// </summary>
        private ApplicationViewSelectAssignerFunction childId;
        /// <summary>
        /// Menu functions that ConnectConnection uses to set the selected menu view.
        /// </summary>
        private AssignerFunctions.ApplicationViewMenuFunctions urlLength;
        /// <summary>
        /// Restrict-to-one-channel-view function. ClearDockingPane passes it the Internal3
        /// availability.
        /// </summary>
        private RestrictToOneChannelViewFunction lastOutput;
        /// <summary>
        /// User-key screen selection function. Its id also drives the two EnumToSwitch bindings
        /// created in AllocateResource.
        /// </summary>
        private UserKeyScreenSelectionFunction valuesCollection;
        /// <summary>
        /// One ReturnTo control per KvmInternalScreenType, filled once in OpenServer and reassigned
        /// to the current switch by CloneDockingPane. InsertSelection presses one of them.
        /// </summary>
        private readonly Dictionary<KvmInternalScreenType, EventAssignerControl> rootManager = new Dictionary<KvmInternalScreenType, EventAssignerControl>();
        /// <summary>
        /// Candidate default views in preference order. UpdateCommand walks this list from the
        /// front, so reordering it changes which alternate fills a blank screen.
        /// </summary>
        private readonly List<ScreenViewMenuRootItem> previousLog = new List<ScreenViewMenuRootItem>
                                                                    {
                                                                        ScreenViewMenuRootItem.Overview,
                                                                        ScreenViewMenuRootItem.Automation,
                                                                        ScreenViewMenuRootItem.Effects,
                                                                        ScreenViewMenuRootItem.Setup
                                                                    };
        /// <summary>
        /// True during start-up: from construction until ReplaceEmulator sees 100 percent, and
        /// again whenever progress drops below 100. While true, screen changes are deferred,
        /// UnregisterView does nothing and RebuildGroup lets dead views pass without forcing a
        /// refresh.
        /// </summary>
        private bool optionsEnabled = true;
        /// <summary>
        /// View filter whose IsApplicationAvailable supplies the availability flag of each
        /// display-list entry. Its FilterChanged event republishes that list.
        /// </summary>
        private readonly BuilderInfo captionInstance = new BuilderInfo();
        /// <summary>
        /// Internal screen whose current view is reflected in the menu selection keys. DisableQueue
        /// accepts only Internal1 or Internal3 for it.
        /// </summary>
        private ScreenID nameID = ScreenID.Internal1;
        /// <summary>
        /// Lock for versionCache and for the switch assignments made from its mode data.
        /// </summary>
        private readonly object rootColor = new object();
        /// <summary>
        /// Wait handle that paces the sweep thread. WaitOne returns when it is signalled, or after
        /// wrapperInstance milliseconds.
        /// </summary>
        private readonly AutoResetEvent dataCount = new AutoResetEvent(false);
        #endregion

        #region Constructors
        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// This singleton controls applications that connect into it.  Each application has a known, constant, 
        /// numerical Id that is used when actions are being performed.
        /// </summary>
        public ApplicationViewController()
        {
            // Add an entry to our methodTable for each app that could potentially connect to this singleton
            // This dictionary never changes size, Apps are added/removed by assigning/unassigning from their functions
            // This dictionary lets us know where Apps expect to be put when they start up
            versionCollection = new Dictionary<ScreenViewMenuRootItem, MethodTable>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
            // Enumerates every ScreenViewMenuRootItem value, so a lookup for any view value finds
            // an entry as long as none is removed. The error traces in HideLine and UncheckStub
            // cover a missing entry.
            foreach (ScreenViewMenuRootItem appName in Enum.GetValues(typeof(ScreenViewMenuRootItem)))
            {
                versionCollection.Add(appName, new MethodTable(appName));
            }
            
            // ReduceDatabase and ExitEditor send through dataMap and childId, and
            // ConnectConnection and ClearDockingPane use urlLength, lastOutput and
            // valuesCollection. This call creates all of them, so they exist once the constructor
            // returns.
            AllocateResource();

            // Listener on the local ShowfileCommandStatus function. ResolveConfig turns its
            // ProjectSaveStatusEventArgs values into generatorHeader, which pauses the liveness
            // sweep.
            AutoEventAssignerControl showfileCommandStatusControl = new AutoEventAssignerControl("AVCShowfileCommandStatusListener");
            showfileCommandStatusControl.DisplayChanged += ResolveConfig;
            Assigner.TheAssigner.AssignByName(showfileCommandStatusControl, "ShowfileCommandStatus", AssignerRegularity.Showfile, 0, 0, AssignerFunctionLocation.Local);

            // Progress events drive the start-up gate. ReplaceEmulator keeps optionsEnabled true
            // until 100 percent and then unsubscribes, and UnregisterView ignores details until
            // then.
            SystemStartSequencerClient.Instance.TotalStartProgressChanged += ReplaceEmulator;
            SystemStartSequencerClient.Instance.DetailedProgressReceived += UnregisterView;
        }
        #endregion

        #region Generator Collection
        //-------------------------------------------------------------------------------------------

        private static readonly Dictionary<ScreenViewMenuRootItem, string> generatorCollection = new Dictionary<ScreenViewMenuRootItem, string>
                                                                    {
                                                                        {ScreenViewMenuRootItem.ChannelView, "TempestBroadcast.BroadcastChannelView1"},
                                                                        {ScreenViewMenuRootItem.ChannelView2, "TempestBroadcast.BroadcastChannelView2"},
                                                                        {ScreenViewMenuRootItem.Overview, "TempestBroadcast.BroadcastOverviewScreen"},
                                                                        {ScreenViewMenuRootItem.Automation, "TempestBroadcast.BroadcastAutomationMenu"},
                                                                        {ScreenViewMenuRootItem.Effects, "TempestBroadcast.BroadcastEffectsMenu"},
                                                                        {ScreenViewMenuRootItem.Setup, "TempestBroadcast.BroadcastSetupMenu"},
                                                                    };
	    
        /// <summary>
        /// Every process id the start sequencer may report, flagged true when the process hosts one
        /// of the six views in generatorCollection. InsertBitmap returns false at once for ids
        /// flagged false, so those processes never reach a view registration.
        /// </summary>
        private static readonly Dictionary<string, bool> optionsDisposed = new Dictionary<string, bool>
                                                                     {
                                                                         {"TempestBroadcast.BroadcastChannelView1", true},
                                                                         {"TempestBroadcast.BroadcastChannelView2", true},
                                                                         {"TempestBroadcast.BroadcastOverviewScreen", true},
                                                                         {"TempestBroadcast.BroadcastAutomationMenu", true},
                                                                         {"TempestBroadcast.BroadcastEffectsMenu", true},
                                                                         {"TempestBroadcast.BroadcastSetupMenu", true},
                                                                         {"TempestBroadcast.BroadcastControlSurface", false},
                                                                         {"TempestBroadcast.BroadcastMeterDataManager", false},
                                                                         {"TempestBroadcast.BroadcastAudioServer", false},
                                                                         {"TempestBroadcast.BroadcastAppManager", false },
                                                                         {"TempestBroadcast.BroadcastFrontPanel", false},
                                                                         {"TempestBroadcast.BroadcastSmallScreen", false},
                                                                         {"TempestBroadcast.BroadcastSyslogServer", false},
                                                                     };
        #endregion

        #region Static Members
        //-------------------------------------------------------------------------------------------
        private static readonly SeverityTraceSource SessionToken  = new SeverityTraceSource("ApplicationViewController", SourceLevels.Warning);

        #endregion

        #region Create Call To Screen Controls
        //-------------------------------------------------------------------------------------------

	    private void OpenServer()
	    {
		    // All controls below serve KVM and call-to-screen handling. Without the card none is
		    // created, so rootManager stays empty while generatorID, activeLog and versionCache
		    // stay null.
		    if (!Options.Options.HasKvmCard)
			    return;

		    // Returns before any control exists, leaving the same state as the no-card case.
		    if (Assigner.TheAssigner == null)
		    {
			    SessionToken.TraceEvent(TraceEventType.Error, 0, "CreateCallToScreenControls: Assigner is null so we can't subscribe to the Call To Screen Left!");
			    return;
		    }

		    //Create The Call To Screen Left control and assign
		    AutoEventAssignerControl callToScreenControl = new AutoEventAssignerControl("CallToScreenListenerControl");
		    // PublishToolbar receives the LED values of the Call To Screen Left function through
		    // this control.
		    callToScreenControl.DisplayChanged += PublishToolbar;
		    // Assigned at the lowest Digital regular on the console location, so one control
		    // covers the console.
		    Assigner.TheAssigner.AssignByName(callToScreenControl, "Call To Screen Left", AssignerRegularity.Digital, AssignerRegularityHelper.Min(AssignerRegularity.Digital), 0, AssignerFunctionLocation.Console);
		    SessionToken.TraceEvent(TraceEventType.Verbose, 0, "CreateCallToScreenControls: Assigned to the Call To Screen Left function");

		    //Create the Anchor Channel View control
		    activeLog = new AutoEventAssignerControl("AVCAnchorChannelViewControl");
		    // activeLog is kept so that AnchorChannelViewToScreen can send an unanchored value
		    // back when a lock arrives without a screen.
		    Assigner.TheAssigner.AssignByName(activeLog, "AnchorChannelViewFunction", AssignerRegularity.Digital, 0, 0, AssignerFunctionLocation.Console);
		    SessionToken.TraceEvent(TraceEventType.Verbose, 0, "CreateCallToScreenControls: Assigned to the Anchor Channel View function");

		    // This control is not stored. CloneDockingPane finds it again by its name when
		    // assigning it to the KVM Command Function, and its DisplayChanged drives
		    // FindResource.
		    new EventAssignerControl("AVCSniffKvmFunctionControl", AssignerRegularity.Digital, 0, 0).DisplayChanged += FindResource;

		    //Create and assign the ReturnToExternal & ReturnToInternal controls
		    foreach (KvmInternalScreenType screenVal in Enum.GetValues(typeof (KvmInternalScreenType)))
		    {
			    // One control named ReturnTo plus the enum value plus Ctrl for each
			    // KvmInternalScreenType. Dictionary.Add throws on a duplicate key, so OpenServer
			    // must run at most once per instance.
			    rootManager.Add(screenVal, new EventAssignerControl("ReturnTo" + screenVal + "Ctrl", AssignerRegularity.Digital, 0, 0));
		    }

		    // Subscribing and applying the current mode under rootColor makes a ValueChanged
		    // raised meanwhile wait. CloneDockingPane takes the same lock again, which a Monitor
		    // allows on the same thread.
		    lock (rootColor)
		    {
			    versionCache = AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData;
			    versionCache.ValueChanged += CloneDockingPane;
			    // Applies the mode data already present instead of waiting for a first
			    // ValueChanged.
			    CloneDockingPane(this, EventArgs.Empty);
		    }

		    // Capacity is the largest TileBank regular; only channel-type tiles are added below.
		    generatorID = new Dictionary<int, AutoEventAssignerControl>(AssignerRegularityHelper.Max(AssignerRegularity.TileBank));

		    // create call to screen tile control
		    foreach (TileConfig tileConfig in ConsoleHardwareConfigStore.GetTileConfigs().Where(t=>t.TileType.IsChannelTileType()))
		    {
			    // Each channel-type tile gets its own ActualTileBankToScreen function, addressed
			    // by the tile's regular number. OrderContext presses the matching control to start
			    // a call to screen for a screen bay.
			    NetworkFunctionId funcId = new NetworkFunctionId("ActualTileBankToScreen", AssignerRegularity.TileBank, tileConfig.Regular, 0, AssignerFunctionLocation.Console);
			    AutoEventAssignerControl tileControl = new AutoEventAssignerControl("AVCTileBankToScreenTileCtrl");
			    Assigner.TheAssigner.AssignById(tileControl, funcId, funcId.Location);
			    // Add throws if two tile configs share a regular number.
			    generatorID.Add(tileConfig.Regular, tileControl);
		    }
	    }

	    #endregion

        #region Management Functions
        //-------------------------------------------------------------------------------------------

        private void InsertSelection(LedValueEventArgs val1)
        {
            // A Red LED selects the Internal1 return and any other LED status the Internal3
            // return. Example: LedStatus.Green gives KvmInternalScreenType.Internal3.
            KvmInternalScreenType resolvedScreenType = val1.LedStatus == LedStatus.Red
                                                                ? KvmInternalScreenType.Internal1
                                                                : KvmInternalScreenType.Internal3;

            // When one channel view is enforced and it is anchored, the anchored screen overrides
            // the LED. Internal1 and Internal3 map directly, and any other locked screen maps to
            // External.
            if (addressToken && nextMessage)
            {
                if (fontHandle == ScreenID.Internal1)
                {
                    resolvedScreenType = KvmInternalScreenType.Internal1;
                }
                else if (fontHandle == ScreenID.Internal3)
                {
                    resolvedScreenType = KvmInternalScreenType.Internal3;
                }
                else
                {
                    resolvedScreenType = KvmInternalScreenType.External;
                }
            }

            EventAssignerControl assignerControl;
            // rootManager is filled only by OpenServer. Without the KVM card every lookup fails
            // and only a warning is traced.
            if (rootManager.TryGetValue(resolvedScreenType, out assignerControl))
            {
                assignerControl.Send(SwitchValueEventArgs.Press);
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Warning, 0, "ReturnToInternal invalid call value: {0}", resolvedScreenType);
            }
        }

        private void CloneDockingPane(object sender, EventArgs e)
        {
            lock (this.rootColor)
            {
                // Reads the mode data under rootColor so all assignments below come from one
                // snapshot. A null value leaves the existing assignments in place.
                var args = versionCache.ModeDataValue;
                SessionToken.TraceEvent(TraceEventType.Information, 0, "ViewerControl_ValueChanged: Mode data is {0}", args);

                if (args == null)
                    return;

                // AnalogueSwitch mode selects the analogue switch regularity; every other mode
                // selects the digital switch.
                AssignerRegularity regularity = args.Mode == AppNetworkMode.AnalogueSwitch ? AssignerRegularity.AnalogueSwitch : AssignerRegularity.DigitalSwitch;
                // A missing connection index defaults to 1. Example: Mode AnalogueSwitch with
                // ConnectionIndex null assigns everything below to AnalogueSwitch regular 1.
                var connectionIndex = args.ConnectionIndex ?? 1;

                SessionToken.TraceEvent(TraceEventType.Information, 0, "ViewerControl_ValueChanged: Connecting to regularity {0} regular {1}", regularity, connectionIndex);
                // Re-glues the unstored sniff control, found by its name, onto the KVM Command
                // Function of the chosen switch, so FindResource hears KVM changes from that
                // switch.
                Assigner.TheAssigner.AssignByName("AVCSniffKvmFunctionControl", AssignerRegularity.Digital, 0, 0, AssignerControlLocation.Glue, "KVM Command Function", regularity, connectionIndex, 0, AssignerFunctionLocation.Local);

                foreach (KeyValuePair<KvmInternalScreenType, EventAssignerControl> kvp in rootManager)
                {
                    // Each ReturnTo control is assigned to the function named ReturnTo plus its
                    // key on the same switch. Example: key Internal1 gives ReturnToInternal1 on
                    // the chosen regularity and connection index.
                    Assigner.TheAssigner.AssignByName(kvp.Value, "ReturnTo"+ kvp.Key, regularity, connectionIndex, 0, AssignerFunctionLocation.Local);
                }
            }
        }

        private void FindResource(object sender, ValueEventArgs val1)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "KvmFunctionControlOnDisplayChanged: KVM function received: {0}",
                                    val1);
            // Values that are not KVM function enums are traced and ignored, leaving both KVM
            // flags unchanged.
            EnumValueEventArgs<KvmFunctions> kvmfValuesEx = val1 as EnumValueEventArgs<KvmFunctions>;
            if (kvmfValuesEx == null)
            {
                SessionToken.TraceEvent(TraceEventType.Error, 0, "KvmFunctionControlOnDisplayChanged: Got value which was not a KVM function. Got {0}", val1);
                return;
            }
            // wasDisplayed remembers whether the KVM occupied either internal screen before this
            // value, so a KVM leaving both screens can still trigger a refresh.
            bool wasDisplayed = captionSet || urlInitialized;
            // A false LeftScreenIsInternal1 means the left screen shows the KVM;
            // RightScreenIsInteral2 is read the same way for the right screen.
            captionSet = !kvmfValuesEx.EnumValue.LeftScreenIsInternal1();
            urlInitialized = !kvmfValuesEx.EnumValue.RightScreenIsInteral2();
            bool needUpdating = false;
            if (captionSet || urlInitialized)
            {
                lock (this.versionCollection)
                {
                    // The hide pass targets Internal1 whenever captionSet is true, so with both
                    // flags set Internal1 is the screen cleared here.
                    ScreenID id = (captionSet ? ScreenID.Internal1 : ScreenID.Internal3);
    
                    foreach(KeyValuePair<ScreenViewMenuRootItem, MethodTable> abc in versionCollection)
                    {
                        // Hide is called on every view with no short-circuit, and any true result
                        // requests a refresh.
                        needUpdating = abc.Value.Hide(id) || needUpdating;
                    }
                }
            }
            else
            {
                // The KVM has left both screens: a refresh is needed only if it had been on one,
                // so the freed screen gets refilled by the default layouts.
                needUpdating = wasDisplayed;
            }
            // UnregisterProcess does nothing on false, so an unchanged KVM state costs no refresh.
            UnregisterProcess(needUpdating);
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "KvmFunctionControlOnDisplayChanged: KVM Displayed on left: {0}, KVM displayed on right: {1}", captionSet, urlInitialized);
        }

        #endregion

        #region Commands
        //-------------------------------------------------------------------------------------------
        /// <summary>
        ///  Setup generic command hooks that can be used to control local views.
        /// </summary>
		internal void ReplaceProcess()
        {
            // Called once from Initialise. Each Cmd binds a console command name under the AVC
            // level to one of the private diagnostic methods below.
            CmdLevel CmdLevel = PRIRORA.UtilsLib.Singleton<Interp>.Instance.FindOrAddLevel("AVC", "Automation View Controller diagnostics");
            CmdLevel.AddCmd(new Cmd("DebugRegistrations", "Display application view registration information", ResolveAddin));
            CmdLevel.AddCmd(new Cmd("DisplayDefaults", "Display application view controller defaults", ListFunction));
            CmdLevel.AddCmd(new Cmd("Show", "Show call to screen status", ExtractAssembly));
            // RequestDisplay takes two mandatory arguments, which FindAddin parses as enum names.
            CmdLevel.AddCmd(new Cmd("RequestDisplay", "[Options} Try to set an application to a screen. Help for options.",
                                         FindAddin,
                                         new MandatoryArgument("view", "ChannelView, Setup, Automation, ChannelView2, Effects or Overview"),
                                         new MandatoryArgument("screen", "Internal1, Internal3 or External")));
        }

        private void ResolveAddin()
        {
            // Holds the versionCollection lock while printing, so the values of each entry come
            // from one state. The layout methods call this from inside their own lock, which
            // re-enters.
            lock (versionCollection)
            {
                foreach (KeyValuePair<ScreenViewMenuRootItem, MethodTable> applicationViewEntry in versionCollection)
                {
                    Console.WriteLine(string.Format("Application {0}", applicationViewEntry.Key));
                    Console.WriteLine(string.Format("\t(Last)Displayed on {0}", applicationViewEntry.Value.ScreenId));
                    Console.WriteLine(string.Format("\tIs Alive {0}", applicationViewEntry.Value.IsAlive));
                    Console.WriteLine(string.Format("\tIs Visible {0}", applicationViewEntry.Value.IsVisible));
                    // A LastAliveTime above zero marks a view that has registered. Example: a gap
                    // of 2500 ms times 10000 is 25,000,000 ticks, printed as 00 00:00:02.5000000.
                    if (applicationViewEntry.Value.LastAliveTime > 0)
                    {
                        // TickCount is in milliseconds rather than 100ns so x10000 to get to ticks
                        Console.WriteLine(string.Format("\tTime since last alive (days hh:mm:ss) {0:dd' 'hh\\:mm\\:ss\\.fffffff}", TimeSpan.FromTicks((long)(Environment.TickCount - applicationViewEntry.Value.LastAliveTime) * 10000)));
                    }
                    else
                    {
                        Console.WriteLine("\tNever registered");
                    }
                }
            }
        }

        private void ListFunction()
        {
            // Prints controller flags and lock state without taking a lock; each value is read at
            // the moment it is printed.
            Console.WriteLine("Application View Controller Defaults");
            Console.WriteLine(string.Format("\tExternal View                              : {0}", lastCancel));
            Console.WriteLine(string.Format("\tHas Internal3                              : {0}", categorySet));
            Console.WriteLine(string.Format("\tHas External                               : {0}", managerInitialized));
            Console.WriteLine(string.Format("\tExternal has touch                         : {0}", firstName));
            Console.WriteLine(string.Format("\tChannel View Restricted                    : {0}", addressToken));
            Console.WriteLine(string.Format("\tChannel View Locked                        : {0}", nextMessage));
            Console.WriteLine(string.Format("\tChannel View Locked To Screen              : {0}", fontHandle));
            Console.WriteLine(string.Format("\tCall to screen ID when Channel View Locked : {0}", rootNode));
            Console.WriteLine(string.Format("\tKVM Shown on left internal screen          : {0}", captionSet));
            Console.WriteLine(string.Format("\tKVM Shown on right internal screen         : {0}", urlInitialized));
        }

        private void ExtractAssembly()
        {
            Console.WriteLine(string.Format("KVM Shown on left internal screen          : {0}", captionSet));
            Console.WriteLine(string.Format("KVM Shown on right internal screen         : {0}", urlInitialized));
            // versionCache stays null until OpenServer has run, so the mode line is omitted on
            // consoles without the KVM card.
            if (versionCache != null)
            {
                Console.WriteLine(string.Format("App network mode: {0}", versionCache.ModeDataValue));
            }
        }

        private void FindAddin(UserArgumentValues commandLine)
        {
            ScreenViewMenuRootItem view;
            ScreenID screenId;
            // Both arguments must parse as enum names; otherwise the generic message is printed
            // and nothing is requested.
            if (commandLine.GetEnumValueForArgument("view", out view)
                && commandLine.GetEnumValueForArgument("screen", out screenId))
            {
                // Internal3 and External first check the hardware flags read by ConnectBuilder,
                // then jump by goto to the Internal1 case, which issues the request.
                switch (screenId)
                {
                    // Example: screen Internal3 on a console with no second internal screen prints
                    // the refusal and returns without a request.
                    case ScreenID.Internal3:
                        if (!categorySet)
                        {
                            Console.WriteLine(string.Format("Cannot set {0} to screen {1}. The console does not have a second internal screen.", view, screenId));
                            return;
                        }
                        goto case ScreenID.Internal1;
                    case ScreenID.External:
                        if (!managerInitialized)
                        {
                            Console.WriteLine(string.Format("Cannot set {0} to screen {1}. The console does not have an external screen attached.",view,screenId));
                            return;
                        }
                        goto case ScreenID.Internal1;
                    // The request carries id 0 and goes through AttachEditor, the same path as a
                    // network selection, so LoadImage's validation still applies.
                    case ScreenID.Internal1:
                        AttachEditor(new ApplicationViewSelectValueEventArgs(0L, view, screenId));
                        return;
                    // Catches None and any other ScreenID value.
                    default:
                        Console.WriteLine(string.Format("Cannot set {0} to screen {1}. Only a screen id of Internal1, Internal3 or External can be specified.", view, screenId));
                        return;
                }

            }
            else
            {
                Console.WriteLine("Invalid arguments supplied to the RequestDisplay command.");
            }
        }
	    #endregion

        #region Check the Application List
        //-------------------------------------------------------------------------------------------

        private bool UncheckStub()
        {
            // When only one channel view is allowed, channel view 2 counts as not alive whatever
            // its state. That steers the callers to the single-channel-view layouts and routing.
            if (addressToken)
                return false;

            bool channelView2Alive = false;
            
            MethodTable channelView2;
            // Perform a graceful check here, as it's still possible to have channel view 2 closed.
            if (versionCollection.TryGetValue(ScreenViewMenuRootItem.ChannelView2, out channelView2))
            {
                // The result is the view's IsAlive flag, read without visibility or screen checks.
                channelView2Alive = channelView2.IsAlive;
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Error, 0,
                                        "Application View {0} appears to have been removed during IsChannelView2Alive!",
                                        ScreenViewMenuRootItem.ChannelView2);
            }

            return channelView2Alive;
        }

        /// <summary>
        /// Returns true only when the view's entry exists and IsAlive is true; a dead or missing
        /// entry is traced and false returned. app holds whatever TryGetValue produced, and callers
        /// use it only on true. argGroup only names the caller in the trace.
        /// </summary>
        private bool HideLine(out MethodTable app, ScreenViewMenuRootItem lastMsg, string argGroup)
        {
            if (versionCollection.TryGetValue(lastMsg, out app))
            {
                if (app.IsAlive)
                    return true;

                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                        "Application View {0} appears to be dead during {1}",
                                        lastMsg, argGroup);
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Error, 0,
                                        "Application View {0} appears to have been removed during {1}!",
                                        lastMsg, argGroup);
            }

            return false;
        }

        /// <summary>
        /// Returns the first view in previousLog order that is not the default (lastCancel), is
        /// alive and is not in currentMsg. Example: default Overview, Automation dead, Effects
        /// alive and not excluded gives Effects; with Effects in currentMsg, Setup is tried next.
        /// </summary>
        private bool UpdateCommand(ICollection<ScreenViewMenuRootItem> currentMsg, out ScreenViewMenuRootItem nextMsg)
        {
            // IndexOf gives -1 when lastCancel is not in the list, for example a channel view, so
            // no index is skipped then.
            int skip = previousLog.IndexOf(lastCancel);
            // find first entry that isn't in currentMsg and isn't skip
            int index;
            for (index = 0; index < previousLog.Count; ++index)
            {
                if (index != skip)
                {
                    MethodTable app;
                    if (versionCollection.TryGetValue(previousLog[index], out app))
                    {
                        if (!app.IsAlive)
                        {
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Application View {0} appears to be dead during FindNextDefaultView",
                                                    previousLog[index]);
                            continue;
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Error, 0,
                                                "Application View {0} appears to have been removed during FindNextDefaultView!",
                                                previousLog[index]);
                        continue;
                    }
                    
                    // Breaking leaves index on the chosen entry; running off the end means no
                    // candidate remained.
                    if (!currentMsg.Contains(previousLog[index]))
                        break;
                }
            }

            // On failure nextMsg falls back to lastCancel, so callers must check the result before
            // using the out value.
            if (index >= previousLog.Count)
            {
                SessionToken.TraceEvent(TraceEventType.Warning, 0, "Unable to find an alternate default view.");
                nextMsg = lastCancel;
                return false;
            }

            nextMsg = previousLog[index];
            return true;
        }

        /// <summary>
        /// Maps a start-sequencer process id to the view it hosts. Ids flagged false return false,
        /// and ids flagged true are searched in generatorCollection. Unknown ids are traced and
        /// searched too, but every generatorCollection value is also an optionsDisposed key, so
        /// they end on the failure path.
        /// </summary>
        internal static bool InsertBitmap(string pid, out ScreenViewMenuRootItem itemValue)
        {
            bool disposed;
            if (optionsDisposed.TryGetValue(pid, out disposed))
            {
                if (!disposed)
                {
                    itemValue = ScreenViewMenuRootItem.ChannelView;
                    return false;
                }
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Error, 0, "GetSystemStartSequencerId: Unknown sssId found: " + pid);
            }
            // Linear scan over the six view processes; string Equals compares ordinally and
            // case-sensitively.
            foreach (KeyValuePair<ScreenViewMenuRootItem, string> genPair in generatorCollection)
            {
                if (genPair.Value.Equals(pid))
                {
                    itemValue = genPair.Key;
                    SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                            "GetSystemStartSequencerId: Found: {0} for sssId: {1}",
                                            itemValue, pid);
                    return true;
                }
            }

            // Callers act on itemValue only when true is returned.
            itemValue = ScreenViewMenuRootItem.ChannelView;
            SessionToken.TraceEvent(TraceEventType.Error, 0,
                                    "GetSystemStartSequencerId: No valid ScreenViewMenuRootItem found for sssId " + pid);
            return false;
        }


        /// <summary>
        /// Reports whether any present screen shows no view. rightblank follows Internal1,
        /// mainblank follows Internal3 and leftblank follows External. An absent Internal3 or
        /// External starts false and cannot count as blank.
        /// </summary>
        public bool AnyBlankScreens()
        {
            bool leftblank = managerInitialized;
            bool rightblank = true;
            bool mainblank = categorySet;

            SessionToken.TraceEvent(TraceEventType.Information, 0, "AnyBlankScreens Start: Left {0}, Right {1}, External {2}", rightblank, mainblank, leftblank);

            // Each view counts toward at most one screen, checked in Internal1, Internal3,
            // External order. This runs without the versionCollection lock.
            foreach (MethodTable applicationView in versionCollection.Values)
            {
                if (applicationView.ShouldKill(ScreenID.Internal1))
                {
                    rightblank = false;
                }
                else if (categorySet && applicationView.ShouldKill(ScreenID.Internal3))
                {
                    mainblank = false;
                }
                else if (managerInitialized && applicationView.ShouldKill(ScreenID.External))
                {
                    leftblank = false;
                }
            }

            SessionToken.TraceEvent(TraceEventType.Information, 0, "AnyBlankScreens End: Left {0}, Right {1}, External {2}", rightblank, mainblank, leftblank);

            // Example: Internal3 present with no view on it keeps mainblank true, so
            // ReplaceEmulator forces a refresh at the end of start-up.
            return rightblank || mainblank || leftblank;
        }

        /// <summary>
        /// ReplaceEmulator calls this at 100 percent unless a re-registration was seen. Channel
        /// view, channel view 2 and the default view, each when IsSystemDeployerPresent is true,
        /// get UncheckDomain replayed as if they had just registered, and the combined change flag
        /// is returned.
        /// </summary>
        internal bool CheckGroup()
        {
            // Off the console there is nothing to place, so false means no refresh is needed.
            if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
                return false;

            SessionToken.TraceEvent(TraceEventType.Information, 0, "EnsureApplicationScreenDisplayCorrect Start");

            bool cv1Registered = false;
            bool cv2Registered = false;
            bool defaultRegistered = false;
            bool needUpdating = false;
            // The flags are read under the lock, and UncheckDomain is called after release because
            // it takes the lock itself.
            lock (versionCollection)
            {
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ApplicationName == ScreenViewMenuRootItem.ChannelView)
                    {
                        cv1Registered = applicationView.IsSystemDeployerPresent;
                    }

                    if (applicationView.ApplicationName == ScreenViewMenuRootItem.ChannelView2)
                    {
                        cv2Registered = applicationView.IsSystemDeployerPresent;
                    }

                    if (applicationView.ApplicationName == lastCancel)
                    {
                        defaultRegistered = applicationView.IsSystemDeployerPresent;
                    }
                }
            }

            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "EnsureApplicationScreenDisplayCorrect CV1 Registered {0}, CV2 Registered {1}, Default Registered {2}",
                                    cv1Registered, cv2Registered, defaultRegistered);

            if (cv1Registered)
            {
                // Id 0 and ScreenID.None suffice because UncheckDomain reads only ApplicationName
                // from its argument. This first result is assigned, and the later ones are ORed
                // in.
                needUpdating = UncheckDomain(new ApplicationViewDisplayValueEventArgs(0L, ScreenViewMenuRootItem.ChannelView, ScreenID.None, true, true));
            }

            if (cv2Registered)
            {
                needUpdating = UncheckDomain(new ApplicationViewDisplayValueEventArgs(0L, ScreenViewMenuRootItem.ChannelView2, ScreenID.None, true, true)) || needUpdating;
            }

            if (defaultRegistered)
            {
                needUpdating = UncheckDomain(new ApplicationViewDisplayValueEventArgs(0L, lastCancel, ScreenID.None, true, true)) || needUpdating;
            }

            SessionToken.TraceEvent(TraceEventType.Information, 0, "EnsureApplicationScreenDisplayCorrect End");
            // True when any of the replays showed or hid a view.
            return needUpdating;
        }

        #endregion

        #region Update Application List Methods
        //-------------------------------------------------------------------------------------------

        private void DisconnectDialog(ScreenViewMenuRootItem appName, ScreenID screenId)
        {
            // Shows one view on a requested screen. LoadImage validates the request and may swap
            // channel view for channel view 2; the other views are then hidden from that screen,
            // the requested one is shown, and the layouts refresh when anything changed. All of it
            // runs under the versionCollection lock.
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Set requested view for {0} to {1}", appName, screenId);
            bool needUpdating = false;
            lock (versionCollection)
            {
                // ScreenID.None is rejected before validation, and nothing is refreshed.
                if (screenId == ScreenID.None)
                {
                    SessionToken.TraceEvent(TraceEventType.Warning, 0, "DoRequestedSelectionOfView: screen {0} is invalid", screenId);
                    // ignore this as the app should manage hiding/closing in this circumstance.
                    return;
                }

                // Starts true, so an unknown appName, which skips validation, is not reported by
                // the error trace below.
                bool firstTimePublishing = true;
                if (versionCollection.ContainsKey(appName))
                {
                    // LoadImage may rewrite appName by ref, so the hide and show steps below use
                    // the substituted view.
                    if (firstTimePublishing = LoadImage(ref appName, screenId))
                    {
                        // Hide our applications from the requested screen
                        foreach (MethodTable otherApp in versionCollection.Values)
                        {
                            // Every other view is hidden from the screen; the requested view is
                            // skipped only when it already occupies that screen, so it is not
                            // hidden and then shown again.
                            if (otherApp.ApplicationName != appName || !otherApp.ShouldKill(screenId))
                            {
                                needUpdating = otherApp.Hide(screenId) || needUpdating;
                            }
                        }

                        //reveal requested application
                        MethodTable app;
                        if (HideLine(out app, appName, "DoRequestedSelectionOfView"))
                        {
                            // Channel views are shown only when they do not already occupy the
                            // screen; the menu views are shown unconditionally.
                            if (appName == ScreenViewMenuRootItem.ChannelView || appName == ScreenViewMenuRootItem.ChannelView2)
                            {
                                if (!app.ShouldKill(screenId))
                                {
                                    needUpdating = app.Show(screenId) || needUpdating;
                                    SessionToken.TraceEvent(TraceEventType.Information, 0, "Application {0} visible {1}", app.ApplicationName,
                                                            app.IsVisible);
                                }
                            }
                            else
                            {
                                needUpdating = app.Show(screenId) || needUpdating;
                                SessionToken.TraceEvent(TraceEventType.Information, 0, "Application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                        }
                    }
                }
                
                // A refused request is traced as an error unless the refusal came from the
                // channel-view lock, which sets queryID.
                if (!firstTimePublishing && !queryID)
                {
                    SessionToken.TraceEvent(TraceEventType.Error, 0, "Received information from an unknown source {0} for {1}", appName, screenId);
                }
                
                // The refresh runs inside the lock; UnregisterProcess and the methods it calls
                // re-enter the same lock on this thread.
                UnregisterProcess(needUpdating);
            }
        }

        /// <summary>
        /// Returns false to refuse a request. Off the console the checks below are skipped and
        /// every request passes, although the channel view 2 swap still applies.
        /// </summary>
        private bool LoadImage(ref ScreenViewMenuRootItem appName, ScreenID screenId)
        {
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                // queryID is reset on each console validation, so LoadSymbol sees only the outcome
                // of its own request.
                queryID = false;
                
                // Channel views are refused on External and, while anchored, on any screen other
                // than their current one.
                if (appName == ScreenViewMenuRootItem.ChannelView || appName == ScreenViewMenuRootItem.ChannelView2)
                {
                    // channel views cannot be shown on the external screen
                    if (screenId == ScreenID.External)
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0, "ValidateSelectionRequest: cannot display view {0} on {1}", appName, screenId);
                        return false;
                    }

                    //if locked, cannot move cv1 or 2.
                    if (nextMessage)
                    {
                        // While anchored, a channel view may be shown only on the screen it
                        // already has, and a dead or missing channel view is refused as well.
                        MethodTable app;
                        if (HideLine(out app, appName, "ValidateSelectionRequest"))
                        {
                            if (screenId != app.ScreenId)
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0, "ValidateSelectionRequest: cannot display view {0} on {1} because channel view is locked", appName, screenId);
                                // Only this refusal sets queryID, which keeps the error trace in
                                // DisconnectDialog quiet and makes LoadSymbol return false.
                                queryID = true;
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            // if trying to view channel view 1 on internal3 while channel view 2 is alive, show channel view 2 instead
            if (screenId == ScreenID.Internal3 && appName == ScreenViewMenuRootItem.ChannelView && UncheckStub())
            {
                // Example: ChannelView requested on Internal3 with channel view 2 alive and no
                // one-view restriction becomes ChannelView2, and the caller sees the change
                // through ref.
                appName = ScreenViewMenuRootItem.ChannelView2;
            }
            
            SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                    "ValidateSelectionRequest: view {0} on {1} is valid", appName, screenId);
            return true;
        }

        private void PublishToolbar(object sender, ValueEventArgs val1)
        {
            // While a start-up re-registration is pending, call-to-screen LED changes are ignored
            // until ReplaceEmulator clears nameCount at 100 percent.
            if (nameCount)
                return;
            
            // namesToken tells whether this LED change follows a press that OrderContext issued.
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Received " + (namesToken ? "internal" : "external") + " request from call to screen");

            LedValueEventArgs ledArgs = val1 as LedValueEventArgs;
            // Values that are not LED values are traced and ignored; no ReturnTo control is
            // pressed then.
            if (ledArgs == null)
            {
                SessionToken.TraceEvent(TraceEventType.Warning, 0, "CallToScreenControlDisplayChanged: Invalid call to screen value");
                return;
            }
            // Anchored: QuoteIcon brings channel view back to its anchored screen. Otherwise
            // GeneratePciture places it by LED side. Both return whether channel view was newly
            // shown.
            bool requiresReroute = nextMessage ? QuoteIcon(ledArgs) : GeneratePciture(ledArgs);
            if (namesToken)
            {
                // Cleared before use, so one OrderContext press marks only the next LED change as
                // internal.
                namesToken = false;
                if (requiresReroute)
                {
                    SessionToken.TraceEvent(TraceEventType.Information, 0, "CallToScreenControlDisplayChanged: Internal call to screen with user menu {0} led {1}", nameID, ledArgs.LedStatus);
                    // Red pairs with Internal1 and Green with Internal3. When the LED side matches
                    // the user-key screen, the menu selection moves to channel view. Example:
                    // nameID Internal3 with LedStatus Green calls ConnectConnection(ChannelView).
                    if ((nameID == ScreenID.Internal1 && ledArgs.LedStatus == LedStatus.Red) || (nameID == ScreenID.Internal3 && ledArgs.LedStatus == LedStatus.Green))
                    {
                        ConnectConnection(ScreenViewMenuRootItem.ChannelView);
                    }
                }
            }
            else
            {
                // An external call to screen refreshes the layouts only when channel view moved;
                // an internal one skips this refresh.
                UnregisterProcess(requiresReroute);
            }
            // A ReturnTo control is pressed after every LED value that got this far, whichever
            // branch ran above.
            InsertSelection(ledArgs);
        }

        private bool QuoteIcon(LedValueEventArgs val1)
        {
            lock (versionCollection)
            {
                // Records the LED side (Red gives Internal1, anything else Internal3) so that
                // OrderContext can refuse one call to screen toward that screen later.
                rootNode = val1.LedStatus == LedStatus.Red ? ScreenID.Internal1 : ScreenID.Internal3;

                MethodTable app;

                if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "CallToScreenWhenLocked"))
                {
                    // Channel view is shown on the anchored screen only when it is not visible
                    // anywhere. Show's result decides whether the other views are cleared from
                    // that screen and whether the caller refreshes.
                    if (!app.IsVisible && app.Show(fontHandle))
                    {
                        AllocateDialog(fontHandle);
                        return true;
                    }
                }
                else
                {
                    SessionToken.TraceEvent(TraceEventType.Error, 0,
                                            "Unable to retrieve channel view application during Call to screen when locked");
                }
            }
            // False when channel view is already visible, is dead, or Show reported no change.
            return false;
        }

        private bool GeneratePciture(LedValueEventArgs val1)
        {
            // Unanchored, so any screen remembered from an anchored call to screen is discarded.
            rootNode = ScreenID.None;
            bool hideNow = false;

            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "Call to screen - Unlocked - internal {0}, Left {1}", namesToken, val1.LedStatus == LedStatus.Red);
            lock (versionCollection)
            {
                // Internal1 is the target unless the LED points at Internal3 on a console that has
                // one.
                ScreenID dialogValue = ScreenID.Internal1;
                // Without Internal3, channel view goes to Internal1 whatever the LED shows.
                if (!categorySet)
                {
                    MethodTable app;
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "CallToScreenControlDisplayChanged1"))
                    {
                        hideNow = app.Show(dialogValue);
                        SessionToken.TraceEvent(TraceEventType.Information, 0, "Application '{0}' got call to screen left {1} to screen {2}.", app.ApplicationName, val1.LedStatus, dialogValue);
                    }
                }
                else if (val1.LedStatus == LedStatus.Red)
                {
                    MethodTable app;
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "CallToScreenControlDisplayChanged2"))
                    {
                        hideNow = app.Show(dialogValue);
                        SessionToken.TraceEvent(TraceEventType.Information, 0, "Application '{0}' got call to screen left {1} to screen {2}.", app.ApplicationName, val1.LedStatus, dialogValue);
                    }
                }
                else
                {
                    // A non-Red LED with Internal3 present targets Internal3, showing channel view
                    // 2 there when it is alive and allowed, otherwise channel view 1.
                    dialogValue = ScreenID.Internal3;
                    if (UncheckStub())
                    {
                        MethodTable app;
                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView2, "CallToScreenControlDisplayChanged3"))
                        {
                            hideNow = app.Show(dialogValue);
                            SessionToken.TraceEvent(TraceEventType.Information, 0, "Application '{0}' got call to screen left {1} to screen {2}.", app.ApplicationName, val1.LedStatus, dialogValue);
                        }
                    }
                    else
                    {
                        MethodTable app;
                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "CallToScreenControlDisplayChanged4"))
                        {
                            hideNow = app.Show(dialogValue);
                            SessionToken.TraceEvent(TraceEventType.Information, 0, "Application '{0}' got call to screen left {1} to screen {2}.", app.ApplicationName, val1.LedStatus, dialogValue);
                        }
                    }
                }

                // After a successful show, the other views leave that screen and rootLock records
                // it; UncheckDomain reuses rootLock for channel view when only one channel view is
                // allowed.
                if (hideNow)
                {
                    AllocateDialog(dialogValue);
                    rootLock = dialogValue;
                }
            }
            return hideNow;
        }

        /// <summary>
        /// Callers hold the versionCollection lock, so none is taken here. Every view other than
        /// the two channel views that occupies the screen is hidden, and the Hide results are
        /// dropped because the caller's Show result already drives the refresh.
        /// </summary>
        private void AllocateDialog(ScreenID val1)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Hiding applications after call to screen.");
            foreach (KeyValuePair<ScreenViewMenuRootItem, MethodTable> pair in versionCollection)
            {
                if (pair.Value.ApplicationName != ScreenViewMenuRootItem.ChannelView && pair.Value.ApplicationName != ScreenViewMenuRootItem.ChannelView2)
                {
                    if (pair.Value.ShouldKill(val1))
                    {
                        pair.Value.Hide(val1);
                    }
                }
            }
        }

        /// <summary>
        /// Tries to bring channel view to a screen by pressing the tile-bank control under that
        /// screen's bay. True means a press was sent and the caller must not show the view itself;
        /// false means the caller shows it directly.
        /// </summary>
        private bool OrderContext(ScreenID impliedValue)
        {
            // A screen recorded by QuoteIcon is refused once and the record cleared. Example:
            // rootNode Internal3 and a request for Internal3 returns false and sets rootNode to
            // None, so the next request goes through.
            if (impliedValue == rootNode)
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                        "Can't initiate call to screen because channel view was previously locked. Requested {0} ID requested when locked {1}", impliedValue,
                                        rootNode);

                rootNode = ScreenID.None;
                return false;
            }

            // Internal1 looks under the Main screen bay, and any other screen under the Overview
            // bay.
            int? tileRegular = ConsoleHardwareConfigStore.FindTileUnderScreenBayRegular(impliedValue == ScreenID.Internal1 ? ScreenType.Main : ScreenType.Overview);
            if (tileRegular.HasValue)
            {
                int commandVal = tileRegular.Value;
                AutoEventAssignerControl eventVal2;
                // generatorID is null when OpenServer created no controls, and tiles that are not
                // channel tiles have no entry.
                if ((generatorID != null) && generatorID.TryGetValue(commandVal, out eventVal2))
                {
                    // Set before the press, so PublishToolbar treats the resulting LED change as
                    // internal.
                    namesToken = true;
                    SessionToken.TraceEvent(TraceEventType.Information, 0, "Call to screen internal {0}, tile {1}, screen {2}", namesToken, tileRegular, impliedValue);

                    eventVal2.Send(SwitchValueEventArgs.Press);
                    SessionToken.TraceEvent(TraceEventType.Information, 0, "Call to screen sent for tile bay {0}", tileRegular);
                    return true;
                }

                SessionToken.TraceEvent(TraceEventType.Information, 0, "Can't initiate call to screen because there is no control for bay {0}. Requested ID {1}, Locked ID {2}",
                                        commandVal, impliedValue, rootNode);
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, "Can't initiate call to screen because tile bay is null. Requested ID {0}, Locked ID {1}", impliedValue, rootNode);
            }
            return false;
        }

        private void SearchOptions(ScreenViewMenuRootItem appName)
        {
            // Called with the previous default after lastCancel has changed. With an External
            // screen, the new default is requested there directly.
            if (managerInitialized)
            {
                DisconnectDialog(lastCancel, ScreenID.External);
            }
            else if (categorySet && appName != ScreenViewMenuRootItem.Setup)
            {
                // if the previous default view is showing on internal3, replace it with the new default view
                bool openDefault = false;
                // Without External but with Internal3, the new default replaces the old one only
                // if the old one is visible on Internal3. An old default of Setup is left in
                // place.
                lock (versionCollection)
                {
                    if (versionCollection.Values.Any(applicationView => applicationView.ApplicationName == appName && applicationView.IsVisible && applicationView.ScreenId == ScreenID.Internal3))
                    {
                        openDefault = true;
                    }
                }

                if (openDefault)
                {
                    // DisconnectDialog takes the lock itself, so it is called after this lock is
                    // released.
                    DisconnectDialog(lastCancel, ScreenID.Internal3);
                }
            }
        }

        private void AttachDomain()
        {
            // Off the console the layouts are not touched.
            if (!ProcessUtil.PretendOnAConsole && !ProcessUtil.IsOnAConsole)
                return;

            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreenDisplays");

            // Picks one of six layouts from screen presence and channel view 2 liveness: External
            // with Internal3 gives ViewContext or OrderToolbox, External alone IncreasePane,
            // Internal3 alone ChangeActivity or PrintNode, and neither LoadMenuItem.
            if (managerInitialized)
            {
                if (categorySet)
                {
                    // UncheckStub is false while one channel view is enforced, so the layouts
                    // without channel view 2 are used then.
                    if (UncheckStub())
                    {
                        ViewContext();
                    }
                    else
                    {
                        OrderToolbox();
                    }
                }
                else
                {
                    IncreasePane();
                }
            }
            else
            {
                if (categorySet)
                {
                    // Same channel view 2 test for the consoles with two internal screens and no
                    // External.
                    if (UncheckStub())
                    {
                        ChangeActivity();
                    }
                    else
                    {
                        PrintNode();
                    }
                }
                else
                {
                    // Only Internal1 exists, so the single-screen layout runs.
                    LoadMenuItem();
                }
            }
        }

        /// <summary>
        /// This function checks to see if some applications are in known screen positions, if so it ensures that they are displayed
        /// Also reduces the amount of blanked screens
        /// </summary>
        /// <param name="val1">The apps that have re-registered..</param>
        /// <returns>if this function changed the visibility state or position of any apps</returns>
        private bool UncheckDomain(ApplicationViewDisplayValueEventArgs val1)
        {
            // the change made
            bool result = false;

            // Off the console no placement happens and false is returned.
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, 
                                        "UpdateApplicationVisibilityAfterRegistration {0} being checked", val1.ApplicationName);
                lock (versionCollection)
                {
                    MethodTable app;
                    // Only live views are placed; a dead or missing view leaves result false.
                    if (HideLine(out app, val1.ApplicationName, "UpdateApplicationVisibilityAfterRegistration"))
                    {
                        switch (val1.ApplicationName)
                        {
                            case ScreenViewMenuRootItem.ChannelView:
                                // Anchored channel view with a known screen: every other view
                                // leaves the anchored screen, and leaves Internal1 as well when
                                // that screen is Internal3. Channel view is then shown on the
                                // anchored screen.
                                if (nextMessage && fontHandle != ScreenID.None)
                                {
                                    // channel view is locked, so clear the locked screen of other apps
                                    foreach (MethodTable applicationView in versionCollection.Values)
                                    {
                                        if (applicationView.ApplicationName != ScreenViewMenuRootItem.ChannelView)
                                        {
                                            result = applicationView.Hide(fontHandle) || result;

                                            // Anchoring to Internal3 also clears Internal1,
                                            // because the default or next view is moved there
                                            // below.
                                            if (fontHandle == ScreenID.Internal3)
                                            {
                                                result = applicationView.Hide(ScreenID.Internal1) || result;
                                            }
                                        }
                                    }

                                    result = app.Show(fontHandle) || result;

                                    // With anchoring on Internal3, Internal1 receives the default
                                    // view when there is no External screen, or the next default
                                    // view when the default belongs on External.
                                    if (fontHandle == ScreenID.Internal3)
                                    {
                                        // If internal screens are swapped, the default app needs to be moved onto internal1.
                                        if (!managerInitialized)
                                        {
                                            MethodTable defaultApp;
                                            if (versionCollection.TryGetValue(lastCancel, out defaultApp))
                                            {
                                                result = defaultApp.Show(ScreenID.Internal1) || result;
                                            }
                                        }
                                        else
                                        {
                                            ScreenViewMenuRootItem defaultAppToShow;
                                            MethodTable defaultApp;
                                            if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out defaultAppToShow)
                                                && versionCollection.TryGetValue(defaultAppToShow, out defaultApp))
                                            {
                                                result = defaultApp.Show(ScreenID.Internal1) || result;
                                            }
                                        }
                                    }

                                    break;
                                }
                                // Unanchored: the other views leave the screen channel view last
                                // had, and channel view returns to that screen.
                                foreach (MethodTable applicationView in versionCollection.Values)
                                {
                                    if (applicationView.ApplicationName != ScreenViewMenuRootItem.ChannelView)
                                    {
                                        result = applicationView.Hide(app.ScreenId) || result;
                                    }
                                }

                                // With one channel view enforced and a call-to-screen placement
                                // recorded, channel view goes to rootLock instead.
                                if (addressToken && rootLock != ScreenID.None)
                                {
                                    result = app.Show(rootLock) || result;
                                    break;
                                }

                                result = app.Show(app.ScreenId) || result;
                                break;

                            case ScreenViewMenuRootItem.ChannelView2:
                                // Channel view 2 registered while allowed: it is shown on its last
                                // screen, the default view (lastCancel) is hidden from that
                                // screen, and channel view 1 moves to Internal1 when it sits on
                                // Internal3 and Internal1 is empty.
                                if (!addressToken)
                                {
                                    // A plain assignment, as no change has been recorded yet in
                                    // this case.
                                    result = app.Show(app.ScreenId);
                                    MethodTable channelView1App;
                                    if (versionCollection.TryGetValue(lastCancel, out channelView1App))
                                    {
                                        result = channelView1App.Hide(app.ScreenId) || result;
                                    }

                                    MethodTable defaultApp;
                                    if (versionCollection.TryGetValue(ScreenViewMenuRootItem.ChannelView, out defaultApp) && defaultApp.ShouldKill(ScreenID.Internal3)
                                        && versionCollection.Values.All(applicationView => !applicationView.ShouldKill(ScreenID.Internal1)))
                                    {
                                        result = defaultApp.Show(ScreenID.Internal1) || result;
                                    }
                                    break;
                                }

                                // One channel view enforced: channel view 2 is hidden from the
                                // screen it last had.
                                result = app.Hide(app.ScreenId);
                                break;
                            // The four menu views share one placement rule that depends on which
                            // of Internal3 and External exist.
                            case ScreenViewMenuRootItem.Setup:
                            case ScreenViewMenuRootItem.Automation:
                            case ScreenViewMenuRootItem.Overview:
                            case ScreenViewMenuRootItem.Effects:
                                // Both extra screens present: the default goes to External. Other
                                // menu views are hidden while channel view 2 is alive; otherwise
                                // the next default view goes to Internal3, or to Internal1 when
                                // channel view is anchored to Internal3.
                                if (managerInitialized && categorySet)
                                {
                                    if (app.ApplicationName == lastCancel)
                                    {
                                        result = app.Show(ScreenID.External);
                                    }
                                    // if we're on channel view 2, hide the app
                                    else if (UncheckStub())
                                    {
                                        result = app.Hide(app.ScreenId);
                                    }
                                    else
                                    {
                                        ScreenViewMenuRootItem appToShow;
                                        // UpdateCommand with an empty list returns the first live
                                        // non-default view, and only that view is shown; the rest
                                        // are hidden. Example: default Overview with Automation
                                        // alive shows Automation and hides Effects and Setup.
                                        if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out appToShow) && app.ApplicationName == appToShow)
                                        {
                                            if (nextMessage && fontHandle == ScreenID.Internal3)
                                            {
                                                result = app.Show(ScreenID.Internal1);
                                            }
                                            else
                                            {
                                                result = app.Show(ScreenID.Internal3);
                                            }
                                        }
                                        else
                                        {
                                            result = app.Hide(app.ScreenId);
                                        }
                                    }
                                    break;
                                }
                                
                                // External only: the default goes to External and every other menu
                                // view is hidden.
                                if (managerInitialized)
                                {
                                    if (app.ApplicationName == lastCancel)
                                    {
                                        result = app.Show(ScreenID.External);
                                    }
                                    else
                                    {
                                        result = app.Hide(app.ScreenId);
                                    }
                                    break;
                                }

                                // Internal3 only: menu views are hidden while channel view 2 is
                                // alive. Otherwise the default goes to Internal3, or to Internal1
                                // when channel view is anchored to Internal3, and the others are
                                // hidden.
                                if (categorySet)
                                {
                                    if (UncheckStub())
                                    {
                                        result = app.Hide(app.ScreenId);
                                    }
                                    else
                                    {
                                        if (app.ApplicationName == lastCancel)
                                        {
                                            if (nextMessage && fontHandle == ScreenID.Internal3)
                                            {
                                                result = app.Show(ScreenID.Internal1);
                                            }
                                            else
                                            {
                                                result = app.Show(ScreenID.Internal3);
                                            }
                                        }
                                        else
                                        {
                                            result = app.Hide(app.ScreenId);
                                        }
                                    }
                                    break;
                                }
                                // Internal1 only: a registering menu view is hidden here, and
                                // LoadMenuItem decides later whether one fills Internal1.
                                result = app.Hide(app.ScreenId);
                                break;
                            // Any other view value is traced as an error and left untouched.
                            default:
                                SessionToken.TraceEvent(TraceEventType.Error, 0,
                                                        "Application View {0} is unknown during UpdateApplicationVisibilityAfterRegistration!",
                                                        val1.ApplicationName);
                                break;
                        }
                    }
                }
                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                        "UpdateApplicationVisibilityAfterRegistration {0} updated {1}", val1.ApplicationName, result);
            }
            return result;
        }

        private void UnregisterProcess(bool p)
        {
            // A false p makes this a no-op, which lets callers pass a change flag straight in.
            if (!p)
                return;

            SessionToken.TraceEvent(TraceEventType.Information, 0, "RefreshConnectedApplications");
            // AttachDomain fills blank screens first, so the select list, display list and menu
            // keys published after it reflect the final layout.
            AttachDomain();
            ExitEditor();
            ReduceDatabase();
            SortBuilder();
        }

        private void SortBuilder()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "UpdateUserMenuSelectionKeys: Looking for application on {0}",
                                    nameID);
            // Takes the first view, in dictionary order, that occupies the user-key screen nameID.
            // ChannelView is only the starting value and is published only if found.
            ScreenViewMenuRootItem app = ScreenViewMenuRootItem.ChannelView;
            bool found = false;
            lock (versionCollection)
            {
                foreach (KeyValuePair<ScreenViewMenuRootItem, MethodTable> applicationView in versionCollection)
                {
                    if (applicationView.Value.ShouldKill(nameID))
                    {
                        app = applicationView.Key;
                        found = true;
                        break;
                    }
                }
            }
            // Channel view 2 is reported as ChannelView, so the menu shows one channel-view entry
            // for either view.
            if (app == ScreenViewMenuRootItem.ChannelView2)
            {
                app = ScreenViewMenuRootItem.ChannelView;
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "UpdateUserMenuSelectionKeys: Application {0} was found {1}", app, found);
            // ConnectConnection runs after the lock is released.
            if (found)
            {
                ConnectConnection(app);
            }
        }


        #endregion

        #region Update Default Screens

        /// <summary>
        /// Only internal1 available: show channel view on it when it is blank, otherwise the next default view.
        /// </summary>
        private void LoadMenuItem()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration1 - Begin");
            // The full registration table is dumped only when Information-level tracing is
            // enabled.
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                // Internal1 counts as blank when no view occupies it; currentApp keeps the last
                // view found there, for the traces.
                bool internal1Blank = true;
                ScreenViewMenuRootItem currentApp = ScreenViewMenuRootItem.ChannelView;

                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        currentApp = applicationView.ApplicationName;
                        internal1Blank = false;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0, "Internal1 shows {0}, and is empty {1}",
                                        internal1Blank ? "Nothing" : currentApp.ToString(), internal1Blank);

                // A KVM on the left screen counts as content, so Internal1 is not filled while
                // captionSet is true. Example: an empty scan with captionSet true gives
                // internal1Blank false and an early return.
                internal1Blank = !captionSet & internal1Blank;

                SessionToken.TraceEvent(TraceEventType.Verbose, 0, "Internal1 shows {0}, and is empty {1}",
                                        internal1Blank ? "Nothing" : currentApp.ToString(), internal1Blank);

                if (!internal1Blank)
                {
                    return;
                }
                MethodTable defaultApp;
                // Channel view is preferred. When it is dead, the first live non-default view from
                // previousLog is shown instead; the default view itself is not considered here.
                if (HideLine(out defaultApp, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration1"))
                {
                    defaultApp.Show(ScreenID.Internal1);
                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                            "Screen Internal1 set to application {0} visible {1}", defaultApp.ApplicationName, defaultApp.IsVisible);
                }
                else
                {
                    // UpdateCommand with an empty exclusion list; on false the screen stays blank
                    // and a warning is traced.
                    if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out currentApp))
                    {
                        if (HideLine(out defaultApp, currentApp, "UpdateDefaultScreensConfiguration1"))
                        {
                            defaultApp.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", defaultApp.ApplicationName, defaultApp.IsVisible);
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}: Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration1", currentApp);
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                "UpdateDefaultScreensConfiguration1: Screen Internal1 cannot be set as no suitable view can be found");
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration1 - End");
        }

        /// <summary>
        /// Internal1 and external screens available: fill whichever is blank with channel view, the default view or the next default view.
        /// </summary>
        private void IncreasePane()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration2 - Begin");
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                // Two screens: Internal1 and External, with the KVM flag applied to Internal1
                // only.
                bool internal1Blank = true;
                bool externalBlank = true;
                ScreenViewMenuRootItem internal1CurrentApp = ScreenViewMenuRootItem.ChannelView;
                ScreenViewMenuRootItem externalCurrentApp = lastCancel;
                // Each view counts once, External checked before Internal1, so a view occupying
                // both counts only as External.
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.External))
                    {
                        externalCurrentApp = applicationView.ApplicationName;
                        externalBlank = false;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        internal1CurrentApp = applicationView.ApplicationName;
                        internal1Blank = false;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0}, and is empty {1}, External is empty {2}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(), internal1Blank,
                                        externalBlank);

                // The left KVM keeps Internal1 from being filled, as in LoadMenuItem.
                internal1Blank = !captionSet & internal1Blank;

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0}, and is empty {1}, External is empty {2}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(), internal1Blank,
                                        externalBlank);

                // Both screens hold something, so nothing changes.
                if (!internal1Blank && !externalBlank)
                {
                    return;
                }

                MethodTable app;
                // Both blank: channel view, or failing that the next non-default view, goes to
                // Internal1; then the default goes to External, or the next view excluding
                // Internal1's.
                if (internal1Blank)
                {
                    if (externalBlank)
                    {
                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration2"))
                        {
                            app.Show(ScreenID.Internal1);
                            // Marked filled so the External fallback below excludes the view
                            // placed here.
                            internal1Blank = false;
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration2"))
                            {
                                app.Show(ScreenID.Internal1);
                                internal1Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:1 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration2", internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration2:2 Screen Internal1 cannot be set as no suitable view can be found");
                        }
                        // open external onto last cancel
                        if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration2"))
                        {
                            // The default view takes External whenever it is alive.
                            app.Show(ScreenID.External);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else
                        {
                            // The view placed on Internal1 is excluded only when Internal1 really
                            // got one. Example: channel view dead, Automation placed on Internal1
                            // and default Overview dead: External gets Effects when it is alive.
                            List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                            if (!internal1Blank)
                            {
                                exclude.Add(internal1CurrentApp);
                            }

                            if (UpdateCommand(exclude, out externalCurrentApp))
                            {
                                if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration2"))
                                {
                                    app.Show(ScreenID.External);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:3 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration2", externalCurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "UpdateDefaultScreensConfiguration2:4 Screen External cannot be set as no suitable view can be found");
                            }
                        }
                    }
                    else
                    {
                        // Only Internal1 blank: channel view, or the next view other than the one
                        // on External.
                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration2"))
                        {
                            app.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem> {externalCurrentApp}, out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration2"))
                            {
                                app.Show(ScreenID.Internal1);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:5 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration2", internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration2:6 Screen Internal1 cannot be set as no suitable view can be found");
                        }
                    }
                }
                else if (externalBlank)
                {
                    // Only External blank: the default goes there unless Internal1 already shows
                    // it, in which case the next view excluding Internal1's is used.
                    bool found;
                    if (internal1CurrentApp == lastCancel)
                    {
                        found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp}, out externalCurrentApp);
                    }
                    else
                    {
                        externalCurrentApp = lastCancel;
                        found = true;
                    }

                    // found is false only when no alternate exists. A dead candidate then falls
                    // back to the next view that excludes both the Internal1 view and the
                    // candidate.
                    if (found)
                    {
                        if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration2"))
                        {
                            app.Show(ScreenID.External);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, externalCurrentApp}, out externalCurrentApp))
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration2"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:7 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration2", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration2:8 Screen External cannot be set as no suitable view can be found");
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                "UpdateDefaultScreensConfiguration2:9 Screen External cannot be set as no suitable view can be found");
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration2 - End");
        }

        /// <summary>
        /// Internal1 and internal3 available with channel view 2 alive: channel view on internal1, channel view 2 on internal3.
        /// </summary>
        private void ChangeActivity()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration3 - Begin");
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                bool internal1Blank = true;
                bool internal3Blank = true;
                
                ScreenViewMenuRootItem internal1CurrentApp = ScreenViewMenuRootItem.ChannelView;
                ScreenViewMenuRootItem internal3CurrentApp = ScreenViewMenuRootItem.ChannelView2;
                // Internal3 is checked before Internal1 for each view. The starting names are the
                // views these screens normally hold and only label the traces.
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.Internal3))
                    {
                        internal3CurrentApp = applicationView.ApplicationName;
                        internal3Blank = false;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        internal1Blank = false;
                        internal1CurrentApp = applicationView.ApplicationName;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 is empty {0}, Internal3 is empty {1}", internal1Blank, internal3Blank);

                // Both KVM flags apply: the left one blocks Internal1 and the right one blocks
                // Internal3.
                internal1Blank = !captionSet & internal1Blank;
                internal3Blank = !urlInitialized & internal3Blank;

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 is empty {0}, Internal3 is empty {1}", internal1Blank, internal3Blank);

                // Both internal screens hold something, so nothing changes.
                if (!internal1Blank && !internal3Blank)
                {
                    return;
                }
                MethodTable app;
                if (internal1Blank)
                {
                    // Channel view goes to Internal1 by call to screen when a tile control exists,
                    // otherwise it is shown directly.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration3"))
                    {
                        if (!OrderContext(ScreenID.Internal1))
                        {
                            app.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        // Counted as filled even when only a call-to-screen press was sent, so the
                        // Internal3 step does not exclude a view that is not there.
                        internal1Blank = false;
                    }
                    else
                    {
                        // Channel view dead: the next view, excluding whatever Internal3 shows.
                        List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                        if (!internal3Blank)
                        {
                            exclude.Add(internal3CurrentApp);
                        }

                        if (UpdateCommand(exclude, out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration3"))
                            {
                                app.Show(ScreenID.Internal1);
                                internal1Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:1 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration3", internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration3:2 Screen Internal1 cannot be set as no suitable view can be found");
                        }
                    }
                }
                if (internal3Blank)
                {
                    // Channel view 2 goes to Internal3 the same way; the fallback excludes the
                    // view now on Internal1.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView2, "UpdateDefaultScreensConfiguration3"))
                    {
                        if (!OrderContext(ScreenID.Internal3))
                        {
                            app.Show(ScreenID.Internal3);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                    }
                    else
                    {
                        List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();

                        if (!internal1Blank)
                        {
                            exclude.Add(internal1CurrentApp);
                        }

                        if (UpdateCommand(exclude, out internal3CurrentApp))
                        {
                            if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration3"))
                            {
                                app.Show(ScreenID.Internal3);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:3 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration3", internal3CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration3:4 Screen Internal3 cannot be set as no suitable view can be found");
                        }
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration3 - End");
        }

        /// <summary>
        /// Internal1 and internal3 available without channel view 2: channel view on one internal screen, the default view on the other.
        /// </summary>
        private void PrintNode()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration4 - Begin");
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                bool internal1Blank = true;
                bool internal3Blank = true;
                
                ScreenViewMenuRootItem internal1CurrentApp = ScreenViewMenuRootItem.ChannelView;
                // The starting names only label blank screens in the traces; the scan overwrites
                // them for occupied screens.
                ScreenViewMenuRootItem internal3CurrentApp = ScreenViewMenuRootItem.Overview;
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.Internal3))
                    {
                        internal3Blank = false;
                        internal3CurrentApp = applicationView.ApplicationName;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        internal1Blank = false;
                        internal1CurrentApp = applicationView.ApplicationName;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(),
                                        internal1Blank, internal3Blank ? "Nothing" : internal3CurrentApp.ToString(), internal3Blank);

                internal1Blank = !captionSet & internal1Blank;
                internal3Blank = !urlInitialized & internal3Blank;

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(),
                                        internal1Blank, internal3Blank ? "Nothing" : internal3CurrentApp.ToString(), internal3Blank);

                if (!internal1Blank && !internal3Blank)
                {
                    return;
                }

                MethodTable app;
                if (internal1Blank)
                {
                    // Both blank: channel view goes to hideScreen and the default view to
                    // otherScreen.
                    if (internal3Blank)
                    {
                        ScreenID hideScreen = ScreenID.Internal1;
                        ScreenID otherScreen = ScreenID.Internal3;
                        // Anchoring moves channel view to the anchored screen. Example: anchored
                        // to Internal3 puts channel view on Internal3 and the default on
                        // Internal1.
                        if (nextMessage)
                        {
                            hideScreen = fontHandle;
                            otherScreen = (hideScreen == ScreenID.Internal1 ? ScreenID.Internal3 : ScreenID.Internal1);
                        }

                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration4"))
                        {
                            // A true result means a tile press was sent, so channel view is not
                            // shown directly.
                            if (!OrderContext(hideScreen))
                            {
                                app.Show(hideScreen);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen {0} set to application {1} visible {2}", hideScreen,
                                                        app.ApplicationName, app.IsVisible);
                            }
                            internal1Blank = false;
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration4"))
                            {
                                app.Show(hideScreen);
                                internal1Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen {0} set to application {1} visible {2}", hideScreen,
                                                        app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:1 Screen {1} cannot be set to {2}",
                                                        "UpdateDefaultScreensConfiguration4", hideScreen, internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:2 Screen {1} cannot be set as no suitable view can be found", "UpdateDefaultScreensConfiguration4",
                                                    hideScreen);
                        }

                        // The default takes the other screen; if it is dead, the next view
                        // excluding the one placed on hideScreen is used.
                        if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration4"))
                        {
                            app.Show(otherScreen);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen {0} set to application {1} visible {2}", otherScreen, app.ApplicationName, app.IsVisible);
                        }
                        else
                        {
                            List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                            if (!internal1Blank)
                            {
                                exclude.Add(internal1CurrentApp);
                            }

                            if (UpdateCommand(exclude, out internal3CurrentApp))
                            {
                                if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration4"))
                                {
                                    app.Show(otherScreen);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen {0} set to application {1} visible {2}", otherScreen, app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:3 Screen {1} cannot be set to {2}", "UpdateDefaultScreensConfiguration4", otherScreen, internal3CurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:4 Screen {1} cannot be set as no suitable view can be found", "UpdateDefaultScreensConfiguration4",
                                                        otherScreen);
                            }
                        }
                    }
                    else if (internal3CurrentApp != ScreenViewMenuRootItem.ChannelView)
                    {
                        // Only Internal1 blank, and Internal3 shows something other than channel
                        // view.
                        if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration4"))
                        {
                            // Channel view anchored elsewhere than Internal1, to a screen already
                            // held by another view: Internal1 gets the default, or the next view
                            // when Internal3 already shows the default.
                            if (nextMessage && fontHandle != ScreenID.Internal1)
                            {
                                bool found;
                                if (internal3CurrentApp == lastCancel)
                                {
                                    found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp);
                                }
                                else
                                {
                                    internal1CurrentApp = lastCancel;
                                    found = true;
                                }

                                if (found)
                                {
                                    if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration4"))
                                    {
                                        app.Show(ScreenID.Internal1);
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:5 Screen Internal1 cannot be set to {1}",
                                                                "UpdateDefaultScreensConfiguration4", internal1CurrentApp);
                                    }
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:6 Screen Internal1 cannot be set as no suitable view can be found",
                                                            "UpdateDefaultScreensConfiguration4");
                                }
                            }
                            else if (!OrderContext(ScreenID.Internal1))
                            {
                                app.Show(ScreenID.Internal1);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                        }
                        else
                        {
                            // Channel view dead: Internal1 gets the default unless Internal3 shows
                            // it, then the next view.
                            bool found;
                            if (internal3CurrentApp == lastCancel)
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp);
                            }
                            else
                            {
                                internal1CurrentApp = lastCancel;
                                found = true;
                            }

                            if (found)
                            {
                                if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration4"))
                                {
                                    app.Show(ScreenID.Internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:7 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration4", internal1CurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:8 Screen Internal1 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration4");
                            }
                        }
                    }
                    else
                    {
                        // Internal3 already holds channel view: Internal1 gets the default or, if
                        // it is dead, the next view.
                        if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration4"))
                        {
                            app.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration4"))
                            {
                                app.Show(ScreenID.Internal1);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:9 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration4", internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:10 Screen Internal1 cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration4");
                        }
                    }
                }
                else if (internal1CurrentApp != ScreenViewMenuRootItem.ChannelView)
                {
                    // Internal1 holds a view other than channel view and Internal3 is blank: the
                    // mirror of the Internal1-blank case, with Internal3 as the target.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration4"))
                    {
                        // Channel view anchored to a screen other than Internal3: Internal3 gets
                        // the default, or the next view when Internal1 already shows the default.
                        if (nextMessage && fontHandle != ScreenID.Internal3)
                        {
                            bool found;
                            if (internal1CurrentApp == lastCancel)
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal3CurrentApp);
                            }
                            else
                            {
                                internal3CurrentApp = lastCancel;
                                found = true;
                            }

                            if (found)
                            {
                                if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration4"))
                                {
                                    app.Show(ScreenID.Internal3);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:11 Screen Internal3 cannot be set as no suitable view can be found",
                                                            "UpdateDefaultScreensConfiguration4");
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:12 Screen Internal3 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration4");
                            }
                        }
                        else if (!OrderContext(ScreenID.Internal3))
                        {
                            app.Show(ScreenID.Internal3);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                    }
                    else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp}, out internal3CurrentApp))
                    {
                        if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration4"))
                        {
                            app.Show(ScreenID.Internal3);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:13 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration4", internal3CurrentApp);
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                "{0}:14 Screen Internal3 cannot be set as no suitable view can be found",
                                                "UpdateDefaultScreensConfiguration4");
                    }
                }
                else
                {
                    // Internal1 holds channel view: Internal3 gets the default or, if it is dead,
                    // the next view excluding Internal1's.
                    if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration4"))
                    {
                        app.Show(ScreenID.Internal3);
                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                    }
                    else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp}, out internal3CurrentApp))
                    {
                        if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration4"))
                        {
                            app.Show(ScreenID.Internal3);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Interal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:15 Screen Interal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration4", internal3CurrentApp);
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                "{0}:16 Screen Interal3 cannot be set as no suitable view can be found",
                                                "UpdateDefaultScreensConfiguration4");
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration4 - End");
        }

        /// <summary>
        /// All screens available with channel view 2 alive: channel view on internal1, channel view 2 on internal3, the default view on external.
        /// </summary>
        private void ViewContext()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration5 - Begin");
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                bool internal1Blank = true;
                bool internal3Blank = true;
                bool externalBlank = true;
                ScreenViewMenuRootItem internal1CurrentApp = ScreenViewMenuRootItem.ChannelView;
                ScreenViewMenuRootItem internal3CurrentApp = ScreenViewMenuRootItem.ChannelView2;
                ScreenViewMenuRootItem externalCurrentApp = lastCancel;
                // External, then Internal1, then Internal3 are checked per view.
                // externalCurrentApp keeps lastCancel, because the scan records only whether
                // External is taken.
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.External))
                    {
                        externalBlank = false;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        internal1Blank = false;
                        internal1CurrentApp = applicationView.ApplicationName;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal3))
                    {
                        internal3Blank = false;
                        internal3CurrentApp = applicationView.ApplicationName;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(),
                                        internal1Blank, internal3Blank ? "Nothing" : internal3CurrentApp.ToString(), internal3Blank);

                // KVM flags block the internal screens; External has no KVM flag.
                internal1Blank = !captionSet & internal1Blank;
                internal3Blank = !urlInitialized & internal3Blank;
                
                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(),
                                        internal1Blank, internal3Blank ? "Nothing" : internal3CurrentApp.ToString(), internal3Blank);

                // All three screens hold something, so nothing changes.
                if (!internal1Blank && !internal3Blank && !externalBlank)
                {
                    return;
                }

                MethodTable app;
                if (internal1Blank)
                {
                    // Channel view goes to Internal1 by call to screen or directly, and Internal1
                    // is then counted as filled.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration5"))
                    {
                        if (!OrderContext(ScreenID.Internal1))
                        {
                            app.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        internal1Blank = false;
                    }
                    else
                    {
                        // Channel view dead: the next view, excluding whatever Internal3 shows.
                        List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                        if (!internal3Blank)
                        {
                            exclude.Add(internal3CurrentApp);
                        }

                        if (UpdateCommand(exclude, out internal1CurrentApp))
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.Internal1);
                                internal1Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:1 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration5", internal1CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:2 Screen Internal1 cannot be set as no suitable view can be found");
                        }
                    }
                }
                if (internal3Blank)
                {
                    // Channel view 2 goes to Internal3. internal3Blank is cleared only when it is
                    // shown directly, so after a call-to-screen press Internal3 still counts as
                    // blank for the External step.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView2, "UpdateDefaultScreensConfiguration5"))
                    {
                        if (!OrderContext(ScreenID.Internal3))
                        {
                            app.Show(ScreenID.Internal3);
                            internal3Blank = false;
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                    }
                    else
                    {
                        List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();

                        if (!internal1Blank)
                        {
                            exclude.Add(internal1CurrentApp);
                        }

                        if (UpdateCommand(exclude, out internal3CurrentApp))
                        {
                            if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.Internal3);
                                internal3Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:3 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration5", internal3CurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:4 Screen Internal3 cannot be set as no suitable view can be found");
                        }
                    }
                }
                if (externalBlank)
                {
                    // Both internal screens still blank: External gets the default, or the next
                    // view excluding the two internal names.
                    if (internal1Blank && internal3Blank)
                    {
                        if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration5"))
                        {
                            app.Show(ScreenID.External);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp},
                                               out externalCurrentApp))
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:5 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration5", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:6 Screen External cannot be set as no suitable view can be found");
                        }
                    }
                    else if (internal1Blank)
                    {
                        // Internal1 still blank while Internal3 is filled: External gets the
                        // default unless Internal3 shows it, then the next view.
                        bool found;
                        if (internal3CurrentApp == lastCancel)
                        {
                            found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out externalCurrentApp);
                        }
                        else
                        {
                            externalCurrentApp = lastCancel;
                            found = true;
                        }

                        if (found)
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:7 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration5", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:8 Screen External cannot be set as no suitable view can be found");
                        }
                    }
                    else if (internal3Blank)
                    {
                        // Mirror of the previous case with Internal1 filled and Internal3 blank.
                        bool found;
                        if (internal1CurrentApp == lastCancel)
                        {
                            found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out externalCurrentApp);
                        }
                        else
                        {
                            externalCurrentApp = lastCancel;
                            found = true;
                        }

                        if (found)
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:9 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration5", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:10 Screen External cannot be set as no suitable view can be found");
                        }
                    }
                    else
                    {
                        // Both internal screens filled: External gets the default unless either
                        // internal screen shows it, then the next view excluding both.
                        bool found;
                        if (internal1CurrentApp == lastCancel || internal3CurrentApp == lastCancel)
                        {
                            found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp}, out externalCurrentApp);
                        }
                        else
                        {
                            externalCurrentApp = lastCancel;
                            found = true;
                        }

                        if (found)
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration5"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                // The default was chosen but is dead, so the next view excluding
                                // both internal views is tried.
                                List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp};
                                // A dead candidate is added only when it is not the default, since
                                // UpdateCommand already skips the default.
                                if (externalCurrentApp != lastCancel)
                                {
                                    exclude.Add(externalCurrentApp);
                                }

                                if (UpdateCommand(exclude, out externalCurrentApp))
                                {
                                    if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration5"))
                                    {
                                        app.Show(ScreenID.External);
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:11 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration5", externalCurrentApp);
                                    }
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:12 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration5", externalCurrentApp);
                                }
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "UpdateDefaultScreensConfiguration5:13 Screen External cannot be set as no suitable view can be found");
                        }
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration5 - End");
        }

        /// <summary>
        /// All screens available without channel view 2: channel view, the default view and the next default views share the three screens.
        /// </summary>
        private void OrderToolbox()
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration6 - Begin");
            if (SessionToken != null && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }

            lock (versionCollection)
            {
                bool internal1Blank = true;
                bool internal3Blank = true;
                bool externalBlank = true;
                ScreenViewMenuRootItem externalCurrentApp = lastCancel;
                ScreenViewMenuRootItem internal1CurrentApp = ScreenViewMenuRootItem.ChannelView;
                // The view planned for Internal3 when it is blank: Overview, or Automation when
                // Overview is the default. Example: default Overview gives Automation.
                ScreenViewMenuRootItem internal3CurrentApp = (lastCancel == ScreenViewMenuRootItem.Overview ? ScreenViewMenuRootItem.Automation : ScreenViewMenuRootItem.Overview);
                // External, then Internal1, then Internal3 are checked per view, so each view
                // counts once.
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    if (applicationView.ShouldKill(ScreenID.External))
                    {
                        externalBlank = false;
                        externalCurrentApp = applicationView.ApplicationName;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal1))
                    {
                        internal1Blank = false;
                        internal1CurrentApp = applicationView.ApplicationName;
                    }
                    else if (applicationView.ShouldKill(ScreenID.Internal3))
                    {
                        internal3Blank = false;
                        internal3CurrentApp = applicationView.ApplicationName;
                    }
                }

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}, External shows {4} and is empty {5}", internal1Blank
                                            ? "Nothing"
                                            : internal1CurrentApp.ToString(), internal1Blank, internal3Blank
                                                                                                               ? "Nothing"
                                                                                                               : internal3CurrentApp.ToString(), internal3Blank,
                                        externalBlank ? "Nothing" : externalCurrentApp.ToString(), externalBlank);

                // KVM flags block the internal screens.
                internal1Blank = !captionSet & internal1Blank;
                internal3Blank = !urlInitialized & internal3Blank;

                SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                        "Internal1 shows {0} and is empty {1}, Internal3 shows {2} and is empty {3}", internal1Blank ? "Nothing" : internal1CurrentApp.ToString(),
                                        internal1Blank, internal3Blank ? "Nothing" : internal3CurrentApp.ToString(), internal3Blank);

                if (!internal1Blank && !internal3Blank && !externalBlank)
                {
                    return;
                }

                MethodTable app;
                if (internal1Blank)
                {
                    if (internal3Blank)
                    {
                        // All three blank.
                        if (externalBlank)
                        {
                            ScreenID internal1 = ScreenID.Internal1;
                            ScreenID internal3 = ScreenID.Internal3;
                            // Anchoring swaps the internal targets, so channel view lands on the
                            // anchored screen and the planned view on the other.
                            if (nextMessage)
                            {
                                internal1 = fontHandle;
                                internal3 = (internal1 == ScreenID.Internal1 ? ScreenID.Internal3 : ScreenID.Internal1);
                            }

                            // Channel view first; if it is dead, the next non-default view takes
                            // its screen.
                            if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "UpdateDefaultScreensConfiguration6"))
                            {
                                if (!OrderContext(internal1))
                                {
                                    app.Show(internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen {0} set to application {1} visible {2}", internal1, app.ApplicationName, app.IsVisible);
                                }
                                internal1Blank = false;
                            }
                            else if (UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp))
                            {
                                if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(internal1);
                                    internal1Blank = false;
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen {0} set to application {1} visible {2}", internal1, app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:1 Screen {1} cannot be set to {2}", "UpdateDefaultScreensConfiguration6", internal1,
                                                            internal1CurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:2 Screen {1} cannot be set as no suitable view can be found", "UpdateDefaultScreensConfiguration6",
                                                        internal1);
                            }

                            // The planned Internal3 view goes to the other internal screen. If it
                            // is dead and the first screen was filled, that screen's view and the
                            // dead plan are excluded from the next pick.
                            if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(internal3);
                                internal3Blank = false;
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen {0} set to application {1} visible {2}", internal3, app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                                if (!internal1Blank)
                                {
                                    exclude.Add(internal1CurrentApp);
                                    exclude.Add(internal3CurrentApp);
                                }

                                if (UpdateCommand(exclude, out internal3CurrentApp))
                                {
                                    if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                    {
                                        app.Show(internal3);
                                        internal3Blank = false;
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen {0} set to application {1} visible {2}", internal3, app.ApplicationName, app.IsVisible);
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:3 Screen {1} cannot be set to {2}", "UpdateDefaultScreensConfiguration6", internal3,
                                                                internal3CurrentApp);
                                    }
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:4 Screen {1} cannot be set as no suitable view can be found", "UpdateDefaultScreensConfiguration6",
                                                            internal3);
                                }
                            }
                            // open external onto last cancel
                            if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                // The default goes to External; if it is dead, the next view
                                // excluding everything placed on the internal screens.
                                List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem>();
                                if (!internal1Blank)
                                {
                                    exclude.Add(internal1CurrentApp);
                                }

                                if (!internal3Blank)
                                {
                                    exclude.Add(internal3CurrentApp);
                                }

                                if (UpdateCommand(exclude, out externalCurrentApp))
                                {
                                    if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                                    {
                                        app.Show(ScreenID.External);
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:5 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration6", externalCurrentApp);
                                    }
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:6 Screen External cannot be set as no suitable view can be found",
                                                            "UpdateDefaultScreensConfiguration6");
                                }
                            }
                        }
                        else
                        {
                            // Both internal screens blank, External occupied: Internal3 plans the
                            // default unless External shows it, then the next view.
                            bool found;
                            if (externalCurrentApp == lastCancel)
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal3CurrentApp);
                            }
                            else
                            {
                                internal3CurrentApp = lastCancel;
                                found = true;
                            }

                            // Anchored to Internal3: the planned view moves to Internal1 and
                            // channel view takes Internal3. Example: External shows the default
                            // Overview and the next view is Automation; unanchored gives
                            // Automation on Internal3 and channel view on Internal1, anchored
                            // gives the reverse.
                            if (found && nextMessage && fontHandle == ScreenID.Internal3)
                            {
                                internal1CurrentApp = internal3CurrentApp;
                                internal3CurrentApp = ScreenViewMenuRootItem.ChannelView;
                            }

                            if (found)
                            {
                                if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    // Channel view goes through OrderContext; any other view is
                                    // shown directly.
                                    if (internal3CurrentApp != ScreenViewMenuRootItem.ChannelView || !OrderContext(ScreenID.Internal3))
                                    {
                                        app.Show(ScreenID.Internal3);
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                    }
                                    // Counted as filled even after a call-to-screen press, so the
                                    // Internal1 fallback excludes this view.
                                    internal3Blank = false;
                                }
                                else
                                {
                                    // The Internal3 fallback excludes External's view, Internal1's
                                    // plan and the dead candidate unless that candidate is channel
                                    // view.
                                    List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem> {externalCurrentApp, internal1CurrentApp};
                                    if (internal3CurrentApp != ScreenViewMenuRootItem.ChannelView)
                                    {
                                        exclude.Add(internal3CurrentApp);
                                    }

                                    if (UpdateCommand(exclude, out internal3CurrentApp))
                                    {
                                        if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                        {
                                            app.Show(ScreenID.Internal3);
                                            internal3Blank = false;
                                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                        }
                                        else
                                        {
                                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                    "{0}:7 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                                    internal3CurrentApp);
                                        }
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:8 Screen Internal3 cannot be set as no suitable view can be found",
                                                                "UpdateDefaultScreensConfiguration6");
                                    }
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:9 Screen Internal3 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }

                            // Internal1 gets its plan, which is channel view unless the anchoring
                            // swap above changed it.
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                if (internal1CurrentApp != ScreenViewMenuRootItem.ChannelView || !OrderContext(ScreenID.Internal1))
                                {
                                    app.Show(ScreenID.Internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                            }
                            else
                            {
                                List<ScreenViewMenuRootItem> exclude = new List<ScreenViewMenuRootItem> {externalCurrentApp};
                                if (!internal3Blank)
                                {
                                    exclude.Add(internal3CurrentApp);
                                }

                                if (UpdateCommand(exclude, out internal1CurrentApp))
                                {
                                    if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                    {
                                        app.Show(ScreenID.Internal1);
                                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                                "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                    }
                                    else
                                    {
                                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                                "{0}:10 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                                internal1CurrentApp);
                                    }
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:11 Screen Internal1 cannot be set as no suitable view can be found",
                                                            "UpdateDefaultScreensConfiguration6");
                                }
                            }
                        }
                    }
                    else if (externalBlank)
                    {
                        // Internal1 blank, Internal3 occupied, External blank. Internal1 keeps
                        // channel view as its plan unless Internal3 shows channel view or channel
                        // view is anchored to Internal3; then the next view is planned.
                        bool found = true;
                        if (internal3CurrentApp == ScreenViewMenuRootItem.ChannelView)
                        {
                            found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp);
                        }
                        else if (nextMessage && fontHandle == ScreenID.Internal3)
                        {
                            found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal3CurrentApp}, out internal1CurrentApp);
                        }

                        if (found)
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(ScreenID.Internal1);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp}, out internal1CurrentApp))
                            {
                                if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(ScreenID.Internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:12 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                            internal1CurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:13 Screen Internal1 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:14 Screen Internal1 cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }

                        // External gets the default or, if it is dead, the next view excluding
                        // both internal views.
                        if (HideLine(out app, lastCancel, "UpdateDefaultScreensConfiguration6"))
                        {
                            app.Show(ScreenID.External);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp}, out externalCurrentApp))
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:15 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration6", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:16 Screen External cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }
                    }
                    else
                    {
                        // Only Internal1 blank.
                        bool found;
                        // Internal3 shows channel view: Internal1 gets the default unless External
                        // shows it, then the next view.
                        if (internal3CurrentApp == ScreenViewMenuRootItem.ChannelView)
                        {
                            if (externalCurrentApp == lastCancel)
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem>(), out internal1CurrentApp);
                            }
                            else
                            {
                                internal1CurrentApp = lastCancel;
                                found = true;
                            }
                        }
                        else if (nextMessage && fontHandle == ScreenID.Internal3)
                        {
                            // Anchored to Internal3, which another view holds: Internal1 gets the
                            // default unless another screen shows it, otherwise the next view
                            // excluding both.
                            if (internal3CurrentApp != lastCancel && externalCurrentApp != lastCancel)
                            {
                                internal1CurrentApp = lastCancel;
                                found = true;
                            }
                            else
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal3CurrentApp, externalCurrentApp}, out internal1CurrentApp);
                            }
                        }
                        else
                        {
                            // Otherwise Internal1 keeps channel view as its plan.
                            found = true;
                        }

                        if (found)
                        {
                            if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                // A dead plan falls back to the next view excluding all three
                                // current names.
                                if (internal1CurrentApp != ScreenViewMenuRootItem.ChannelView || !OrderContext(ScreenID.Internal1))
                                {
                                    app.Show(ScreenID.Internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                            }
                            else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp, externalCurrentApp}, out internal1CurrentApp))
                            {
                                if (HideLine(out app, internal1CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(ScreenID.Internal1);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:17 Screen Internal1 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                            externalCurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:18 Screen Internal1 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:19 Screen Internal1 cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }
                    }
                }
                else if (internal3Blank)
                {
                    if (externalBlank)
                    {
                        bool showExternal = false;
                        bool found = false;
                        // Internal3 and External blank. externalCurrentApp still holds the default
                        // here, because External is blank. found and showExternal are set only
                        // when Internal1 shows the planned Internal3 view or the default; then
                        // Internal3 plans channel view, and External the default, or the next view
                        // when Internal1 shows the default.
                        if (internal1CurrentApp == internal3CurrentApp || internal1CurrentApp == externalCurrentApp)
                        {
                            if (internal1CurrentApp == externalCurrentApp)
                            {
                                showExternal = UpdateCommand(new List<ScreenViewMenuRootItem>(), out externalCurrentApp);
                            }
                            else
                            {
                                externalCurrentApp = lastCancel;
                                showExternal = true;
                            }

                            internal3CurrentApp = ScreenViewMenuRootItem.ChannelView;
                            found = true;
                        }

                        // Anchored to Internal1 while channel view is planned for Internal3:
                        // Internal3 gets the default unless Internal1 or External has it,
                        // otherwise the next view.
                        if (nextMessage && internal3CurrentApp == ScreenViewMenuRootItem.ChannelView && fontHandle == ScreenID.Internal1)
                        {
                            if (internal1CurrentApp != lastCancel && externalCurrentApp != lastCancel)
                            {
                                internal3CurrentApp = lastCancel;
                                found = true;
                            }
                            else
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, externalCurrentApp}, out internal3CurrentApp);
                            }
                        }

                        if (found)
                        {
                            if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                if (internal3CurrentApp != ScreenViewMenuRootItem.ChannelView || !OrderContext(ScreenID.Internal3))
                                {
                                    app.Show(ScreenID.Internal3);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                            }
                            else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp, externalCurrentApp}, out internal3CurrentApp))
                            {
                                if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(ScreenID.Internal3);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:20 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                            externalCurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:21 Screen Internal3 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:22 Screen Internal3 cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }

                        // With showExternal set, the planned External view is shown if alive; a
                        // further pick excluding the three current names is then tried on External
                        // as well.
                        if (showExternal)
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }

                            if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp, externalCurrentApp}, out externalCurrentApp))
                            {
                                if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(ScreenID.External);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:23 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration6", externalCurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:24 Screen External cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:25 Screen External cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }
                    }
                    else
                    {
                        // Internal3 blank, Internal1 and External occupied.
                        bool found = true;
                        // internal3CurrentApp still holds the planned view. If Internal1 or
                        // External already shows it, Internal3 plans the default instead, or
                        // channel view when the other screen shows the default.
                        if (internal1CurrentApp == internal3CurrentApp)
                        {
                            internal3CurrentApp = externalCurrentApp != lastCancel ? lastCancel : ScreenViewMenuRootItem.ChannelView;
                        }
                        else if (externalCurrentApp == internal3CurrentApp)
                        {
                            internal3CurrentApp = internal1CurrentApp != lastCancel ? lastCancel : ScreenViewMenuRootItem.ChannelView;
                        }

                        // Anchored to Internal1 with channel view planned for Internal3: Internal3
                        // gets the default unless another screen shows it, otherwise the next
                        // view.
                        if (nextMessage && internal3CurrentApp == ScreenViewMenuRootItem.ChannelView && fontHandle == ScreenID.Internal1)
                        {
                            if (internal1CurrentApp != lastCancel && externalCurrentApp != lastCancel)
                            {
                                internal3CurrentApp = lastCancel;
                            }
                            else
                            {
                                found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, externalCurrentApp}, out internal3CurrentApp);
                            }
                        }

                        if (found)
                        {
                            if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                if (internal3CurrentApp != ScreenViewMenuRootItem.ChannelView || !OrderContext(ScreenID.Internal3))
                                {
                                    app.Show(ScreenID.Internal3);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                            }
                            else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp, externalCurrentApp}, out internal3CurrentApp))
                            {
                                if (HideLine(out app, internal3CurrentApp, "UpdateDefaultScreensConfiguration6"))
                                {
                                    app.Show(ScreenID.Internal3);
                                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                            "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                                }
                                else
                                {
                                    SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                            "{0}:26 Screen Internal3 cannot be set to {1}", "UpdateDefaultScreensConfiguration6",
                                                            externalCurrentApp);
                                }
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:27 Screen Internal3 cannot be set as no suitable view can be found",
                                                        "UpdateDefaultScreensConfiguration6");
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:28 Screen Internal3 cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }
                    }
                }
                else if (externalBlank)
                {
                    bool found;
                    // Only External blank: the default when neither internal screen shows it,
                    // otherwise the next view excluding both.
                    if (internal1CurrentApp != lastCancel && internal3CurrentApp != lastCancel)
                    {
                        externalCurrentApp = lastCancel;
                        found = true;
                    }
                    else
                    {
                        // found is false only when no live alternate remains.
                        found = UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp}, out externalCurrentApp);
                    }

                    if (found)
                    {
                        if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                        {
                            app.Show(ScreenID.External);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        else if (UpdateCommand(new List<ScreenViewMenuRootItem> {internal1CurrentApp, internal3CurrentApp, externalCurrentApp}, out externalCurrentApp))
                        {
                            if (HideLine(out app, externalCurrentApp, "UpdateDefaultScreensConfiguration6"))
                            {
                                app.Show(ScreenID.External);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen External set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                            }
                            else
                            {
                                SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                        "{0}:29 Screen External cannot be set to {1}", "UpdateDefaultScreensConfiguration6", externalCurrentApp);
                            }
                        }
                        else
                        {
                            SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                    "{0}:30 Screen External cannot be set as no suitable view can be found",
                                                    "UpdateDefaultScreensConfiguration6");
                        }
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Warning, 0,
                                                "{0}:31 Screen External cannot be set as no suitable view can be found",
                                                "UpdateDefaultScreensConfiguration6");
                    }
                }
            }
            SessionToken.TraceEvent(TraceEventType.Information, 0, "UpdateDefaultScreensConfiguration6 - End");
        }
        #endregion

        #region Public Methods
        //-------------------------------------------------------------------------------------------

        /// <summary>
        /// Starts the controller threads and diagnostics commands and hooks the screen, touch and option notifications
        /// </summary>
        public void Initialise()
        {
            // The liveness thread and diagnostic commands start first. ConnectBuilder then reads
            // screen presence, which every later layout choice depends on.
            StartThreads();
            ReplaceProcess();
		    ConnectBuilder();

            // Console-only controls: KVM, call to screen, ReturnTo and tile controls.
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                OpenServer();
            }

            // The default view is set here; before this, lastCancel holds its field default.
            lastCancel = ScreenViewMenuRootItem.Overview;
            DigitizerUsbEventWatcher.ShowConnectedUsbHidDevices();
            // Hooked after the first screen read, so later adds and removes go through
            // ChangeAction.
            ScreenConfiguration.Instance.OnScreenChanged += ChangeAction;
            DigitizerUsbEventWatcher.OnTouchChanged += DisableNetwork;
            captionInstance.FilterChanged += ReplaceRegistry;
        }

        public void UpdateApplicationList(ApplicationViewDisplayValueEventArgs applicationView)
        {
            bool firstRegistration = false;
            bool reRegistration = false;

            // During start-up the full registration arguments are traced at Information level.
            if (optionsEnabled && SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                        "Registration args {0}",
                                        applicationView);
            }

            lock (versionCollection)
            {
                MethodTable app;
                if (versionCollection.TryGetValue(applicationView.ApplicationName, out app))
                {
                    // ProcessRegistration reports a first registration through its return value
                    // and a repeat through reRegistration; both stay false for an unknown view.
                    firstRegistration = app.ProcessRegistration(applicationView, out reRegistration);
                }
                else
                {
                    SessionToken.TraceEvent(TraceEventType.Error, 0, "Received information from an unknown source {0}",
                                            applicationView.ApplicationName);
                }
            }

            // A re-registration during start-up sets nameCount, which silences call-to-screen LED
            // handling and makes ReplaceEmulator skip CheckGroup.
            if (optionsEnabled && reRegistration)
            {
                nameCount = true;
            }

            // Only a first registration that is not a repeat is placed by UncheckDomain. Its
            // change flag is not used, because the lists are republished below anyway.
            if (firstRegistration && !reRegistration)
            {
                UncheckDomain(applicationView);

                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                        "First registration of {0} on {1}", applicationView.ApplicationName, applicationView.ScreenId);
                if (SessionToken.Switch.ShouldTrace(TraceEventType.Information))
                {
                    ResolveAddin();
                }
            }

            SessionToken.TraceEvent(TraceEventType.Verbose, 0,
                                    "Updating application {0} first registration: {1}, re-registration: {2}",
                                    applicationView.ApplicationName, firstRegistration, reRegistration);
            
            // The display list is republished on any registration, the select list only on a first
            // one.
            if (reRegistration || firstRegistration)
            {
                ReduceDatabase();

                if (firstRegistration)
                {
                    ExitEditor();
                }
            }
        }

        internal void AttachEditor(ApplicationViewSelectValueEventArgs applicationView)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Received request to display {0} on {1}", applicationView.ApplicationName,
                                    applicationView.ScreenId);

            // The full validate, hide, show and refresh sequence runs inside DisconnectDialog.
            DisconnectDialog(applicationView.ApplicationName, applicationView.ScreenId);

            if (SessionToken.Switch.ShouldTrace(TraceEventType.Information))
            {
                ResolveAddin();
            }
        }
        
        internal bool LoadSymbol(ScreenViewMenuRootItem order)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "Received menu selection request for {0}",
                                    order);
            
            // Menu selections always target the user-key screen nameID.
            DisconnectDialog(order, nameID);
            // For channel views the result tells the caller whether the anchor refused the
            // request, through queryID set in LoadImage.
            if (order == ScreenViewMenuRootItem.ChannelView || order == ScreenViewMenuRootItem.ChannelView2)
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, "Channel view request was actioned: {0}", queryID);
                // if queryid has been set to true, you can't request channel view
                return !queryID;
            }

            return true;
        }

        internal void SearchOptions(ApplicationViewSetupValueEventArgs app)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Received request to update default external screen view to be {0}", app.ApplicationName);

            // The old default is kept so SearchOptions can tell whether it was showing on
            // Internal3.
            ScreenViewMenuRootItem oldValue = lastCancel;
            lastCancel = app.ApplicationName;

            // Off the console only lastCancel changes; no view is moved.
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                SearchOptions(oldValue);
            }
        }

        /// <summary>
        /// Updates the application visibility
        /// </summary>
        /// <param name="order"></param>
        internal void LoadPartition(ApplicationViewVisibilityValueEventArgs order)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Received request to set application {0} view visibility to {1}",
                                    order.ApplicationName, order.IsVisible);
            
            lock (versionCollection)
            {
                // On the console only the named view's visibility changes; nothing is hidden or
                // republished here.
                if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
                {
                    MethodTable app;
                    if (versionCollection.TryGetValue(order.ApplicationName, out app))
                    {
                        app.ChangeVisibility(order);
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Error, 0, "Unable to update application {0} visibility",
                                                order.ApplicationName);
                    }
                }
                else
                {
                    // Off the console, a view becoming visible pushes the other views off its
                    // screen, and the select list is republished only if something changed.
                    ScreenID updateScreenId = order.ScreenId;
                    bool needUpdating = false;
                    foreach (MethodTable xmlEdit in versionCollection.Values)
                    {
                        if (xmlEdit.ApplicationName == order.ApplicationName)
                        {
                            needUpdating = xmlEdit.ChangeVisibility(order) || needUpdating;
                        }
                        else if (order.IsVisible && xmlEdit.ShouldKill(updateScreenId))
                        {
                            needUpdating = xmlEdit.Hide(updateScreenId) || needUpdating;
                        }
                    }
                    if (SessionToken.Switch.ShouldTrace(TraceEventType.Information))
                    {
                        ResolveAddin();
                    }

                    if (needUpdating)
                    {
                        ExitEditor();
                    }
                }
            }
        }

        #endregion

        #region Screen Notification Hooks
        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Reads which screens are available and passes the internal3 availability on to the functions
        /// </summary>
        private void ConnectBuilder()
        {
            // Presence of Internal3 and External, plus touch on External, is read fresh from the
            // screen configuration.
            categorySet = ScreenConfiguration.Instance.HasScreenType(ScreenID.Internal3);
            managerInitialized = ScreenConfiguration.Instance.HasScreenType(ScreenID.External);
            firstName = ScreenConfiguration.Instance.HasTouchEnabled(ScreenID.External);
            // Passes Internal3 presence to the restrict and user-key functions.
            ClearDockingPane(categorySet);

            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "Determined available screens: Internal3 {0} External {1} External has touch {2}",
                                    categorySet, managerInitialized, firstName);
        }

        private void ChangeAction(ScreenSettings screen, ScreenOperation operation)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "ScreenOperation {0} was {1}", screen.Name,
                                    operation);

            // Add only shows a status message; the layout refresh below handles the new screen.
            if (operation == ScreenOperation.Add)
            {
                PRIRORA.StatusBarLib.StatusBar.SendMessage(new StatusMsgEventArgs("Screen " + screen.Name + " connected.", StatusMessageDuration.Short));
            }
            else if (operation == ScreenOperation.Remove)
            {
                PRIRORA.StatusBarLib.StatusBar.SendMessage(new WarningMsgEventArgs("Screen " + screen.Name + " disconnected.", StatusMessageDuration.Short, Guid.Empty));

                // Hide any apps on the screen
                lock (this.versionCollection)
                {
                    // Views on a removed screen are hidden. The Hide results are dropped because a
                    // refresh follows, now or at the end of start-up.
                    foreach (MethodTable app in versionCollection.Values)
                    {
                        if (app.ShouldKill(screen.Id))
                        {
                            app.Hide(screen.Id);
                        }
                    }
                }
            }
            
            // Re-reads screen presence so AttachDomain picks the layout for the new set of
            // screens.
            ConnectBuilder();
            // After start-up the layouts refresh immediately; during start-up currentLock records
            // the change, and ReplaceEmulator refreshes once at 100 percent.
            if (!optionsEnabled)
            {
                UnregisterProcess(true);
            }
            else
            {
                currentLock = true;
            }
        }

        private static void DisableNetwork(ScreenSettings screen, bool isTouchEnabled)
        {
            // Only a status message is sent; touch state does not affect placement here.
            if (isTouchEnabled)
            {
                PRIRORA.StatusBarLib.StatusBar.SendMessage(new StatusMsgEventArgs("Touch reconnected on screen " + screen.Name + ".", StatusMessageDuration.Short));
            }
            else
            {
                PRIRORA.StatusBarLib.StatusBar.SendMessage(new ErrorMsgEventArgs("Touch disconnected on screen " + screen.Name + ".", StatusMessageDuration.Short));
            }
        }

        #endregion

        #region KVM CALL TO SCREEN
        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Updates Location for User Menu Selection Key
        /// </summary>
        /// <param name="userKeySelectionScreen"></param>
        internal void DisableQueue(ScreenID userKeySelectionScreen)
        {
            // External and None are refused, so the user-key screen stays internal.
            if (userKeySelectionScreen == ScreenID.Internal1 || userKeySelectionScreen == ScreenID.Internal3)
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, "SetUserKeySelectionScreen: Setting user key selection screen to {0}.",
                                        userKeySelectionScreen);
                // SortBuilder then republishes the menu selection for the view on the new screen.
                nameID = userKeySelectionScreen;
                SortBuilder();
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, "SetUserKeySelectionScreen: Cannot set user key selection screen to {0}.",
                                        userKeySelectionScreen);
            }
        }

        /// <summary>
        /// Anchors the channel view to specified screen - set 'false' to relax control
        /// </summary>
        /// <param name="eventArgs">Whether to anchor channel view to screen</param>
        public void AnchorChannelViewToScreen(ApplicationViewAnchorChannelViewValueEventArgs eventArgs)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "AnchorChannelViewToScreen: Called with {0}", eventArgs);

            // A repeated value is ignored, including an anchored value with a different screen.
            if (nextMessage == eventArgs.IsAnchored)
                return;

            // The flag changes before validation, so a lock without a screen is reverted below.
            nextMessage = eventArgs.IsAnchored;

            if (nextMessage)
            {
                // A lock without a screen cannot be applied.
                if (eventArgs.LockedToScreenId != ScreenID.None)
                {
                    fontHandle = eventArgs.LockedToScreenId;
                    SessionToken.TraceEvent(TraceEventType.Information, 0,
                                            "AnchorChannelViewControl_DisplayChanged: Channel View Locked {0} to screen {1}",
                                            nextMessage, fontHandle);
                    
                    // Channel view is moved only if it is alive, registered with the system
                    // deployer, last placed elsewhere and not already occupying the locked screen.
                    MethodTable app;
                    // Is the channel view on the wrong screen?
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "AnchorChannelViewToScreen") && app.IsSystemDeployerPresent)
                    {
                        // A call to screen is tried first; channel view is shown directly only
                        // when no press was sent.
                        if (!app.ScreenId.Equals(fontHandle) && !app.ShouldKill(fontHandle))
                        {
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Channel view is currently on {0} but is locked to {1}. Attempting to move it", app.ScreenId,
                                                    fontHandle);

                            // Channel view is not on the correct screen so attempt to move it there if there's room.
                            if (!OrderContext(fontHandle))
                            {
                                app.Show(fontHandle);
                                SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                        "Screen {0} set to application {1} visible {2}", fontHandle, app.ApplicationName, app.IsVisible);
                            }
                        }
                    }

                    // Publishes the new fontHandle in every display entry.
                    ReduceDatabase();
                }
                else
                {
                    // If the script requested to lock, but couldn't, undo locking and return it to normal!
                    if (activeLog != null)
                    {
                        // activeLog exists only when OpenServer ran; without it the flag is
                        // cleared here directly.
                        activeLog.Send(new ApplicationViewAnchorChannelViewValueEventArgs(false, ScreenID.None));
                    }
                    else
                    {
                        nextMessage = false;
                    }
                    SessionToken.TraceEvent(TraceEventType.Error, 0,
                                            "AnchorChannelViewToScreen: Unable to determine the locked screen for channel view. Resetting anchor function state");
                }
            }
            else
            {
                // Unlocking clears the anchored screen and republishes it.
                fontHandle = ScreenID.None;
                ReduceDatabase();
            }
        }

	    public ScreenID GetScreenIdToAnchorChannelViewTo()
	    {
		    ScreenID screenId;

		    lock (this.versionCollection)
		    {
			    MethodTable app;
			    // ScreenId is the last screen recorded for channel view; a dead or missing view
			    // gives None, which becomes Internal1.
			    screenId = HideLine(out app, ScreenViewMenuRootItem.ChannelView,  "GetScreenIdToAnchorChannelViewTo") ? app.ScreenId : ScreenID.None;
		    }

		    if (screenId == ScreenID.None)
		    {
			    // Remember to default to Internal1!
			    screenId = ScreenID.Internal1;
			    SessionToken.TraceEvent(TraceEventType.Warning, 0, "GetScreenIdToAnchorChannelViewTo: Unable to determine the locked screen for channel view. Defaulting to Internal1");
		    }

		    return screenId;
	    }

        #endregion

        #region ReplaceRegistry
        //-------------------------------------------------------------------------------------------

        private void ReplaceRegistry(object sender, EventArgs urlInitialized)
        {
            // captionInstance feeds IsApplicationAvailable in ReduceDatabase, so a filter change
            // needs only the display list republished.
            ReduceDatabase();
        }

        #endregion ReplaceRegistry

        #region ReplaceMenu
        //-------------------------------------------------------------------------------------------

        internal void RebuildGroup(bool updatedValue)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "RestrictToOneChannelView: Called with {0}", updatedValue);
            // Set before the checks below, so UncheckStub already reflects the new restriction
            // during the refresh.
            addressToken = updatedValue;
            bool needUpdating = false;

            // Lifting the restriction first lifts an anchor through the public path, which clears
            // fontHandle and republishes.
            if (!updatedValue && nextMessage)
            {
                AnchorChannelViewToScreen(new ApplicationViewAnchorChannelViewValueEventArgs(false, ScreenID.None));
            }

            lock (versionCollection)
            {
                MethodTable app;
                // Restricted: channel view 2 leaves Internal3.
                if (addressToken)
                {
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView2, "RestrictToOneChannelView"))
                    {
                        if (app.ShouldKill(ScreenID.Internal3))
                        {
                            needUpdating = app.Hide(ScreenID.Internal3);
                        }
                    }
                    else
                    {
                        // After start-up, an unresponsive view forces a refresh so its screen can
                        // be refilled; during start-up ReplaceEmulator covers that.
                        if (!optionsEnabled)
                        {
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "RestrictToOneChannelView: Channel view 2 is unresponsive");
                            needUpdating = true;
                        }
                    }
                }
                else
                {
                    // Unrestricted: channel view leaves Internal3 so channel view 2 can take it.
                    if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "RestrictToOneChannelView"))
                    {
                        if (app.ShouldKill(ScreenID.Internal3))
                        {
                            needUpdating = app.Hide(ScreenID.Internal3);
                        }
                    }
                    else
                    {
                        if (!optionsEnabled)
                        {
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "RestrictToOneChannelView: Channel view is unresponsive");
                            needUpdating = true;
                        }
                    }
                }
                
                // Channel view occupying Internal1 is reached by call to screen or shown again
                // there, and a refresh follows either way.
                if (HideLine(out app, ScreenViewMenuRootItem.ChannelView, "RestrictToOneChannelView"))
                {
                    if (app.ShouldKill(ScreenID.Internal1))
                    {
                        if (!OrderContext(ScreenID.Internal1))
                        {
                            app.Show(ScreenID.Internal1);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal1 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        needUpdating = true;
                    }
                }
                else
                {
                    if (!optionsEnabled)
                    {
                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                "RestrictToOneChannelView: Channel view is unresponsive");
                        needUpdating = true;
                    }   
                }

                // Channel view 2 on Internal3 gets the same treatment.
                if (HideLine(out app, ScreenViewMenuRootItem.ChannelView2, "RestrictToOneChannelView"))
                {
                    if (app.ShouldKill(ScreenID.Internal3))
                    {
                        if (!OrderContext(ScreenID.Internal3))
                        {
                            app.Show(ScreenID.Internal3);
                            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                    "Screen Internal3 set to application {0} visible {1}", app.ApplicationName, app.IsVisible);
                        }
                        
                        needUpdating = true;
                    }
                }
                else
                {
                    if (!optionsEnabled)
                    {
                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                "RestrictToOneChannelView: Channel view 2 is unresponsive");
                        needUpdating = true;
                    }
                    
                }
            }

            // One refresh covers all of the changes above.
            UnregisterProcess(needUpdating);
        }

        private void ResolveConfig(object sender, ValueEventArgs val1)
        {
            // Values of any other type leave generatorHeader unchanged.
            ProjectSaveStatusEventArgs args = val1 as ProjectSaveStatusEventArgs;
            if (args == null)
            {
                return;
            }
            // Records whether a project command (a save among them) is in progress; the liveness
            // sweep is skipped meanwhile.
            generatorHeader = args.CurrentSaveStatus == SaveStatus.CommandInProgress;
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "ShowFileCommandStatusControl_DisplayChanged: Args {0}, Project Busy {1}",
                                    val1, generatorHeader);
        }

        #endregion ReplaceMenu

        #region Handle System Start Ups


        /// <summary>
        /// Stops useless processing hammering screen configuration change mechanism
        /// </summary>
        /// <param name="sender">SSS Client</param>
        /// <param name="urlInitialized">Percentage complete</param>
        private void ReplaceEmulator(object sender, SystemStartSequencerClient.TotalStartProgressEventArgs urlInitialized)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "SSSClient_TotalStartProgressChanged called with: {0}%, Screens changed {1}",
                                    urlInitialized.StartupPercent, currentLock);

            // Progress below 100 percent marks start-up, including a drop back below 100 after
            // start-up had completed.
            if (urlInitialized.StartupPercent < 100)
            {
                optionsEnabled = true;
            }
            else
            {
				bool needUpdating = false;
				// CheckGroup is skipped when a re-registration was seen during start-up.
				if(!nameCount)
				{
					needUpdating = CheckGroup();
                }
                // Re-enables call-to-screen handling in PublishToolbar.
                nameCount = false;

                // Refresh when a screen changed during start-up, a present screen is blank, or
                // CheckGroup moved a view. Example: no screen change, all screens filled and
                // CheckGroup false gives no refresh.
                if ((currentLock || AnyBlankScreens()) || needUpdating)
                {
                    UnregisterProcess(true);
                    currentLock = false;
                }

                // Ends start-up: later screen changes refresh immediately and UnregisterView
                // starts acting.
                optionsEnabled = false;
                // Unsubscribing makes this completion step run only once.
                SystemStartSequencerClient.Instance.TotalStartProgressChanged -= ReplaceEmulator;
            }

            SessionToken.TraceEvent(TraceEventType.Information, 0,
                                    "SSSClient_TotalStartProgressChanged ended with: {0}", optionsEnabled);
        }

        /// <summary>
        /// Removes application registrations for processes reported by the start sequencer once start up has finished.
        /// </summary>
        /// <param name="sender">SSS client object</param>
        /// <param name="urlInitialized">Details of application progress</param>
        private void UnregisterView(object sender, DetailedProgressEventArgs urlInitialized)
        {
            // Details are ignored during start-up.
            if (optionsEnabled)
                return;

            SessionToken.TraceEvent(TraceEventType.Information, 0, "{0}", urlInitialized);

            foreach (KeyValuePair<string, Progress> process in urlInitialized.Progresses)
            {
                switch (process.Value.Status)
                {
                    // Running and Online reports remove the registration, as do Offline reports
                    // below 10 percent; other statuses are ignored. Example: Offline at 5 percent
                    // removes it, Offline at 50 percent does not.
                    case ProgressStatus.Running:
                    case ProgressStatus.Online:
                        ViewOutline(process.Key);
                        break;
                    case ProgressStatus.Offline:
                        if (process.Value.ProgressPercent < 10)
                        {
                            ViewOutline(process.Key);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Removes a process from the app registration list
        /// </summary>
        /// <param name="appProcess"></param>
        private void ViewOutline(string appProcess)
        {
            SessionToken.TraceEvent(TraceEventType.Information, 0, "Removing application registration for " + appProcess + ".");
            ScreenViewMenuRootItem removeValue;
            // InsertBitmap is false for processes that host no view, which are only traced.
            if (InsertBitmap(appProcess, out removeValue))
            {
                lock (versionCollection)
                {
                    MethodTable app;
                    if (HideLine(out app, removeValue, "UpdateApplicationRegistration_OnClosed"))
                    {
                        // Kill runs only for a live view.
                        app.Kill();
                    }
                    else
                    {
                        SessionToken.TraceEvent(TraceEventType.Information, 0,
                                                "{0}: is unresponsive and may already have been closed", removeValue);
                    }
                }
                // The refresh runs after the lock is released and whether or not the view was
                // alive.
                UnregisterProcess(true);
            }
            else
            {
                SessionToken.TraceEvent(TraceEventType.Information, 0, appProcess + ": is unrecognised and cannot be closed");
            }
        }

        #endregion

        #region Thread Methods

        /// <summary>
        /// Starts checkAppViewsAlive thread
        /// </summary>
        public void StartThreads()
        {
            // Start the thread to check the views are alive
            Task.Run(new Action(QuoteControl));
        }

        private void QuoteControl()
        {
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("Start View Controller Threads");
                // A background thread does not keep the process alive, and ThreadManager
                // registration makes it known to the thread tooling.
                Thread checkViewsAliveThread = new Thread(ProcessPciture)
                                               {
                                                   IsBackground = true,
                                                   Name = "Check Views Alive",
                                                   Priority = ThreadPriority.Normal
                                               };
                PRIRORA.UtilsLib.ThreadManager.Add(checkViewsAliveThread);
                checkViewsAliveThread.Start();
            }
            catch (Exception exception)
            {
                // If creation fails, the error is traced and no sweep thread runs.
                SessionToken.TraceEvent(TraceEventType.Error, 0, "StartThreads: {0}", exception);
            }
            finally
            {
                // Clears the debug name set for this task, even after a failure.
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }

        private void ProcessPciture()
        {
            // Registers the sweep thread itself with ThreadManager.
            PRIRORA.UtilsLib.ThreadManager.Add((string)null);

            // The shutdown flag is checked after each sweep, so exit can take up to one wait
            // interval.
            while (PRIRORA.UtilsLib.LifetimeManagement.ApplicationIsShuttingDown == false)
            {
                try
                {
                    // Waits up to wrapperInstance (35000 ms), or less when dataCount is signalled.
                    dataCount.WaitOne(wrapperInstance);
                    AttachControl();
                }

                catch (Exception exception)
                {
                    SessionToken.TraceEvent(TraceEventType.Error, 0, "CheckApplicationViewsAliveThread exits with error: {0}", exception);
                    // Rethrowing ends the loop and the thread; otherwise the error is traced and
                    // the loop continues.
                    if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        private void AttachControl()
        {
            // skip while the project is being saved
            if (generatorHeader)
                return;

            // The whole sweep runs under the versionCollection lock, and the refresh below
            // re-enters it.
            lock (versionCollection)
            {
                bool updateApplicationVisiblity = false;

                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    // Every view's ProcessTimerElapsed is called, with no stop after a first true,
                    // so each timer is processed on each sweep.
                    if (applicationView.ProcessTimerElapsed())
                    {
                        updateApplicationVisiblity = true;
                    }
                }

                // Any view reporting a change triggers one refresh for the whole sweep.
                if (updateApplicationVisiblity)
                {
                    SessionToken.TraceEvent(TraceEventType.Information, 0, "Detected a dead application, refreshing connected applications");
                    UnregisterProcess(true);
                }
            }
        }

        #endregion Thread Methods

        #region Allocate Resource
        //-------------------------------------------------------------------------------------------
        private void AllocateResource()
        {
            //function to communicate app registrations to subscribers
            dataMap = new AddinLoader("ApplicationViewDisplayFunction", AssignerRegularity.Digital, 0, 0);

            // Each function below is constructed with this controller. Only the ones stored in
            // fields are used again here, for sends and partition updates.
            childId = new ApplicationViewSelectAssignerFunction("ApplicationViewSelectFunction", AssignerRegularity.Digital, 0, 0, this);

            lastOutput = new RestrictToOneChannelViewFunction("RestrictToOneChannelView", AssignerRegularity.Digital, 0, 0, this);

            valuesCollection = new UserKeyScreenSelectionFunction("ApplicationViewUserKeyScreenSelection", AssignerRegularity.Digital, 0, 0, this);

            // Setup and visibility functions are not stored; this controller keeps no reference to
            // them.
            new ApplicationViewSetupAssignerFunction("ApplicationViewSetupFunction", AssignerRegularity.Digital, 0, 0, this);

            new ApplicationViewVisibilityAssignerFunction("ApplicationViewVisibilityFunction", AssignerRegularity.Digital, 0, 0, this);

            //locks channel view at specified screens
            new WindowToken("AnchorChannelViewFunction", AssignerRegularity.Digital, 0, 0, this);

            // Registration function, constructed with this controller like the others.
            new LineLoader("ApplicationViewRegistrationFunction", AssignerRegularity.Digital, 0, 0, this);

            //binds screen selection with switch items based on selection
            new EnumToSwitch<ScreenID>(valuesCollection.GenericAssignerFunction.Id, "UserKeyScreenSelectionLeft", null,
                                   new List<ScreenID> {ScreenID.Internal1},
                                   new Dictionary<ScreenID, LedValueEventArgs>
                                                {
                                                    { ScreenID.Internal1, LedValueEventArgs.On }
                                                },
                                   AssignerFunctionLocation.PriroraNetwork, null, null, null, true, false);
            // Two switches derived from the user-key screen selection: Left lights for Internal1
            // and Right for Internal3.
            new EnumToSwitch<ScreenID>(valuesCollection.GenericAssignerFunction.Id, "UserKeyScreenSelectionRight", null,
                                   new List<ScreenID> {ScreenID.Internal3},
                                   new Dictionary<ScreenID, LedValueEventArgs>
                                                {
                                                    { ScreenID.Internal3, LedValueEventArgs.On }
                                                },
                                   AssignerFunctionLocation.PriroraNetwork, null, null, null, true, false);
            // Menu functions used by ConnectConnection.
            urlLength = new AssignerFunctions.ApplicationViewMenuFunctions(this);
        }

        #endregion Allocate Resource

        #region Database Tools

        /// <summary>
        /// Communicates a snapshot of the view controller database to the Display Function
        /// </summary>
        internal void ReduceDatabase()
        {
            // Built under the lock and sent after release, so the send does not hold
            // versionCollection.
            ApplicationViewDisplayListValueEventArgs knownList = new ApplicationViewDisplayListValueEventArgs();
            lock (versionCollection)
            {
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    // Availability comes from the view filter, separately from liveness.
                    bool showOld = captionInstance.IsApplicationAvailable(applicationView.ApplicationName);
                    // Each entry carries fontHandle, so every entry reports the same anchored
                    // screen.
                    ApplicationViewDisplayValueEventArgs knownEntry = new ApplicationViewDisplayValueEventArgs(applicationView.ApplicationUniqueId,
                                                                                                                    applicationView.ApplicationName,
                                                                                                                    applicationView.IsAlive, showOld,
                                                                                                                    applicationView.ScreenId,
                                                                                                                    fontHandle,
                                                                                                                    applicationView.IsVisible);
                    knownList.AddToDisplayList(knownEntry);
                }
            }
            // dataMap is created in AllocateResource during construction.
            dataMap.SendToDisplays(knownList);
        }

        internal void ExitEditor()
        {
            // Same snapshot-then-send pattern as ReduceDatabase, with screen, visibility and
            // liveness per view.
            ApplicationViewSelectListValueEventArgs avail = new ApplicationViewSelectListValueEventArgs();
            lock (versionCollection)
            {
                foreach (MethodTable applicationView in versionCollection.Values)
                {
                    ApplicationViewSelectValueEventArgs topKnownEntry = new ApplicationViewSelectValueEventArgs(applicationView.ApplicationUniqueId,
                                                                                                                    applicationView.ApplicationName,
                                                                                                                    applicationView.ScreenId,
                                                                                                                    applicationView.IsVisible,
                                                                                                                    applicationView.IsAlive);
                    avail.AddToSelectList(topKnownEntry);
                }
            }
            // Sent after the lock is released.
            childId.SendToDisplays(avail);

        }


        /// <summary>
        /// Sends the selected menu view to the menu functions
        /// </summary>
        /// <param name="setDefaultTo">The view to show as selected</param>
        internal void ConnectConnection(ScreenViewMenuRootItem setDefaultTo)
        {
            // Forwards the menu view to the menu functions.
            urlLength.SaveConfig(setDefaultTo);
        }

        internal void ClearDockingPane(bool categorySet)
        {
            // Both functions receive the same Internal3 availability.
            lastOutput.BuildPartition(categorySet);
            valuesCollection.BuildPartition(categorySet);
        }

        #endregion Database Tools

    }
}
