namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The logical LEDs whose names their controls and functions are built under: the status bar's time-of-day LED
    /// (167's time display swapper names its control and per-screen functions after it).
    /// </summary>
    public enum LogicalLedId
    {
        StatusBarTimeIsTimeOfDay,
    }
}
