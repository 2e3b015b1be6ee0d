namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum AssignerFunctionLocation
    {
        Default,
        Local,
        Remote,
        Cue,
        This,
        ThisContainer,
        ThisSlot,
        UserArea,
        BaseScreen,
        BeginningOfChain,
        Server,
        CircuitCard,
        HybridTestPoint3,
        Test,
        Config,
        ConsoleAssigner,
        Ned,
        RalneRen,
        ServerPc,
        ControlRoom,
        User,
        Network,
        Client,
        ViewTab,
        LedFunction,
        System,
        F1,
        // A function of the front panel program (the "Call To Screen Left" function, 088, that 093 assigns).
        Front,
        // The console's own server (190 quick-load slots).
        Console,
        // A function that the whole network shares, reached through the server of that name (114).
        NetworkWide,
        // The main menu button's screen view function (157), on the front panel's left side.
        FrontPanelLeft,
        // A global setting: the on-screen keyboard's input language function (197 KeyboardWindow).
        Global,
        // A function of the control surface that a KVM card's GPIO drivers are assigned to (109).
        Surface,
        // The application view controller (003): the user key screen switches, the screen page menu's
        // root and setup switches, and the functions its groups list without showing them.
        PriroraNetwork,
        ScreenView,
        ScreenViewSetup,
        Unseen,
        // Other names the callers give the function in this process's own assigner.
        Internal = Local,
        Assigner = Local,
        // A subscriber asking for a function of this assigner back through a proxy control.
        Back = Local,
        // A function in this process's own assigner (019 builds its app manager groups with it).
        AppLocal = Local,
        // Named by the graphics assigner (092).
        ASSIGNER_CURRENT_APP = 37,
        ActiveFunction,
        All,
        AllWalls,
        Alt,
        AssignerToNetworkClient,
        AssignerToNetworkServer,
        Bay,
        ContributionHeader,
        Control,
        Core,
        Current,
        DeviceFunctionGroups,
        DirectlyAssigned,
        Display,
        EffectsRack,
        FunctionArea,
        Graphics,
        GroupCollection,
        Invisible,
        MCP,
        None,
        Normal,
        Pafl,
        Physical,
        ScreenA,
        Screens,
        SignalNameDictionary,
        SourcePath,
        SymetrixLayer1,
        TileApi,
        TileClient,
        TileRuntime,
        Tiles,
        UToS,
        UserInterfaceLocation,
        // The access control screens' current access level function (002).
        WithinView,
        // A function held by a display client (192's surface lock function).
        DisplayClient,
        // The quick control label strips (134): their label functions come from the strip flip function
        // panel, their flip and path lock functions from all devices.
        StripFlipFunctionPanel,
        AllDevices,
        // Functions of the whole Dante device set, held once by the program that hosts the devices
        // (179's recalibrate-all switch and the device health subscriptions).
        Centralised,
        // The patch routing screen's functions (140): the current show file path and the patch file browser.
        Dispatcher,
        // The DSP processor card, whose software and firmware versions the console updater shows (196).
        ProcessorCard,
        // The broadcast tile manager (193): the KVM card's functions in this same program.
        Tempest = Local,
        // The program's own assigner, where 179's ownership switches find their ownership functions.
        Main = Local,
        // The shared view models' menu builders and screens (196).
        // Numbered clear of the aliases above, so no member below takes an existing member's value.
        ApplicationMenu = 7000,
        Basic,
        BreakAssignerMonitorDimNumber,
        BreakAssignerMonitorPanelNumber,
        ConsoleOptionsControlSettings,
        Event,
        MainPrirora,
        OwnSoftKey,
        SelectPathFaderLevel,
        Showfile,
        SignalProcessing,
        SoftKey2,
        SoftKeyArrayAndHardwarePrirora,
        SoftKeyScreen,
        Strip,
        StripNeverLatch,
        UserAssignmentDialog,
        // 196's connectivity, routing, licence, clock, rehearse and updater view models (numbered clear of the values after the aliases above).
        AssignmentAndSubscription = 300,
        Body = 301,
        ConsoleConnectedAssigner = 302,
        Engine = 303,
        Hardware = 304,
        SourcePort = 305,
        TileFirmware = 306,
        Top = 307,
        // The cue automation, event and menu list view models (196) (numbered clear of the values after the aliases above).
        AutomixAndFilters = 400,
        Device = 401,
        Embedded = 402,
        EventAssignerModule = 403,
        LocalMachine = 404,
        Master = 405,
        Right = 406,
        TopLeft = 407,
        TopLevelGadget = 408,
        ViewPersistedAssigns = 409,
        engine = 410,
        kValueProvider = 411,
        standardUserFolder = 412,
        // The status strip's functions (167): those of the upper left and upper right of the status bar, and the
        // per-screen time-of-day functions and application view function its time display swapper assigns (Plugin).
        // Numbered clear of the values above.
        UpperLeft = 500,
        UpperRight = 501,
        Plugin = 502,
        // The loudness meter's power history functions (067).
        Pane2 = 7017,
        // The setup menu's view models (151): its service, data, fader, hardware config, telnet and meter bridge pages'
        // functions. Numbered clear of the values above.
        Admin = 600,
        AssignerButton = 601,
        BackupMbData = 602,
        Calibrate = 603,
        GraphicsAssigner = 604,
        LocalOnly = 605,
        Native = 606,
        NetworkDatabase = 607,
        Press = 608,
        Type_Boolean_WithToggle = 609,
        // Named by the effects group builders (065). Numbered clear of the values above.
        AttachFunction = 6500,
        Backup = 6501,
        Banked = 6502,
        BelowLcd = 6503,
        ControlledFromWithinGroup = 6504,
        EffectModel = 6505,
        EffectSelection = 6506,
        EffectsWindow = 6507,
        ExecuteMenu = 6508,
        Function = 6509,
        FunctionEditor = 6510,
        GRAPHICS = 6511,
        Hidden = 6512,
        Host = 6513,
        Key = 6514,
        NoFeedback = 6515,
        ObjectOutput = 6516,
        PageMenu = 6517,
        Persistent = 6518,
        Primary = 6519,
        Rack = 6520,
        ResourceModel = 6521,
        RotaryControlUsingCaptionSet = 6522,
        SoftSwitch = 6523,
        TreatmentState = 6524,
        UsbMidiIn = 6525,
        // The overview screen's groups (132): its path functions on the path's own page (LocalPage), the functions it
        // works out itself (Logic), its bank select switches (DefaultDsp) and the functions its select switches and
        // layer metadata control reach through the button bar (ButtonBar). Numbered clear of the values above.
        LocalPage = 8000,
        Logic = 8001,
        DefaultDsp = 8002,
        ButtonBar = 8003,
            // The setup menu's options pages (151): the switch following functions (the follow setup) and the broadcast
        // console's query mode and soft key functions. Numbered clear of the values above.
        SwitchFollowing = 8100,
        Broadcast = 8101,
        // Where the event manager's hosts (069) find the functions they drive or watch: a fader source's gain and
        // mute (Both), an AFV destination's AFV function (Destination), a fader destination's fader (Fader) and
        // a path control source's event function (Toolbar). Numbered clear of the values above.
        Both = 8200,
        Destination = 8201,
        Fader = 8202,
        Toolbar = 8203,
        // Named by the main screen's group builders (026): where the functions of their tile, bay, strip, function panel,
        // monitor, path live and connectivity groups are found. Numbered clear of the values above.
        Arc = 7500,
        AssignerLibraries = 7501,
        Background = 7502,
        BroadcastMonitor = 7503,
        BroadcastRemote = 7504,
        ChannelStrip = 7505,
        Daw = 7506,
        Detail = 7507,
        Digico = 7508,
        DisplayFunctionOnly = 7509,
        External = 7510,
        ForwardToMonitor = 7511,
        ForwardToSelection = 7512,
        FrontPanel = 7513,
        Function5 = 7514,
        Function6 = 7515,
        FunctionPanel = 7516,
        FunctionPanelDisplayed = 7517,
        Globalparameters = 7518,
        HiddenLocal = 7519,
        Left = 7520,
        LeftAndRight = 7521,
        LeftSwitchBoard = 7522,
        Localparameters = 7523,
        MCU = 7524,
        Mapped = 7525,
        MasterController = 7526,
        MasterFunctions = 7527,
        Middle = 7528,
        MixControlSurface = 7529,
        Monitor = 7530,
        OnlyTextMonitor = 7531,
        OnlyTimerMonitor = 7532,
        Panel = 7533,
        Path = 7534,
        PrimaryPageAuxiliaryOption = 7535,
        PrimaryPageAuxiliaryPfk = 7536,
        PrimaryPageContinuousOption = 7537,
        PrimaryPageContinuousOptionUnnamed = 7538,
        Range = 7539,
        RemoteServer = 7540,
        Screen = 7541,
        ScreenContext = 7542,
        ScreenSelector = 7543,
        Shortcut = 7544,
        Software = 7545,
        StartupPartner = 7546,
        Static = 7547,
        Strip2 = 7548,
        TextAndTimerMonitors = 7549,
        Virtual = 7550,
        Stem = 7551,

        // The control tiles' functions in the tile's state machine and at the active DSP, as 026's tile groups name them
        // (TileAssignerFunctionLocations). Numbered clear of the values above.
        StateMachine = 7560,
        Ah = 7561,

        // Named by the front panel's tile assignment, call-to-screen and channel view groups (088). Numbered clear of the values above.
        Any = 8800,
        Centre = 8801,
        Channels = 8802,
        LocalFunction = 8803,
        Location = 8804,
        MiddleRow = 8805,
        Next = 8806,
        Setup = 8807,
        Tile = 8808,
        TopRow = 8809,

        // Named by the setup menu (078): the local panel's own setup functions (brightness, hibernation, focus
        // lock, press-and-hold...) and the setup menu's screen page switches (ConsoleLeft1). Numbered clear of the
        // values above.
        LocalPanel = 7800,
        ConsoleLeft1 = 7801,
        // The effects menu's (024) surface functions: the presets navigator and drive space functions (FunctionList)
        // and the combined follow detail function (QuickControl). Numbered clear of the values above.
        FunctionList = 2400,
        QuickControl = 2401,

        // The front panel (025): the programs whose status bars it combines and whose functions it assigns (the audio
        // server's system time, the setup menu's special functions), and the location of its strip select base
        // functions and layer manager functions (Item3). Numbered clear of the values above.
        Item3 = 2500,
        AudioServer = 2501,
        ChannelView1 = 2502,
        ChannelView2 = 2503,
        ControlSurface = 2504,
        OverviewScreen = 2505,
        AutomationMenu = 2506,
        EffectsMenu = 2507,
        SetupMenu = 2508,
        MeterBridgeController = 2509,
    }
}
