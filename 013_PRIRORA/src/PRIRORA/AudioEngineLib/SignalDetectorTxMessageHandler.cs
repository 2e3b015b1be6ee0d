namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Message codes of the signal detector process (SignalDetectorProcess).
    /// Codes follow the process messages' layout: the whole state at the base code, the used query
    /// at base + 3, input route at base + 6 (query + 7), then one
    /// set code per parameter with its query code one above.
    /// </summary>
    public static class SignalDetectorTxMessageHandler
    {
        /// <summary>Codes of the messages sent to the DSP.</summary>
        public static class TxMessageID
        {
            public const int STATE = 5800;
            public const int INPUT_ROUTE = 5806;
            public const int THRESHOLD = 5808;
        }

        /// <summary>Codes of the queries whose replies Check compares.</summary>
        public static class RxMessageID
        {
            public const int USED = 5803;
            public const int INPUT_ROUTE = 5807;
            public const int THRESHOLD = 5809;
        }
    }
}
