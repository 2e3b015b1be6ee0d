namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// The major target of messages addressed to the DSP engine itself. Its callers pass it as
    /// TxMessage.Allocate's second argument, the payload buffer size, so Dsp is the default buffer
    /// size (128 bytes).
    /// </summary>
    public enum DspMajorTargets
    {
        Dsp = 128
    }
}
