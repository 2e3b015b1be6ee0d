namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DisplayUnits
    {
        DisplayUnitsUnknown,
        // The unit that a value's DisplayAs implies (ms for times).
        Native,
        minutes,
        seconds,
        Hz,
        BPM,
        None,
        Normal,
        All,
        EventNonNumeric,
        Generic,
        Index,
        Integer,
        Normalised,
        OneBased,
        ShowValue,
        U0,
    }
}
