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
    }
}
