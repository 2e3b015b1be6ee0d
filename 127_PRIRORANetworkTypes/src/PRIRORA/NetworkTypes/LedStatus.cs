namespace PRIRORA.NetworkTypes
{
    /// <summary>What an LED shows: off, lit or flashing.</summary>
    public enum LedStatus
    {
        Off,
        On,
        Flash,
        // No status given.
        Unknown,
        Heartbeat,
        // Fast flashing, and the lit and flashing states in the user defined colours (190 LED view models).
        FlashOnOffFast,
        NotFlashing_UserDefinedColour_1,
        NotFlashing_UserDefinedColour_2,
        FlashOnOff_UserDefinedColour_1,
        FlashOnOffFast_UserDefinedColour_1,
        // Lit to show a stored user setting; the switch it lights counts as off.
        OnUserStore,
        // A two-colour LED lit green (the Dante device refresh switch, 085).
        Green,
        // Flashing yellow: the auto-routing switch released (138).
        BlinkYellow,
        // A tile LED (162): pulsing, pulsing fast, lit dimmed; and a two-colour LED lit red (its fine adjust switch, 162; 003).
        PulseDisplayStatusOff,
        PulseFastDisplayStatusOff,
        SolidDisplayStatusDim,
        Red,
        NotFlashing = On,
        // A two-colour switch LED lit green (the "Call To Screen Left" switch, 088 and 093).
        GreenOnRedOff = On,
        FlashOnOff = Flash,
        FixedOn = On,
        Repeated = On,
        LedOn = On,
        LedSteadilyOff = Off,
        Valid = On,
        LedOff = Off,
        SolidOn = On,
        Flashing = Flash,
        // The flashing a tile LED shows (162), and a mono LED lit dimmed (162 MonoLed).
        FlashDisplayStatusOn = Flash,
        FlashFastDisplayStatusOn = FlashOnOffFast,
        Soaking = SolidDisplayStatusDim,
        // Named by the graphics assigner (092).
        FlashB = 17,
        FlashC,
        PressRelease,
        BlinkFast = FlashOnOffFast,
        Enabled = On,
        FlashingOn = Flash,
        LEDFlash = Flash,
        LEDOn = On,
        LED_OFF = Off,
        Light = On,
        OFF = Off,
        ON = On,
        // A one-colour LED flashing red (196's path copy).
        // Numbered clear of the aliases above, so no member below takes an existing member's value.
        OneColourFlashRed = 7000,
        // The lit LED of the status bar's time-of-day function (167: "the LED on").
        ControlOn = On,
        // The automix pages' (067) page select LEDs and the ambisonics transcoder's mic view LED: steadily lit.
        StaticOn = 7001,
        StaticIlluminate = 7002,
        // Lit bright white: the mix pass "Store As" soft key's LED while not pressed (150's MixPassStoreSoftKeysControl).
        WhiteBright = 7003,
        // The LED status of a fader's "Enabled" function that the channel view's fader remote control (033) reads as the
        // fader being selected. Numbered clear of the values above.
        Passive = 7300,
        // The initial state of the front panel's (025) "MeterBridgeControllerIsSubscribed" LED, a single boolean LED that
        // its meter bridge controller client's connection changes turn on and off. Numbered clear of the values above.
        BooleanSingle = 7004,
    }
}
