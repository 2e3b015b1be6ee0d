namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Enum defining valid MIDI position settings
    /// </summary>
    public enum MidiPosition
    {
        /// <summary>
        /// The numeric values are stored at the MidiFullPosition offset.
        /// </summary>
        MtcFull = 0,
        MtcLocate = 1
    }
}
