using System.Collections.Generic;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// The sub host id providers of this machine, by name (e.g. "IoDevice"); the network query
    /// service hands them to clients.
    /// </summary>
    public static class SubHostIdProviderManager
    {
        private static readonly Dictionary<string, SubHostIdProvider> providers = new Dictionary<string, SubHostIdProvider>();

        /// <summary>Adds the provider, or puts it in place of the one with its name.</summary>
        public static void RegisterProvider(SubHostIdProvider provider)
        {
            lock (providers) { providers[provider.Name] = provider; }
        }

        /// <summary>The provider named <paramref name="name"/>, or null.</summary>
        public static SubHostIdProvider GetProvider(string name)
        {
            lock (providers) { return providers.TryGetValue(name, out var provider) ? provider : null; }
        }
    }
}
