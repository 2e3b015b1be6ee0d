/*
 * Serialisable pair of port numbers whose equality compares both ports in order, so (1,2) and
 * (2,1) differ. The parameterless constructor and settable properties let DataContract
 * serialisation create and fill instances.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.DanteHC.Bridge.Config
{
    [DataContract]
    public class SplitModePortPair : IEquatable<SplitModePortPair>
    {
        public SplitModePortPair(int port1, int port2)
        {
            Port1 = port1;
            Port2 = port2;
        }

        public SplitModePortPair()
        {
        }

        [DataMember]
        public int Port1 { get; set; }

        [DataMember]
        public int Port2 { get; set; }

        public bool Equals(SplitModePortPair other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Port1 == other.Port1 && Port2 == other.Port2;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((SplitModePortPair)obj);
        }

        public override int GetHashCode()
        {
            // Precedence makes this (Port1 * 397) ^ Port2; for (1,2) that is 397 ^ 2 = 399. Both
            // ports are mutable, so changing one while the pair sits in a hashed collection
            // changes its hash.
            return Port1 * 397 ^ Port2;
        }
    }
}
