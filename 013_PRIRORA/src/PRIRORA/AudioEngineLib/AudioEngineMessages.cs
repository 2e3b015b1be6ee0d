namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the ambisonics and FFT overlay process messages. Each is the code that sets a value;
    /// the query whose reply Check compares is one above it (the numbers Check names).
    /// </summary>
    public static class AudioEngineMessages
    {
        public const int AMBISONICS_ENCODER_USED = 8900;
        public const int AMBISONICS_ENCODER_INSTATE = 8904;
        public const int AMBISONICS_ENCODER_INPUT_ROUTE = 8906;
        public const int AMBISONICS_ENCODER_AZIMUTH = 8908;
        public const int AMBISONICS_ENCODER_ELEVATION = 8910;
        public const int AMBISONICS_ENCODER_GAIN = 8912;
        public const int AMBISONICS_ENCODER_NORMALISATION = 8914;
        public const int AMBISONICS_ENCODER_OUTPUT_ORDER = 8916;

        public const int AMBISONICS_DECODER_USED = 9000;
        public const int AMBISONICS_DECODER_INSTATE = 9004;
        public const int AMBISONICS_DECODER_INPUT_ROUTE = 9006;
        public const int AMBISONICS_DECODER_INPUT_ORDER = 9008;
        public const int AMBISONICS_DECODER_INPUT_NORMALISATION = 9010;
        public const int AMBISONICS_DECODER_ROLL = 9012;
        public const int AMBISONICS_DECODER_PITCH = 9014;
        public const int AMBISONICS_DECODER_YAW = 9016;
        public const int AMBISONICS_DECODER_OUTPUT_TARGET = 9018;
        public const int AMBISONICS_DECODER_MULTISPEAKER_DECODER_TYPE = 9020;
        public const int AMBISONICS_DECODER_BINAURAL_VIRTUAL_SPEAKER_ARRAY = 9022;
        public const int AMBISONICS_DECODER_BINAURAL_HRTF_DATA = 9024;
        public const int AMBISONICS_DECODER_BINAURAL_SHELF_FREQ = 9026;

        public const int AMBISONICS_DECODER_2_USED = 9100;
        public const int AMBISONICS_DECODER_2_INSTATE = 9104;
        public const int AMBISONICS_DECODER_2_INPUT_ROUTE = 9106;
        public const int AMBISONICS_DECODER_2_INPUT_ORDER = 9108;
        public const int AMBISONICS_DECODER_2_INPUT_NORMALISATION = 9110;
        public const int AMBISONICS_DECODER_2_DECODE_ORDER = 9112;
        public const int AMBISONICS_DECODER_2_NFC_ENABLE = 9114;
        public const int AMBISONICS_DECODER_2_NFC_DISTANCE = 9116;
        public const int AMBISONICS_DECODER_2_MODE = 9118;
        public const int AMBISONICS_DECODER_2_DUALBAND_XOVER_FREQ = 9120;
        public const int AMBISONICS_DECODER_2_DUALBAND_HFBAL = 9122;
        public const int AMBISONICS_DECODER_2_MULTISPEAKER_FORMAT = 9124;

        public const int AMBISONICS_TRANSCODER_USED = 9300;
        public const int AMBISONICS_TRANSCODER_INSTATE = 9304;
        public const int AMBISONICS_TRANSCODER_INPUT_ROUTE = 9306;
        public const int AMBISONICS_TRANSCODER_INPUT_FORMAT = 9308;
        public const int AMBISONICS_TRANSCODER_MIC_INVERT = 9310;
        public const int AMBISONICS_TRANSCODER_MIC_ENDFIRE = 9312;
        public const int AMBISONICS_TRANSCODER_MIC_ROTATION = 9314;
        public const int AMBISONICS_TRANSCODER_FRONT_REAR_ZOOM = 9316;
        public const int AMBISONICS_TRANSCODER_FRONT_SOUNDFIELD_TILT = 9318;
        public const int AMBISONICS_TRANSCODER_REAR_SOUNDFIELD_TILT = 9320;
        public const int AMBISONICS_TRANSCODER_IN_PHASE = 9322;
        public const int AMBISONICS_TRANSCODER_HF_BALANCE = 9324;
        public const int AMBISONICS_TRANSCODER_FRONT_WIDTH = 9326;
        public const int AMBISONICS_TRANSCODER_REAR_WIDTH = 9328;
        public const int AMBISONICS_TRANSCODER_ENABLE_CENTRE = 9330;
        public const int AMBISONICS_TRANSCODER_OUTPUT_FORMAT = 9332;

        public const int FFT_ANALYSER_SET_INPUT_IDS_AND_ADMIN = 4200;
        public const int FFT_OVERLAY_INPUT_ROUTE = 4208;
        public const int FFT_OVERLAY_USED = 9700;
        public const int FFT_OVERLAY_INSTATE = 9701;
        public const int FFT_OVERLAY_OFFSET = 9705;
        public const int FFT_OVERLAY_SPEED = 9707;
    }
}
