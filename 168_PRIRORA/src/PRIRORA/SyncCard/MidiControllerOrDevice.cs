namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Enum defining valid MIDI controller/device settings
    /// </summary>
    public enum MidiControllerOrDevice
    {
        /// <summary>
        /// The numeric values are stored at the MidiControllerOrDevice offset.
        /// </summary>
        Device = 0,
        Controller = 1
    }
}
