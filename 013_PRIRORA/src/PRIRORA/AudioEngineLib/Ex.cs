namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of the adder (AdderProcess) and auto gain (AutoGainProcess) messages. Each process has a
    /// block of codes: its whole state at the base code, the used query at base + 3, in-state at base +
    /// 4, input route at base + 6, then one set code per parameter; a _CHK code is the query whose reply
    /// Check compares, one above the code that sets the value.
    /// </summary>
    public static class Ex
    {
        public const int ADDERPROC_CONFIG = 8100;
        public const int ADDERPROC_IN_ROUTE = 8106;
        public const int ADDERPROC_IN_ROUTE_CHK = 8107;
        public const int ADDERPROC_GAIN = 8108;
        public const int ADDERPROC_GAIN_CHK = 8109;
        public const int AUTO_GAIN_PROCESSING_BLOCK = 8200;
        public const int AUTO_GAIN_IS_USED = 8203;
        public const int AUTO_GAIN_IN_STATE = 8204;
        public const int AUTO_GAIN_IN_STATE_CHK = 8205;
        public const int AUTO_GAIN_SET_INPUT_ROUTE = 8206;
        public const int AUTO_GAIN_SET_INPUT_ROUTE_CHK = 8207;
        public const int AUTO_GAIN_SET_ATTACK_MS = 8208;
        public const int AUTO_GAIN_SET_ATTACK_MS_CHK = 8209;
        public const int AUTO_GAIN_SET_CHAN_INSTATE = 8210;
        public const int AUTO_GAIN_SET_CHAN_INSTATE_CHK = 8211;
        public const int AUTO_GAIN_SET_CHAN_MUTE = 8212;
        public const int AUTO_GAIN_SET_CHAN_MUTE_CHK = 8213;
        public const int AUTO_GAIN_NUM_USED_CHANS = 8214;
        public const int AUTO_GAIN_NUM_USED_CHANS_CHK = 8215;
        public const int AUTO_GAIN_SET_POST_GAIN_DB = 8216;
        public const int AUTO_GAIN_SET_POST_GAIN_DB_CHK = 8217;
        public const int AUTO_GAIN_SET_PRE_GAIN_DB = 8218;
        public const int AUTO_GAIN_SET_PRE_GAIN_DB_CHK = 8219;
        public const int AUTO_GAIN_SET_RELEASE_MS = 8220;
        public const int AUTO_GAIN_SET_RELEASE_MS_CHK = 8221;
        public const int AUTO_GAIN_SET_SAMPLE_RATE = 8222;
        public const int AUTO_GAIN_SET_SAMPLE_RATE_CHK = 8223;
    }
}
