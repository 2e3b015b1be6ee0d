using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    /// <summary>
    /// Holds the provider of the local host that the program registers at start, for the
    /// routing parts that need to know which host they run on.
    /// </summary>
    public sealed class LocalHostProviderManager : Singleton<LocalHostProviderManager>
    {
        private LocalHostProviderManager()
        {
        }

        /// <summary>The registered provider, or null before one is registered.</summary>
        public IProvidesLocalHost LocalHostProvider { get; private set; }

        public void RegisterLocalHostProvider(IProvidesLocalHost localHostProvider)
        {
            PriroraAssert.Assert(localHostProvider != null);
            LocalHostProvider = localHostProvider;
        }
    }
}
