namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Message codes of the sub synth process (SubSynthProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, in-state at base + 4 (query + 5), input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class SubSynthTxMessageHandler
    {
        /// <summary>Codes of the messages sent to the DSP.</summary>
        public static class TxMessageID
        {
            public const int STATE = 5700;
            public const int IN_STATE = 5704;
            public const int INPUT_ROUTE = 5706;
            public const int LOW_FREQ = 5708;
            public const int HIGH_FREQ = 5710;
            public const int SUB_GAIN = 5712;
            public const int BAND_GAIN = 5714;
            public const int LF_BOOST = 5716;
        }

        /// <summary>Codes of the queries whose replies Check compares.</summary>
        public static class RxMessageID
        {
            public const int USED = 5703;
            public const int IN_STATE = 5705;
            public const int INPUT_ROUTE = 5707;
            public const int LOW_FREQ = 5709;
            public const int HIGH_FREQ = 5711;
            public const int SUB_GAIN = 5713;
            public const int BAND_GAIN = 5715;
            public const int LF_BOOST = 5717;
        }
    }
}
