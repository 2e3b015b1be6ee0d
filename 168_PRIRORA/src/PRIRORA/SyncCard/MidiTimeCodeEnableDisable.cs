namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Enum defining valid MIDI time code enable/disable settings
    /// </summary>
    public enum MidiTimeCodeEnableDisable
    {
        /// <summary>
        /// Enable is 0 and Disable is 1, so zero means enabled.
        /// </summary>
        Enable = 0,
        Disable = 1
    }
}
