using System;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Where a domain sits on the network: its host, then one step (number and I/O style) for
    /// each level below it (sub host, slot, I/O, component).
    /// <see cref="FullyMasked"/> is the address of no particular domain.
    /// </summary>
    public sealed class Address : IEquatable<Address>
    {
        public static readonly Address FullyMasked = new Address(HostID.Default);

        private readonly Step[] steps;

        public Address(HostID hostId)
            : this(hostId, new Step[0])
        {
        }

        private Address(HostID hostId, Step[] steps)
        {
            HostID = hostId;
            this.steps = steps;
        }

        public HostID HostID { get; }

        /// <summary>
        /// How many levels below its host the address lies (0 for a host).
        /// </summary>
        public int Depth => steps.Length;

        /// <summary>
        /// The address one level below this one.
        /// </summary>
        public Address CreateNested(ushort number, IoStyle ioStyle)
        {
            return new Address(HostID, steps.Concat(new[] { new Step(number, ioStyle) }).ToArray());
        }

        /// <summary>
        /// True if this address is <paramref name="other"/> or lies below it.
        /// </summary>
        public bool EqualsOrNests(Address other)
        {
            if (ReferenceEquals(null, other) || HostID != other.HostID || steps.Length < other.steps.Length) { return false; }
            return other.steps.Select((step, i) => step.Equals(steps[i])).All(same => same);
        }

        public bool Equals(Address other) => !ReferenceEquals(null, other) && HostID == other.HostID && steps.SequenceEqual(other.steps);
        public override bool Equals(object obj) => Equals(obj as Address);
        public override int GetHashCode() => steps.Aggregate(HostID.GetHashCode(), (hash, step) => (hash * 397) ^ step.GetHashCode());

        public override string ToString()
        {
            return string.Join(".", new[] { HostID.ToString() }.Concat(steps.Select(step => step.ToString())));
        }

        private struct Step : IEquatable<Step>
        {
            public Step(ushort number, IoStyle ioStyle)
            {
                Number = number;
                IoStyle = ioStyle;
            }

            public ushort Number { get; }
            public IoStyle IoStyle { get; }

            public bool Equals(Step other) => Number == other.Number && IoStyle == other.IoStyle;
            public override bool Equals(object obj) => obj is Step other && Equals(other);
            public override int GetHashCode() => (Number * 31) ^ (int)IoStyle;
            public override string ToString() => IoStyle == IoStyle.System ? Number.ToString() : $"{Number}{IoStyle.ToString()[0]}";
        }
    }
}
