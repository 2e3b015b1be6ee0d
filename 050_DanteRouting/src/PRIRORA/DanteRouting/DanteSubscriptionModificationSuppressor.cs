namespace PRIRORA.DanteRouting
{
    /// <summary>
    /// Provides a static locator service for knowing whether we are currently suppressing
    /// making changes to Dante subscriptions.
    /// </summary>
    public static class DanteSubscriptionModificationSuppressor
    {
        /// <summary>
        /// Null until a suppressor is registered; a later registration replaces the earlier one.
        /// </summary>
        private static ISuppressesDanteSubscriptionModification _handler;

        /// <summary>
        /// Register the handler for suppressing Dante subscription modification.
        /// </summary>
        /// <param name="suppressor">Subscription modification suppressor.</param>
        public static void RegisterDanteSubscriptionModificationSuppressor(ISuppressesDanteSubscriptionModification suppressor)
        {
            _handler = suppressor;
        }

        /// <summary>
        /// Get whether we are currently suppressing Dante subscription modification.
        /// </summary>
        /// <returns>Whether we are suppressing Dante subscription modification.</returns>
        public static bool IsDanteSubscriptionModificationSuppressed()
        {
            // With no handler registered, modification is never suppressed.
            return _handler?.IsDanteSubscriptionModificationSuppressed() ?? false;
        }
    }
}
