namespace PRIRORA.AudioEngineLib
{
    public partial class MeterID
    {
        /// <summary>Meter types (MeterType) of the detector meters: BBC PPM, signal detector, sidechain and sub synth.</summary>
        public static class DetectorTypes
        {
            public const int BBC_PPM = 30;
            public const int MAIN_METER_SIGNAL_DETECTOR = 31;
            public const int POST_FADER_SIDECHAIN_DETECTORS = 34;
            public const int SUB_SYNTH = 35;
        }
    }
}
