/*
 * Registry of address checkers that together decide whether an address is reserved for dual-domain
 * use. Subclasses implement TryCheckAddress and register instances through AddAddressChecker.
 * TestNode walks the registered set under the same lock and answers true at the first checker that
 * can judge the address and finds it allocated. IsDomainInOperatorLayer is a helper for
 * subclasses.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.RouteInhibition
{
    public abstract class DualDomainAllocationChecker
    {
        private static readonly DomainsManager Domains = NetManager.Instance.Domains;

        private static readonly HashSet<DualDomainAllocationChecker> addressCheckers = new HashSet<DualDomainAllocationChecker>();

        protected DualDomainAllocationChecker()
        {
        }

        public static void AddAddressChecker(DualDomainAllocationChecker addressChecker)
        {
            lock (addressCheckers)
            {
                addressCheckers.Add(addressChecker);
            }
        }

        internal static bool TestNode(Address address)
        {
            lock (addressCheckers)
            {
                foreach (var checker in addressCheckers)
                {
                    bool addressAllocatedForDualDomain;
                    // A checker that returns false cannot judge this address, and its out value is
                    // ignored. With no checkers, or none claiming the address, the result is
                    // false.
                    if (checker.TryCheckAddress(address, out addressAllocatedForDualDomain))
                    {
                        if (addressAllocatedForDualDomain)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        protected abstract bool TryCheckAddress(Address address, out bool isAddressAllocatedForDualDomain);

        protected static bool IsDomainInOperatorLayer(Address domainAddress)
        {
            Domain domain = Domains.GetDomain(domainAddress);
            PriroraAssert.Assert(domain != null, "domain is null");
            // The domain must exist in the domains manager, and the result tests only the Operator
            // bit of its layers.
            return domain.Layers.HasBitFlag(Layers.Operator);
        }
    }
}
