namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// The legacy word clock codes: on broadcast-family systems word clock is sent to the DSP as a
    /// video clock source whose input is one of these (ClockControl.SendClockSelect).
    /// </summary>
    public enum LegacySyncSource
    {
        SYNC_INT_WC = 0,
        SYNC_EXT_WC = 1
    }
}
