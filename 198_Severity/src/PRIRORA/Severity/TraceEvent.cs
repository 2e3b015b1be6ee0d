namespace PRIRORA.Severity
{
    /// <summary>
    /// Event ids of trace events; General is the id of a message that has no id of its own.
    /// </summary>
    public enum TraceEvent
    {
        General = 0
    }
}
