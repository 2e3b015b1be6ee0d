namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum SwitchEventType
    {
        NotSet,
        PrePress,
        Press,
        Release,
        On,
        Off,
        Toggle,
        AbortCycle,
        CondOpenWhenOn,
        CondOpenWhenOff,
        NullEvent,
        Option1,
        Option2,
        Triggered,
        // Puts a switch back to its initial state.
        Reset,
        LongPress,
        Pulse,
        TwoPressStart,
        TwoPressComplete,
        TwoPressCancelled,
        // Other names the callers give the same events.
        // A switch turned on by the hardware itself (101's clear all attention function).
        HardwareTurnOn,
        // A tile switch test (162 TestPushSwitchFunction): the switch reports it is being polled, then that polling stopped.
        Polled,
        StoppedPolling,
        Closed = Press,
        KeyDown = Press,
        MouseDown = Press,
        SwitchPressed = Press,
        OnRegistered = Press,
        Open = Release,
        KeyUp = Release,
        MouseUp = Release,
        SwitchReleased = Release,
        OffRegistered = Release,
        SwitchOn = On,
        SwitchOff = Off,
        MouseToggle = Toggle,
        SWITCH_ON = On,
        SWITCH_OFF = Off,
        Insert = On,
        Remove = Off,
        NoAction = NotSet,
        Pressed = Press,
        Released = Release,
        SwitchedOn = On,
        SwitchedOff = Off,
        SwitchOpened = Release,
        Toggled = Toggle,
        // A switch let go (038's connectivity switches).
        Up = Release,
        // The name 101's clear all attention function gives a switch turned on.
        TurnOn = On,
        // The tiles' switch presses (162): a push, the switch going active, and a single (short) press.
        Push = Press,
        SwitchActive = Press,
        Short = Press,
    }
}
