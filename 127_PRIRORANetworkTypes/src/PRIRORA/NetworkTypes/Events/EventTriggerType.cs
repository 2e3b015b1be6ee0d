namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum EventTriggerType
    {
        // Members are added by the parts that name them.
        // How an event's sources make it active (069's Event): the latest status of one, all of them, any one.
        Single,
        All,
        AnyOne,
    }
}
