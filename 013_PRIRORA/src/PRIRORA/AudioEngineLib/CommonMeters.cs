namespace PRIRORA.AudioEngineLib
{
    /// <summary>Meter types (MeterID.MeterType) of the blitzer, Lt/Rt and binaural renderer meters.</summary>
    public enum CommonMeters
    {
        BlitzerMeter = 26,
        LtRtDecoderMeter = 27,
        LtRtDownMixerMeter = 28,
        BinauralRendererMeter = 29
    }
}
