namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Message codes of the BBC PPM meter process (BbcPpmProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class BbcPpmConstants
    {
        /// <summary>Codes of the messages sent to the DSP.</summary>
        public static class TxMessageID
        {
            public const int STATE = 6000;
            public const int INPUT_ROUTE = 6006;
            public const int M3 = 6008;
            public const int S20 = 6010;
        }

        /// <summary>Codes of the queries whose replies Check compares.</summary>
        public static class RxMessageID
        {
            public const int USED = 6003;
            public const int INPUT_ROUTE = 6007;
            public const int M3 = 6009;
            public const int S20 = 6011;
        }
    }
}
