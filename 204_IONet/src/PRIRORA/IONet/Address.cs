using System;
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Where a domain sits on the network: its host, then one step (number and I/O style) for
    /// each level below it (sub host, slot, I/O, component).
    /// <see cref="FullyMasked"/> is the address of no particular domain.
    /// </summary>
    [Serializable] // travels to the network clients (WCF)
    public sealed class Address : IEquatable<Address>, INetDecoratable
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

        /// <summary>
        /// The address written in <paramref name="text"/> as <see cref="ToString"/> writes it (e.g.
        /// "1.18.3"); its I/O level, where it reaches one written with no style, takes
        /// <paramref name="ioStyle"/>.
        /// </summary>
        public Address(string text, IoStyle ioStyle)
            : this(Parse(text).HostID, Parse(text).steps.Select((step, i) =>
                i == (int)Qualification.IO - 1 && step.IoStyle == IoStyle.System ? new Step(step.Number, ioStyle) : step).ToArray())
        {
        }

        private static Address Parse(string text) =>
            TryParse(text, out var address) ? address : throw new FormatException($"\"{text}\" is no address.");

        public HostID HostID { get; }

        /// <summary>
        /// The level of the network tree that the address reaches (a host's address reaches
        /// <see cref="Qualification.None"/>).
        /// </summary>
        public Qualification QualifiedTo => IsFullyMasked ? Qualification.FullyMasked : (Qualification)Depth;

        public bool IsFullyMasked => HostID == HostID.Default && steps.Length == 0;

        /// <summary>True for the address of a host itself.</summary>
        public bool IsHostID => HostID != HostID.Default && steps.Length == 0;

        public bool IsIO => QualifiedTo == Qualification.IO;

        public bool IsComponent => QualifiedTo == Qualification.Component;

        /// <summary>The address of an IO that sends signals (or of something below one).</summary>
        public bool IsSource => IoStep is Step io && (io.IoStyle == IoStyle.Source || io.IoStyle == IoStyle.Output);

        /// <summary>The address of an IO that takes signals in (or of something below one).</summary>
        public bool IsDestination => IoStep is Step io && (io.IoStyle == IoStyle.Destination || io.IoStyle == IoStyle.Input);

        /// <summary>The style of the IO the address reaches (or is below), or None if it reaches no IO.</summary>
        public IoStyle IOStyle => IoStep?.IoStyle ?? IoStyle.None;

        /// <summary>The number of the component the address reaches (from 1), or 0 if it reaches none.</summary>
        public ushort Component => IsComponent ? steps[steps.Length - 1].Number : (ushort)0;

        private Step? IoStep => steps.Length > (int)Qualification.IO - 1 ? steps[(int)Qualification.IO - 1] : (Step?)null;

        /// <summary>
        /// The address one level above this one (the domain this one nests in); a host's address
        /// stays as it is.
        /// </summary>
        /// <summary>
        /// <paramref name="address"/> with its first levels (as deep as this address reaches)
        /// replaced by this address: the same place under another domain.
        /// </summary>
        public Address SuperimposeOn(Address address)
        {
            return new Address(HostID, steps.Concat(address.steps.Skip(steps.Length)).ToArray());
        }

        public Address CreateNester()
        {
            return steps.Length == 0 ? this : new Address(HostID, steps.Take(steps.Length - 1).ToArray());
        }

        /// <summary>
        /// Reads an address written as <see cref="ToString"/> writes it.
        /// </summary>
        public static bool TryParse(string text, out Address address)
        {
            address = null;
            if (string.IsNullOrWhiteSpace(text)) { return false; }
            var parts = text.Trim().Split('.');
            if (!ushort.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var hostId)) { return false; }
            var parsedSteps = new Step[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
            {
                var part = parts[i];
                var digits = new string(part.TakeWhile(char.IsDigit).ToArray());
                var letter = part.Substring(digits.Length);
                if (!ushort.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out var number)) { return false; }
                // A letter names the first style declared with it: the styles an address carries come first, the
                // query subjects' styles (which share letters with them) after.
                var styles = Enum.GetValues(typeof(IoStyle)).Cast<IoStyle>()
                    .Where(style => letter.Length == 0 ? style == IoStyle.System : style != IoStyle.System && style.ToString().Substring(0, 1) == letter)
                    .Take(1).ToArray();
                if (styles.Length != 1) { return false; }
                parsedSteps[i - 1] = new Step(number, styles[0]);
            }
            address = new Address(new HostID(hostId), parsedSteps);
            return true;
        }

        /// <summary>
        /// The address for people: the name of its domain where one is published and asked for,
        /// else the address itself.
        /// </summary>
        public string ToDecoratedString(DecoratedStringFlags flags = DecoratedStringFlags.Defaults)
        {
            if ((flags.HasFlag(DecoratedStringFlags.NameIfPossible) || flags.HasFlag(DecoratedStringFlags.IncludeComponentNameToDeviceNameMapping))
                && NetManager.Instance.Domains.GetDomain(this) != null)
            {
                var name = NetManager.Instance.Domains.Lookup(this).ToString();
                return flags.HasFlag(DecoratedStringFlags.NetAddresses) ? $"{name} [{this}]" : name;
            }
            return ToString();
        }

        /// <summary>
        /// How many levels below its host the address lies (0 for a host).
        /// </summary>
        public int Depth => steps.Length;

        /// <summary>
        /// The address one level below this one.
        /// </summary>
        public Address CreateNested(ushort number) => CreateNested(number, IoStyle.System);

        /// <summary>The number of the sub host the address reaches (or is below), or 0 if it reaches none.</summary>
        public ushort SubHost => steps.Length > 0 ? steps[0].Number : (ushort)0;

        /// <summary>The number of the IO the address reaches (or is below), from 0; -1 if it reaches no IO.</summary>
        public int IoIndexZeroBased => IoStep is Step io ? io.Number - 1 : -1;

        public Address CreateNested(ushort number, IoStyle ioStyle)
        {
            return new Address(HostID, steps.Concat(new[] { new Step(number, ioStyle) }).ToArray());
        }

        /// <summary>
        /// True if <paramref name="other"/> is this address or lies below it (this address nests it).
        /// </summary>
        public bool EqualsOrNests(Address other)
        {
            if (ReferenceEquals(null, other) || HostID != other.HostID || other.steps.Length < steps.Length) { return false; }
            return steps.Select((step, i) => step.Equals(other.steps[i])).All(same => same);
        }

        /// <summary>The number of the IO the address reaches (or is below), from 1; 0 if it reaches no IO.</summary>
        public ushort IOIndex => IoStep is Step io ? io.Number : (ushort)0;

        /// <summary>
        /// The number the address holds at a level: the host ID for <see cref="Qualification.None"/>,
        /// else the number of that level's step; 0xFFFF (masked) where the address does not reach
        /// the level.
        /// </summary>
        public ushort this[Qualification field]
        {
            get
            {
                if (field == Qualification.None) { return HostID.Value; }
                return field > Qualification.None && (int)field <= steps.Length ? steps[(int)field - 1].Number : (ushort)0xFFFF;
            }
        }

        /// <summary>
        /// The deepest level down to which the two addresses are the same: FullyMasked when their
        /// hosts differ, None when only their host is shared.
        /// </summary>
        public static Qualification LowestCommonQualification(Address a, Address b)
        {
            if (a.HostID != b.HostID) { return Qualification.FullyMasked; }
            var shared = 0;
            while (shared < a.steps.Length && shared < b.steps.Length && a.steps[shared].Equals(b.steps[shared])) { shared++; }
            return (Qualification)shared;
        }

        /// <summary>
        /// The address of a sub host of a host (the routing view models, 140, and the routing
        /// engine's query services, 143, name sub hosts so).
        /// </summary>
        public Address(HostID hostId, ushort subHost)
            : this(hostId, new[] { new Step(subHost, IoStyle.System) })
        {
        }

        /// <summary>
        /// The address of a slot of a sub host of a host (the event manager, 069, finds an event's
        /// slot so: the event sub host, the event's routing id).
        /// </summary>
        public Address(HostID hostId, ushort subHost, ushort slot)
            : this(hostId, new[] { new Step(subHost, IoStyle.System), new Step(slot, IoStyle.System) })
        {
        }

        /// <summary>The number of the host the address is on (133's Dante source translator, 143's query services).</summary>
        public ushort Host => HostID.Value;

        /// <summary>The number of the slot the address reaches (or is below), or 0 if it reaches none.</summary>
        public ushort Slot => steps.Length > 1 ? steps[1].Number : (ushort)0;

        public bool IsSlot => QualifiedTo == Qualification.Slot;

        /// <summary>True if the address reaches a sub host and no further (143's display name query service).</summary>
        public bool IsSubHost => QualifiedTo == Qualification.SubHost;

        /// <summary>
        /// True if <paramref name="other"/> lies below this address (not this address itself).
        /// </summary>
        public bool Nests(Address other) => EqualsOrNests(other) && !Equals(other);

        public static bool operator ==(Address a, Address b) => ReferenceEquals(a, b) || (!ReferenceEquals(null, a) && a.Equals(b));
        public static bool operator !=(Address a, Address b) => !(a == b);

        public bool Equals(Address other) => !ReferenceEquals(null, other) && HostID == other.HostID && steps.SequenceEqual(other.steps);
        public override bool Equals(object obj) => Equals(obj as Address);
        public override int GetHashCode() => steps.Aggregate(HostID.GetHashCode(), (hash, step) => (hash * 397) ^ step.GetHashCode());

        public override string ToString()
        {
            return string.Join(".", new[] { HostID.ToString() }.Concat(steps.Select(step => step.ToString())));
        }

        [Serializable]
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

namespace PRIRORA.IONet
{
    /// <summary>
    /// How far down the network tree an address reaches: a host (None), sub host, slot, IO or
    /// component; FullyMasked for the address of no particular domain.
    /// </summary>
    public enum Qualification
    {
        FullyMasked = -1,
        None = 0,
        SubHost = 1,
        Slot = 2,
        IO = 3,
        Component = 4,
    }
}
