namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// A device found where another is configured: what may be done about it, and the outcome.
    /// </summary>
    public static class Conflict
    {
        public enum Action
        {
            Accept,
            Reject,
        }

        public enum Status
        {
            NoConflict,
            Success,
            Accepted,
            Ignored,
            NoChange,
            CriticalError,
        }
    }
}
