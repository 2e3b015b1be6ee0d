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
            // The names 101's conflict resolving function gives the outcome of an action.
            ConflictResolved = Success,
            ConflictNotResolved = CriticalError,
        }

        /// <summary>
        /// The action as the operator is told of it.
        /// </summary>
        public static string DisplayString(Action action) => action.ToString();
    }
}
