namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>Event ids of the ConMon traces.</summary>
    internal enum TracingEvent
    {
        Miscellaneous = 0,
    }
}
