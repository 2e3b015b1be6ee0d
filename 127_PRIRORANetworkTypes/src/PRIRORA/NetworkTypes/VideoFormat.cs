namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum VideoFormat
    {
        // Members are added by the parts that name them.

        /// <summary>SD 525-line interlaced at 59.94 fields/s (NTSC): 150's system clock page starts on it.</summary>
        [System.ComponentModel.Description("NTSC 525i 59.94")]
        Sd525i59_94 = 100,

        // The manual video frame rates that the setup menu's groups (078) name their "ManualVideoFrameRate." functions
        // after (their descriptions), beside NTSC (Sd525i59_94): 24 fps drop frame, 24 fps and 25 fps.
        [System.ComponentModel.Description("24DF")]
        PAL24DF = 101,
        [System.ComponentModel.Description("24")]
        PAL24 = 102,
        [System.ComponentModel.Description("25")]
        PAL25 = 103,
    }
}
