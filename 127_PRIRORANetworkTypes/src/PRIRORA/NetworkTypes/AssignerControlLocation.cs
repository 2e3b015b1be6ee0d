namespace PRIRORA.NetworkTypes
{
    /// <summary>Where an assigner control lives.</summary>
    public enum AssignerControlLocation
    {
        Local,
        Main,
        PhysicalLedButton,
        // The two channel view programs (ChannelView1 and ChannelView2) and their controls.
        ChannelView1,
        ChannelView2,
        // Where the TSL UMD protocol setting (187) is assigned to the control that follows it.
        S1,
        // A control in another process, assigned through the network (190).
        Remote,
        // A control of this process, assigned to a function of a server it is a client of (114).
        Client,
        // The main menu button's screen view control (157), on the front panel's right side.
        FrontPanelRight,
        // The controls of the application view controller's groups (003).
        CrosspointPanel,
        Assigner = Local,
        // A control in this process's own assigner (019 builds its app manager groups with it).
        AppLocal = Local,
        // A control of this process that the application view controller (003) assigns by name.
        Glue = Local,
        // Named by the graphics assigner (092).
        DisplayConsole = 10,
        EtmsMachineLocation,
        Nominal,
        None,
        Normal,
        Stpd,
        // The access control screens' controls (002).
        OnScreen,
        // Where the quick control label strips (134) stand: the selected strip surfaces and the wave tile
        // with separate channel views, else the button panel's chan tile strips.
        ButtonPanelSelectedStripControl,
        ButtonPanelSelectedStripFader,
        ButtonPanelSelectedStripTouchControl,
        ButtonPanelSelectedStripTouchFader,
        WaveChanTile,
        ButtonPanelChanTileStrips,
        // 196's licence, query setup and updater view models.
        OnConnectedConsole,
        StaticDirectory,
        ViewModel,
        // The cue automation, event and switch following view models (196).
        Cfg,
        Control,
        Here,
        PanelSettings,
        SimplSharpOrHost,
        kMainArea,
        ui,
        // The loudness meter's combined meters (067), the effects settings window (067) and the FFT analyser's clear key's base location (067).
        Pane3 = 33,
        EffectsSettingsWindow = 34,
        Base = 35,
        // The setup menu's view models (151): its meter bridge import/export buttons, data, telnet, service and fader controls.
        Center_NotCrosspoint = 36,
        DriverModelParam = 37,
        Native = 38,
        WithController = 39,
        // Named by the effects group builders (065): the meter bridge layout panel, the matrix mixer's used size
        // control, the effects parameter display and the auto BPM group. Numbered clear of the values above.
        LayoutPanel = 6500,
        OnAssignerHardware = 6501,
        Plugin = 6502,
        Screen = 6503,
        // A path control that a path control event source (069) is assigned to. Numbered clear of the values above.
        NonFramePathControl = 6900,
        // The channel view's (033) strip function panel controls (FunctionPanel) and the bay section selector's
        // hardware control (HardwareControl). Numbered clear of the values above.
        FunctionPanel = 7300,
        HardwareControl = 7301,

        // Named by the main screen's group builders (026): where the controls of their tile, bay, strip, monitor and user
        // key groups are found. Numbered clear of the values above.
        BothFormatComponent = 7500,
        ControlPanel = 7503,
        Directly = 7504,
        FROM_DEFINITION = 7505,
        FrontPanel = 7506,
        GROUP = 7507,
        Globalparameters = 7508,
        GpioCpm = 7509,
        IRouter = 7510,
        Internal = 7511,
        LCD = 7512,
        LcdDisplay = 7513,
        LocalControlCenter = 7514,
        Loopback = 7515,
        MCU = 7516,
        MainScreen = 7517,
        MainTsi = 7518,
        Mapped = 7519,
        MixControlSurface = 7520,
        OnPanel = 7521,
        PrimaryPageAuxiliaryMaster = 7522,
        Right = 7523,
        RightA2 = 7524,
        SidePanel = 7525,
        SmallScreen = 7526,
        Surface = 7527,
        SurfaceParameterDisplayOnly = 7528,
        TouchScreen = 7529,
        controls = 7530,
        private_ = 7531,

        // Named by the front panel's tile assignment and call-to-screen (088). Numbered clear of the values above.
        Any = 8800,
        Centre = 8801,
        Location1 = 8802,
        MiddleRow = 8803,
        // The effects menu's (024) surface controls: its follow detail button and preset browser controls. Numbered clear
        // of the values above.
        RedundancyGraph = 2400,

        // The front panel's (025) screens: the connectivity centre screen and the overview's main screen. Numbered clear
        // of the values above.
        ConnectivityCentreScreen = 2500,
        BroadcastOverviewMainScreen = 2504,
    }
}
