/*
 * Adds NetManager helpers that build a display string once and cache it, resolve an address
 * through the domain redirector, and list the components linked to an address. GetComponents is
 * lazy, so the domain queries run only when the result is enumerated.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using Component = PRIRORA.IONet.Domains.Component;

namespace RoutingEngine {
    internal static partial class NetManagerExtensions {
        public static string GetCachedDisplayString(this NetManager netManager, INetDecoratable decoratable, ref string cachedText) {
            // Once cachedText is non-null, even empty, it is returned unchanged, so a later call
            // with a NetManager does not upgrade a string built with ToString.
            return cachedText ?? (cachedText = (object)netManager == null
                ? decoratable.ToString()
                : decoratable.ToDecoratedString(DecoratedStringFlags.Identity));
        }

        public static Domain GetRedirectedDomain(this NetManager netManager, Address address) {
            return netManager.Domains.Redirector.GetRedirectedDomain(address);
        }

        /// <summary>
        /// May return nulls.
        /// </summary>
        public static IEnumerable<Component> GetComponents(this NetManager netManager, Address address) {
            // Subdomains are listed only for IO addresses. For other addresses only the redirected
            // domain can appear.
            if (address.IsIO) {
                foreach (var component in GetSubComponents(netManager, address)) yield return component;
            }

            var redirected = netManager.GetRedirectedDomain(address) as Component;
            // A redirected domain that is not a Component is skipped, unlike subdomains, which
            // come through as null.
            if (redirected != null) yield return redirected;
        }

        /// <summary>
        /// The domains one level below the IO at <paramref name="address"/>, each as a component
        /// (null for one that is not).
        /// </summary>
        private static IEnumerable<Component> GetSubComponents(NetManager netManager, Address address) {
            // A subdomain that is not a Component yields null, not being skipped.
            foreach (var domain in netManager.Domains.GetSubDomains(address)) yield return domain as Component;
        }
    }
}
