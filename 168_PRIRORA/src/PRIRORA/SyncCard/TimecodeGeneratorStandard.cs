namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Used to define the set of expect values for a Timecode Generator standard setting
    /// </summary>
    public enum TimecodeGeneratorStandard
    {
        /// <summary>
        /// The numeric values are stored at the GenStandard offset and must stay fixed.
        /// </summary>
        EbuPal = 0,
        Smpte = 1,
        Film = 2,
        SmpteDrop = 3
    }
}
