using System;
using System.Linq;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The name of a domain as people use it: the names of the domains from its host down to it,
    /// joined by dots ("Stagebox.IO.Input.1"). A name may be written qualified (the whole path) or
    /// short (the domain's own name only).
    /// </summary>
    public sealed class DomainName : IEquatable<DomainName>
    {
        public const char Separator = '.';

        private readonly string[] parts;

        public DomainName(string name)
            : this((name ?? string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
        {
        }

        /// <summary>
        /// The same name, qualified (its whole path) or short (its last part).
        /// </summary>
        public DomainName(DomainName name, bool qualified)
            : this(qualified || name.parts.Length == 0 ? name.parts : new[] { name.parts.Last() })
        {
        }

        internal DomainName(string[] parts)
        {
            this.parts = parts.Select(part => part.Trim()).ToArray();
        }

        public static implicit operator DomainName(string name) => new DomainName(name);

        /// <summary>The name with no parts.</summary>
        public static readonly DomainName Blank = new DomainName(new string[0]);

        public static bool operator ==(DomainName a, DomainName b) => ReferenceEquals(a, b) || (!ReferenceEquals(null, a) && a.Equals(b));
        public static bool operator !=(DomainName a, DomainName b) => !(a == b);

        internal string[] Parts => parts;

        public bool Equals(DomainName other) =>
            !ReferenceEquals(null, other) && parts.SequenceEqual(other.parts, StringComparer.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as DomainName);

        public override int GetHashCode() =>
            parts.Aggregate(17, (hash, part) => (hash * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(part));

        public override string ToString() => string.Join(Separator.ToString(), parts);

        /// <summary>The field of the name's last part (<see cref="DomainField.None"/> for a blank name).</summary>
        public DomainField QualifiedTo => parts.Length == 0 ? DomainField.None : (DomainField)((int)DomainField.Stage1 + parts.Length - 1);

        /// <summary>The slot's part of the name (143's display name query service); empty where it has none.</summary>
        public string Slot => GetDomainFieldAsString(DomainField.Stage3);

        /// <summary>The I/O's part of the name (the fourth, unnamed field); empty where it has none.</summary>
        public string IOIndex => GetDomainFieldAsString((DomainField)4);

        /// <summary>The component's part of the name; empty where it has none.</summary>
        public string Component => GetDomainFieldAsString(DomainField.Channel5);

        /// <summary>The part of the name in <paramref name="field"/>; empty where the name has no such part.</summary>
        public string GetDomainFieldAsString(DomainField field)
        {
            var index = (int)field - (int)DomainField.Stage1;
            return index >= 0 && index < parts.Length ? parts[index] : string.Empty;
        }
    }
}
