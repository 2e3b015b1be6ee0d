namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Query codes of the primary source expander process (PrimarySourceExpanderProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, in-state at base + 4 (query + 5), input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class PrimarySourceExpanderRxMessageHandler
    {
        /// <summary>Codes of the queries whose replies Check compares.</summary>
        public static class RxMessageID
        {
            public const int USED = 5903;
            public const int IN_STATE = 5905;
            public const int INPUT_ROUTE = 5907;
            public const int THRESHOLD_DB = 5909;
            public const int DEPTH_DB = 5911;
            public const int TIME_CONST = 5913;
            public const int DETECT_MODE = 5915;
            public const int HPF_FREQ_HZ = 5917;
            public const int LPF_FREQ_HZ = 5919;
            public const int USE_EXT_KEY = 5921;
            public const int EXT_KEY_INPUT_ROUTE = 5923;
            public const int EXT_KEY_DELAY = 5925;
            public const int DUCK_ON = 5927;
            public const int DUCK_GAIN_DB = 5929;
        }
    }
}
