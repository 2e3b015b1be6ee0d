namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum EventType
    {
        AutomationInput,
        AutomationOutput,
        ConsoleFunction,
        UserKey,
        // The event manager's (069) event types: path control and fader start events, and the events that send
        // their state to a manager or take it from one (their one source, or destination, is made for them).
        PathControl,
        FaderStarts,
        ReceiveFromManager,
        SendToManager,
        SendToManagerEventHub,
        ReceiveFromManagerEventHub,
    }
}
