namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Message codes of the summer process (SummerProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, in-state at base + 4 (query + 5), input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class SummerTxMessageHandler
    {
        /// <summary>Codes of the messages sent to the DSP.</summary>
        public static class TxMessageID
        {
            public const int STATE = 5600;
            public const int IN_STATE = 5604;
            public const int INPUT_ROUTE = 5606;
        }

        /// <summary>Codes of the queries whose replies Check compares.</summary>
        public static class RxMessageID
        {
            public const int USED = 5603;
            public const int IN_STATE = 5605;
            public const int INPUT_ROUTE = 5607;
        }
    }
}
