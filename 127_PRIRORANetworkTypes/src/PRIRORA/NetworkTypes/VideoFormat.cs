namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum VideoFormat
    {
        // Members are added by the parts that name them.

        /// <summary>SD 525-line interlaced at 59.94 fields/s (NTSC): 150's system clock page starts on it.</summary>
        [System.ComponentModel.Description("NTSC 525i 59.94")]
        Sd525i59_94 = 100,
    }
}
