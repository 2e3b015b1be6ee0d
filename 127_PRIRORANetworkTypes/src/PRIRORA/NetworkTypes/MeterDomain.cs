namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum MeterDomain
    {
        UnSpecified,
        Daw,
        Core,
        /// <summary>Dante devices' meters, stored by DraneNo.Metering (184).</summary>
        DanteMetering,
        // The domain the DAW meter functions (060) give their meter entries, which no reader uses.
        Output,
    }
}
