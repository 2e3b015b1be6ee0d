namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Constants that relate to how samples should be assembled/split in a TDM frame.
    /// </summary>
    public enum TdmScheme
    {
        /// <summary>
        /// Samples from different ports alternate within the frame.
        /// </summary>
        InterleavedPorts,

        /// <summary>
        /// Each port's samples are kept together in one contiguous run.
        /// </summary>
        Block,

        /// <summary>
        /// No scheme: the connector's connections are not rewired on a sample rate change, only
        /// by explicit calls (030's MadiIoRange gives it by default).
        /// </summary>
        None,

        /// <summary>
        /// The FX loop's scheme (039's GlobalFxLoopController); as with <see cref="Block"/>, the
        /// connector's connections are not rewired on a sample rate change.
        /// </summary>
        Dual,

        /// <summary>
        /// The Blacklight ports' scheme on a console that locks to MADI over Blacklight (017's
        /// BlacklightIOProvider): the MADI is clocked by an external master. As with
        /// <see cref="Block"/>, the connector's connections are not rewired on a sample rate change.
        /// </summary>
        Mode2ExternalMasterClock = 4,

        /// <summary>
        /// The Blacklight ports' scheme on any other console (017's BlacklightIOProvider): single-wire
        /// MADI. As with <see cref="Block"/>, the connector's connections are not rewired on a sample
        /// rate change.
        /// </summary>
        SingleWireMadi = 5
    }
}
