namespace PRIRORA.AudioEngineLib
{
    /// <summary>Meter type of the ambisonics transcoder meters and graph type of the FFT overlay graph.</summary>
    public static class MeteringType
    {
        public const int AmbisonicsTranscoderProcess = 36;
        public const int FftOverlayGraphProcess = 43;
    }
}
