namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum GpiOutputAction
    {
        Follow,
        Pulse,
        Toggle,
    }
}
