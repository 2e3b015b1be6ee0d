using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The kind of a device or connection, by name; an input and an output kind of the same name
    /// differ. <see cref="None"/> is no kind (an empty slot).
    /// </summary>
    [DataContract, ProtoContract]
    public class Classification : IEquatable<Classification>
    {
        public static readonly Classification None = new Classification(string.Empty);

        private Classification() { }

        public Classification(string name, bool isInput = true)
        {
            Name = name ?? string.Empty;
            IsInput = isInput;
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public bool IsInput { get; private set; }

        /// <summary>Whether devices of this kind can be daisy-chained on one port (029).</summary>
        [DataMember, ProtoMember(3)] public bool IsDaisyChainable { get; set; }

        /// <summary>The name a person is shown for this kind (183's device view models): its name, unless a
        /// device kind names itself otherwise (046's Dante HC classifications override it).</summary>
        public virtual string UserFriendlyName => Name;

        public bool Equals(Classification other) =>
            !ReferenceEquals(null, other) && string.Equals(Name, other.Name, StringComparison.Ordinal) && IsInput == other.IsInput;
        public override bool Equals(object obj) => Equals(obj as Classification);
        public override int GetHashCode() => ((Name ?? string.Empty).GetHashCode() * 397) ^ IsInput.GetHashCode();
        public override string ToString() => Name;
    }
}
