/*
 * Rebases the source and destination addresses of a set of routes from one domain onto another.
 * The constructor snapshots the routes and fills two parallel lists at once, so results are ready
 * as soon as construction returns. A route contributes a pair only when both its ends template
 * successfully, and addresses outside the original domain pass through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Templating
{
    public sealed class Templater : DisposableObject
    {
        private readonly DomainsManager _domainsManager;

        private readonly Address _originalDomain;

        private readonly Address _targetDomain;

        private Route[] _routes;

        private List<Address> _sources;

        private List<Address> _destinations;

        public Templater(Router router, Address originalDomain, Address targetDomain, IEnumerable<Route> routes)
        {
            _domainsManager = NetManager.Instance.Domains;
            _originalDomain = originalDomain;
            _targetDomain = targetDomain;
            _routes = routes.ToArray();
            int count = _routes.Length;
            _sources = new(count);
            _destinations = new(count);
            BuildTemplatedAddresses();
        }

        /// <summary>
        /// Copies the list, so the returned array stays usable after Dispose nulls the lists.
        /// </summary>
        public Address[] Sources => _sources.ToArray();

        public Address[] Dests => _destinations.ToArray();

        private void BuildTemplatedAddresses() {
            foreach (Route route in _routes) {
                // Both ends must succeed so the lists stay in step, with index i of Sources and
                // Dests coming from the same route; the && skips the destination when the source
                // fails.
                if (TryTemplate(_originalDomain, _targetDomain, route.Source.Address, out var templatedSource)
                    && TryTemplate(_originalDomain, _targetDomain, route.Destination.Address, out var templatedDestination)) {
                    _sources.Add(templatedSource);
                    _destinations.Add(templatedDestination);
                }
            }
        }

        /// <summary>
        /// An address nested in originalDomain gets targetDomain superimposed on it; if the domain
        /// manager knows no domain for that result, templated becomes FullyMasked and the route is
        /// dropped.
        /// </summary>
        private bool TryTemplate(Address originalDomain, Address targetDomain, Address address, out Address templated) {
            if (!originalDomain.EqualsOrNests(address)) {
                templated = address;
                return true;
            }

            Address templatedAddress = targetDomain.SuperimposeOn(address);
            if (_domainsManager.GetDomain(templatedAddress) == null) {
                templated = Address.FullyMasked;
                return false;
            }

            templated = templatedAddress;
            return true;
        }

        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if (canDisposeManagedResources) {
                    _routes = null;
                    _sources = null;
                    _destinations = null;
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
