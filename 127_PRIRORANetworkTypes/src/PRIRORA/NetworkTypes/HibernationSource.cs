namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum HibernationSource
    {
        // Members are added by the parts that name them.
        // The control surface's tiles: the control surface (023) monitors their input under this source, and the front
        // panel's hibernation manager (088) registers that monitor's "InputMonitor.Surface.HibernationState".
        Surface = 1,

        // The user interface: the front panel's hibernation inputs (088).
        UI = 100,
    }
}
