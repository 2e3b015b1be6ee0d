namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum EventSourceType
    {
        AutomationOutput,
        ConsoleFunction,
        FaderClose,
        FaderFunction,
        FaderOpen,
        GpInput,
        MidiInput,
        PathControls,
        UserKey,
        // A source with no type yet (196 EventSource).
        None,
        // The sources the event manager (069) makes for the events that send their state to a manager, and the
        // switch sources it marks when an event is duplicated; they have no host.
        Emulated,
        EmulatedSwitch,
        EmulatedSwitchEventHub,
        Switch,
    }
}
