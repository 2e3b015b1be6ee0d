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
        // Named by the graphics assigner (092).
        Activate = 23,
        ActiveHigh,
        ActiveLow,
        ActiveValueChanged,
        BUTTON_FUNCTION_SET,
        Cancel,
        Deactivate,
        FallingEdge,
        Latch,
        MakeNullOnOfRequest,
        MakeOffRequest,
        MakeOnRequest,
        MakeToggleRequest,
        MomentarySwitchMakeDown,
        MomentarySwitchMakeUpDown,
        RisingEdge,
        ShortPress,
        StartDown,
        Switch,
        TOGGLE_FUNCTION_TOGGLE,
        ButtonDown = Press,
        ButtonOff = Off,
        ButtonOn = On,
        ButtonUp = Release,
        Down = Press,
        // A single press of a switch (192's hardware config rebuild acts on it).
        Click = Press,
        // A press that reaches a switch from another one (039's per-regular clear attention function acts on it).
        SwitchRadiated = TOGGLE_FUNCTION_TOGGLE + 1,
        // A press and its release as one event (067's dynamic EQ gain selection).
        PressAndRelease = 44,
        // Named by the event manager's sources (069): a fader mute's second push (counts as muted), a user key's
        // switch in limbo and released in limbo, and a path control's all off, double tap and subsequent count.
        // Numbered clear of the values above.
        DPush = 6900,
        Limbo = 6901,
        ReleasedInLimbo = 6902,
        AllOff = 6903,
        DoubleTap = 6904,
        SubsequentCount = 6905,

        // Named by the front panel's details view interlock (088). Numbered clear of the values above.
        Primary = 8800,
        Secondary = 8801,
    }
}
