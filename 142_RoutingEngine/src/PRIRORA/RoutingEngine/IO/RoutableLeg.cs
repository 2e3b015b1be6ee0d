/*
 * Pairs a routable with a leg number as an immutable value that compares, hashes and clones by
 * those two fields.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class RoutableLeg<TRoutable> : IEquatable<RoutableLeg<TRoutable>>,
        IDeepCloneable
        where TRoutable : IRoutable
    {
        private readonly TRoutable routable;
        private readonly Int32 leg;

        public RoutableLeg(TRoutable routable,
            Int32 leg)
        {
            this.routable = routable;
            this.leg = leg;
        }

        public TRoutable Routable => routable;

        public Int32 Leg => leg;

        public bool Equals(RoutableLeg<TRoutable> other)
        {
            if (other == null)
            {
                return false;
            }
            // No == operator is declared, so this is a reference check that short-cuts the field
            // comparison.
            if (this == other)
            {
                return true;
            }
            return EqualityComparer<TRoutable>.Default.Equals(Routable,
                                                              other.Routable) &&
                   Leg == other.Leg;
        }

        public override bool Equals(Object obj) => Equals(obj as RoutableLeg<TRoutable>);

        public override Int32 GetHashCode()
        {
            // The routable's hash times 397, XORed with the leg: a routable hash of 10 and leg 2
            // give 3970 ^ 2 = 3968. Overflow wraps in the default unchecked context.
            return EqualityComparer<TRoutable>.Default.GetHashCode(Routable)*397 ^ Leg;
        }

        /// <summary>
        /// The new wrapper holds the same routable; only the pair itself is new.
        /// </summary>
        public Object DeepClone() => new RoutableLeg<TRoutable>(Routable,
            Leg);

        public override String ToString() => $"{Routable} [leg {Leg}]";
    }
}
