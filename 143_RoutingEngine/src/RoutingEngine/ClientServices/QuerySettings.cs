namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Shared query settings.
    /// </summary>
    internal static class QuerySettings
    {
        private static readonly object syncRoot = new object();
        private static bool enabled;

        /// <summary>
        /// Gets or sets a value indicating whether the setting is enabled.
        /// </summary>
        public static bool ConnectDevice
        {
            get 
            {
                lock (syncRoot)
                {
                    return enabled;
                }
            }

            set 
            {
                lock (syncRoot)
                {
                    enabled = value;
                }
            }
        }
    }
}
