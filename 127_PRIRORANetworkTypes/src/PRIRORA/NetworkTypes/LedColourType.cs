namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum LedColourType
    {
        NotSet,
        None,
        Normal,
        Off,
        Red,
        Black,
        Automatic,
        Default,
        GreenRedAmber,
        Blink,
        Gblue,
        Green,
        Lblue,
        Magenta,
        Mblue,
        Mgray,
        Orange,
        Unlit,
        White,
        Yellow,
        Combo,
        Blue,
        Cyan,
        Purple,
        LightGreen,
        Pink,
        LightBlue,
        GrassGreen,
        Offline,
        StreamOff,
        Unknown,
        RegularityFilterSource,
        Amber,
        Dark,
        Singular,
        // The plain LED colour of the Dante device refresh switch (085).
        Led,
        Grey,
        // The connectivity functions (038).
        Active,
        Plain,
        // The routing client's auto-routing functions (138).
        Standard,
        // The sync card's firmware functions (168).
        RED_GREEN,
        // The screen page menu's shortcut switches (003).
        OffWhite,
        ColourNone = None,
        Unspecified = NotSet,
        Green_Light = LightGreen,
        Blue_Light = LightBlue,
        PriroraRed_KeyBoardEtc = Red,
        OFF = Off,
        // The white the tiles' test functions (162) light.
        BrightWhite = White,
        // The KVM card proxy (110): its GPIO drivers' functions, and its card and proxy information
        // functions.
        DEFAULT = Default,
        Undefined = NotSet,
        // Named by the graphics assigner (092).
        BarBright = 42,
        Bicolour,
        DarkClear,
        FixColour,
        FromLedStatus,
        Unused,
        Webserver,
        LED_COLOUR_DEFAULT = Default,
        LedOff = Off,
        NoColour = None,
        NoDisplay = None,
        // The gray of a flipped quick control label's bottom line (134).
        GrayColour = Grey,
        // The USB tiles (192): a latch switch's plain LED, and the colour of the environment
        // functions (the hardware config rebuild).
        StandardLed = Led,
        Environment = Webserver + 1,
        // The Dante device functions (179): the standard LED colour of the IP address list, and the
        // single colour of the sample rate function.
        StandardLedColour = StandardLed,
        Mono = Environment + 1,
        // The broadcast tiles (193): the signal meter colour breaks, and the gate LED's mid level (the rose row of
        // the tile colour table).
        PURPLE = Purple,
        GREEN = Green,
        RED = Red,
        Rose = Pink,
        // The Dante stage box (056): the dim and bright LED levels of its attention, gain and mute
        // parameters; and the high amber of the mixed-format stage box's mic gain LED (074).
        Dim = Mono + 1,
        Bright,
        AmberHigh,
        BlueRedSwitch,
        NONE,
        NoLight,
        OneColour,
        // The wireless receivers (154): the LED colours of an Axient channel's mic gain and mute.
        AmberOrange1,
        RgbGreen,
        // The automation menu's store/recall filter group light (015).
        BLUE = Blue,
        // The status strip's icon brushes (167): energy mode paints an icon black, as None does.
        // Numbered clear of the aliases above.
        Energymode = 7000,
        // A function that drives no LED (017's global redundancy switch).
        NoLEDControl = None,
        // The effects slots' route LEDs, the ambisonics transcoder's colour and the FFT analyser's clear key (067).
        LimeGreen = 7001,
        Violet = 7002,
        Res = 7003,
        // The effects selection functions' page, band and curve colours (065). Numbered clear of the values above.
        BookmarkSelectUnvaryingColour = 6500,
        BookmarkSelectUnvaryingColourBegin = 6501,
        Curve1VaryingColour = 6502,
        Curve2VaryingColour = 6503,
        Curve3VaryingColour = 6504,
        Curve4VaryingColour = 6505,
        DelayBookmarkSelectUnvaryingColour = 6506,
        DynamicsBookmarkSelectUnvaryingColour = 6507,
        EqBookmarkSelectUnvaryingColour = 6508,
        FftAnalyserBookmarkSelectUnvaryingColour = 6509,
        MatrixMixerBookmarkSelectUnvaryingColour = 6510,
        // The colour of an overview bank (132) whose bank is on its tile. Numbered clear of the values above.
        Tile = 7004,
        // The channel view's (033) bus route indicators (MasterRouter) and its strips' select/spill switch combiner
        // (GreenAmber). Numbered clear of the values above.
        MasterRouter = 7300,
        GreenAmber = 7301,

        // Named by the main screen's group builders (026): the shades and the section colour schemes of their selection
        // and paging switches. Numbered clear of the values above.
        GreenBright = 7500,
        GreenMedium = 7501,
        BlueBright = 7502,
        OrangeSoft = 7503,
        RedLight = 7504,
        AvionColourScheme = 7505,
        FaderMute = 7506,
        DeEsser = 7507,
        Insert = 7508,
        Gate = 7509,
        EQFilter = 7510,
        EQBands = 7511,
        Delay = 7512,
        Comp = 7513,
        Routes = 7514,
        InBalance = 7515,

        // Named by the front panel's mute grouping setup and monitor section functions (088). Numbered clear of the values above.
        DarkOrange = 8800,
        PureGreen = 8801,
    }
}
