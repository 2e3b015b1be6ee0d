/*
 * Pairs a routable with an address and gives the pair value equality. Two pairs are equal when
 * their routables compare equal through object.Equals and their addresses are equal.
 */
using System;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.IO
{
    public class AddressedRoutable<TRoutable> : IEquatable<AddressedRoutable<TRoutable>> where TRoutable : class, IRoutable
    {
        private readonly TRoutable m_routable;
        private readonly Address m_address;

        public AddressedRoutable(TRoutable routable, Address address)
        {
            m_routable = routable;
            m_address = address;
        }

        public TRoutable Routable => m_routable;

        public Address Address => m_address;

        public bool Equals(AddressedRoutable<TRoutable> other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals handles a null routable on either side before calling the
            // instance Equals.
            return Equals(Routable, other.Routable) && Address.Equals(other.Address);
        }

        public override bool Equals(object obj) => Equals(obj as AddressedRoutable<TRoutable>);

        /// <summary>
        /// Multiplication binds tighter than XOR, so this computes (routable hash × 397) XOR
        /// address hash; equal pairs always give equal hashes.
        /// </summary>
        public override int GetHashCode() => Routable.GetHashCode() * 397 ^ Address.GetHashCode();
    }
}
