namespace PRIRORA.AudioEngineLib
{
    /// <summary>Meter types (MeterID.MeterType) named after the DSP processes they meter.</summary>
    public static class DspStrings
    {
        public const int DSP_PROC_AUTO_GAIN = 38;
    }
}
