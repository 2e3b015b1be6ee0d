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
    }
}
