namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum EventDestinationType
    {
        Afv,
        AutomationInput,
        ConsoleFunction,
        FaderFunction,
        GpOutput,
        MidiOutput,
        // The destinations the event manager (069) makes for the events that take their state from a manager, the
        // logger destinations it marks when an event is duplicated, the TSL4 destination that old data may hold
        // (removed on load), and no destination (a removed one's type).
        Logger,
        SmartLogger,
        SmartLoggerEventHub,
        TSL4,
        None,
    }
}
