namespace PRIRORA.RenveliaWirelessStagebox.Driver.Parameters
{
    /// <summary>
    /// The values of a receiver channel's RF power bars parameter ("RFPowerBars"): the bar count the channel
    /// drivers work out from the receiver's metering samples, 0 (no signal) to 6, or <see cref="Unknown"/> when
    /// the receiver reports its transmitter's RF power as unknown.
    /// </summary>
    public static class RfPower
    {
        /// <summary>No bars: the value the parameter starts at.</summary>
        public const int Minimum = 0;

        /// <summary>
        /// The RF power is unknown; 255 is the value the receiver itself reports for an unknown transmitter power
        /// level, and the top of the console's RF status range.
        /// </summary>
        public const int Unknown = 255;

        /// <summary>The values the parameter takes: each bar count, and <see cref="Unknown"/>.</summary>
        public static readonly int[] IntegerSet = { 0, 1, 2, 3, 4, 5, 6, Unknown };
    }
}
