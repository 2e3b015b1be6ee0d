namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// The clock select level a setting applies to: ClockControl keeps one clock selection for the
    /// redundant level and one for the nonredundant level; the SETCLK commands name Primary and
    /// Fallback.
    /// </summary>
    public enum ClockLevel
    {
        Primary,
        Fallback,
        Redundant,
        Nonredundant
    }
}
