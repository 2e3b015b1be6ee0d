using System;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    ///     An owner's numeric ID.
    /// </summary>
    /// <seealso cref="Owner"/>
    [Annotations.VersionOneFeature]
    public sealed class OwnerId : IEquatable<OwnerId>
    {
        /// <summary>
        ///     Unsigned integer identifying this owner.
        /// </summary>
        public readonly ulong Value;

        /// <summary>
        ///     Create the owner ID.
        /// </summary>
        /// <param name="value">
        ///     Identifier for this owner. Each ID should only be used once, and if possible, it should
        ///     be related to the application it identifies (Hashcode calculation from the application name, for example).
        /// </param>
        public OwnerId(ulong value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Leaves Value at its default of 0, so None compares equal to any OwnerId built from 0.
        /// </summary>
        private OwnerId()
        {
        }

        /// <summary>
        ///     A special owner ID representing no owner.
        /// </summary>
        public static readonly OwnerId None = new OwnerId();

        /// <inheritdoc />
        public bool Equals(OwnerId other)
        {
            // A null argument compares unequal rather than throwing.
            if (other == null)
            {
                return false;
            }

            return this.Value == other.Value;
        }

        /// <inheritdoc />
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as OwnerId);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Pads to at least eight lowercase hex digits, e.g. 255 gives "000000ff"; values above
            // 0xFFFFFFFF print up to sixteen digits.
            return this.Value.ToString("x8");
        }
    }
}
