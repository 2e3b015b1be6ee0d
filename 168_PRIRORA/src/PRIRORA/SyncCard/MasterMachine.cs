namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Enum with defines values for the MasterType setting on Timecode Generator Standard EEPROM
    /// </summary>
    public enum MasterMachine
    {
        /// <summary>
        /// The numeric values are stored at the MasterType offset and must stay fixed.
        /// </summary>
        Rs422 = 0,
        Midi = 1,
        Reader = 2,
        Generator = 3
    }
}
