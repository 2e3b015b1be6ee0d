using P = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using C = PRIRORA.IONet.DomainName;

namespace DspIO
{
    /// <summary>
    /// Simple container that pairs together a resolved routable leg with
    /// its DomainName.
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    internal class DomainNamedDsp<T0> : System.IEquatable<DomainNamedDsp<T0>> where T0:class,PRIRORA.RoutingEngine.IO.IRoutable
    {
        /// <summary>
        /// Gets the resolved dsp object.
        /// </summary>
        public PRIRORA.RoutingEngine.IO.RoutableLeg<T0> DspObject { get; private set; }

        /// <summary>
        /// Gets the DomainName.
        /// </summary>
        public C DomainName { get; private set; }

        public override bool Equals(object obj)
        {
            // The safe cast gives null for other types, and the typed Equals returns false for
            // null.
            return this.Equals(obj as DomainNamedDsp<T0>);
        }
        
        public bool Equals(DomainNamedDsp<T0> other)
        {
            if (other == null)
                return false;
            if (System.Object.ReferenceEquals(this, other))
                return true;
            return System.Object.Equals(this.DspObject, other.DspObject) && System.Object.Equals(this.DomainName, other.DomainName);
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                // Null members hash to 0, so an empty pair gets hash 0 and does not throw.
                return (((object)(DspObject)) != null ? DspObject.GetHashCode() : 0) * 397 ^ (DomainName != (C)null ? DomainName.GetHashCode() : 0);
            }
        }
        
        public override string ToString()
        {
            return string.Format("{0} ({1} [leg {2}])", DomainName, DspObject.Routable, DspObject.Leg);
        }
        /// <summary>
        /// Resolves named DSP objects from domains and routable legs.
        /// </summary>
        public class Factory
        {
            private readonly PRIRORA.RoutingEngine.IO.Registry<T0> _registry;

            /// <summary>
            /// Ctor.
            /// </summary>
            public Factory(PRIRORA.RoutingEngine.IO.Registry<T0> registry)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(registry != null, "registry != null");
                this._registry = registry;
            }


            /// <summary>
            /// Gets the DomainsManager instance.
            /// </summary>
            public PRIRORA.IONet.Domains.DomainsManager DeleteImage { get { return _registry.DomainsManager; } }

            /// <summary>
            /// Returns a NamedDspXXXX from the specified domain.
            /// </summary>
            public DomainNamedDsp<T0> Create(PRIRORA.IONet.Domains.Domain domain)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(domain != null, "domain != null");
                int leg;
                // GetByAddress also reports the leg, which is stored with the routable so the pair
                // identifies one specific leg.
                T0 routable = _registry.GetByAddress(domain.Address, out leg);
                if (routable == null)
                    return null;
                return new DomainNamedDsp<T0>() { DomainName = DeleteImage.Lookup(domain.Address), DspObject = new PRIRORA.RoutingEngine.IO.RoutableLeg<T0>(routable, leg) };
            }


            /// <summary>
            /// Creates a NamedDspXXXX struct from the RoutableLeg.
            /// </summary>
            public DomainNamedDsp<T0> Create(PRIRORA.RoutingEngine.IO.RoutableLeg<T0> routableLeg)
            {
                var com = _registry.GetAddress(routableLeg.Routable);
                // A fully masked address cannot name a domain, so no result is produced.
                if (com.IsFullyMasked)
                    return null; // no hope

                // A non-component address is narrowed to the leg so that the domain lookup gets a
                // single column.
                if (!com.IsComponent)
                    com = com.CreateNested((ushort)routableLeg.Leg, P.None); // use the leg we found if not a col address

                var ddn = DeleteImage.Lookup(com);

                return new DomainNamedDsp<T0>
                {
                    DomainName = ddn,
                    DspObject = routableLeg
                };
            }
        }
    }
}
