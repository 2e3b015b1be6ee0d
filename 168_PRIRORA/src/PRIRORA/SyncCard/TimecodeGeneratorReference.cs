namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Enum with defines values for the GenReference setting on Timecode Generator Reference EEPROM
    /// </summary>
    public enum TimecodeGeneratorReference
    {
        /// <summary>
        /// The numeric values are stored at the GenReference offset and must stay fixed.
        /// </summary>
        Xtal = 0,
        Video = 1,
        Ltc = 2,
        Mtc = 3,
    }
}
