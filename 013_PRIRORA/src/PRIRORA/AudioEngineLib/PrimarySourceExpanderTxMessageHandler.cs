namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Message codes sent to the primary source expander process (PrimarySourceExpanderProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, in-state at base + 4 (query + 5), input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class PrimarySourceExpanderTxMessageHandler
    {
        /// <summary>Codes of the messages sent to the DSP.</summary>
        public static class TxMessageID
        {
            public const int STATE = 5900;
            public const int IN_STATE = 5904;
            public const int INPUT_ROUTE = 5906;
            public const int THRESHOLD_DB = 5908;
            public const int DEPTH_DB = 5910;
            public const int TIME_CONST = 5912;
            public const int DETECT_MODE = 5914;
            public const int HPF_FREQ_HZ = 5916;
            public const int LPF_FREQ_HZ = 5918;
            public const int USE_EXT_KEY = 5920;
            public const int EXT_KEY_INPUT_ROUTE = 5922;
            public const int EXT_KEY_DELAY = 5924;
            public const int DUCK_ON = 5926;
            public const int DUCK_GAIN_DB = 5928;
        }
    }
}
