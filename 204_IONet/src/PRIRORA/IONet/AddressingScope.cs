using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The addresses a routing query is limited to. (The routing view models (140) build one per
    /// routable domain of the XY routing grid; the routing engine's query services (143) take
    /// it.)
    /// </summary>
    public sealed class AddressingScope
    {
        private readonly Address[] addresses;

        private AddressingScope(Address[] addresses)
        {
            this.addresses = addresses;
        }

        /// <summary>
        /// The scope that limits nothing: every domain is in it. The query services (143) tell it
        /// apart by reference, so it is one instance.
        /// </summary>
        public static readonly AddressingScope Any = new AddressingScope(new Address[0]);

        /// <summary>
        /// A scope of the addresses (a copy of them).
        /// </summary>
        public static AddressingScope Build(Address[] addresses)
        {
            return new AddressingScope((Address[])addresses.Clone());
        }

        public AddressingScope DeepClone()
        {
            return Build(addresses);
        }

        /// <summary>The addresses of the scope (none for <see cref="Any"/>).</summary>
        public IEnumerable<Address> Addresses => addresses;

        /// <summary>
        /// Whether <paramref name="domain"/> is in the scope: <see cref="Any"/> holds every domain;
        /// another scope the domains at, above or below its addresses.
        /// </summary>
        public bool AddressIsInScope(Domain domain)
        {
            if (ReferenceEquals(this, Any)) { return true; }
            var address = domain.Address;
            return addresses.Any(scoped => scoped.EqualsOrNests(address) || address.EqualsOrNests(scoped));
        }
    }
}
