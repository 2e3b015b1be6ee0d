namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DisplayUnits
    {
        DisplayUnitsUnknown,
        // The unit that a value's DisplayAs implies (ms for times).
        Native,
        minutes,
        seconds,
        Hz,
        BPM,
        None,
        Normal,
        All,
        EventNonNumeric,
        Generic,
        Index,
        Integer,
        Normalised,
        OneBased,
        ShowValue,
        U0,
        AdcValue,
        Centimeters,
        Centimetres,
        DegreesPerFrame,
        DegreesPerMinute,
        Feet,
        Fractions,
        Frames,
        Hertz,
        Inches,
        LK,
        LKFS,
        LU,
        LUFS,
        Meter,
        Metres,
        MilliHz,
        Milliseconds,
        Minutes,
        Plain,
        Seconds,
        Off,
        Blank,
        LedBrightness,
        Words,
        Percentage,
        // Units of a two-state value.
        Boolean,
        Raw,
        // A switch whose value is on or off (004's app manager buttons).
        On,
        // The connectivity functions (038): an enum value, a slot notice, no units given.
        Enum,
        SignalsText,
        Unspecified,
        // Small units (138's routing configuration function).
        Small,
        // Units always shown (101's device functions).
        Always,
        // Plain text (109's KVM card firmware functions).
        Text,
        // The application view controller's functions (003).
        Units,
        Quanta,
        // The KVM card proxy (110): its KVM functions, and its card and proxy information functions.
        OneValuePerSetLevel,
        Square,
        Auto = Native,
        Unknown = DisplayUnitsUnknown,
        Default = Native,
        NONE = None,
        NoUnits = None,
        No = None,
        SECONDS = Seconds,
        MILLISECONDS = Milliseconds,
        METERS = Metres,
        CENTIMETERS = Centimetres,
        FEET = Feet,
        INCHES = Inches,
        // The tiles' test functions (162).
        Sec = Seconds,
        // The KVM card proxy's GPIO drivers (110).
        AUTO = Native,
        // Named by the graphics assigner (092).
        Any = 56,
        Discrete,
        Hex,
        Int,
        Led,
        Num,
        Numbers,
        NO_UNITS = None,
        // The keyboard and mouse emulation functions (161): a soft key's on/off, and a mouse scroll's clicks.
        Bool = Boolean,
        Scroll = 200,
        // A plain value (179's device IP address list).
        PlainValue = Plain,
        // The audio engine's (013) functions; numbered clear of the aliases above.
        False = 5000,
        FirstUnitIndex,
        NotTemperature,
        Unity,
        noUnits,
        // A switch that is on or off (017's global redundancy switch).
        OnOff = On,
        // The matrix mixer's make-input-visible switch (065).
        Query = 6500,

        // Named by the front panel's call-to-screen function (088). Numbered clear of the values above.
        Hardware = 8800,
    }
}
