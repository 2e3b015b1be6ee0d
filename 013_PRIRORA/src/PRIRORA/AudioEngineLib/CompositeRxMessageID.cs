namespace PRIRORA.AudioEngineLib
{
    /// <summary>Codes of the composite messages the DSP engine pushes for several process blocks at once.</summary>
    public static class CompositeRxMessageID
    {
        /// <summary>Signal present flags of the signal detectors: a count, then (detector, present) pairs.</summary>
        public const int SIGNAL_DETECTORS = 86;
    }
}
