namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum GpiOutputAction
    {
        Follow,
        Pulse,
        Toggle,
        // The GPI output destination's other actions (069): no action (old data, 1.1 and before), and the output
        // set on (latch) or off (unlatch) on the event's active edge.
        None,
        latch,
        unlatch,
    }
}
