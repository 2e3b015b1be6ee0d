namespace PRIRORA.DanteRouting
{
    /// <summary>
    /// Represents an AES67 audio source.
    /// </summary>
    public class Aes67AudioSource : System.IEquatable<Aes67AudioSource>
    {
        private readonly string _sdpGuid;
        private readonly ushort _slot;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sdpGuid">SDP GUID.</param>
        /// <param name="slot">Slot number.</param>
        public Aes67AudioSource(string sdpGuid, ushort slot)
        {
            _sdpGuid = sdpGuid;
            _slot = slot;
        }

        /// <summary>
        /// The SDP device GUID.
        /// </summary>
        public string SdpGuid
        {
            get
            {
                return _sdpGuid;
            }
        }

        /// <summary>
        /// The slot number.
        /// </summary>
        public ushort Slot
        {
            get
            {
                return _slot;
            }
        }

        #region Equality
        /// <summary>
        /// Are the values in Aes67AudioSource the same.
        /// </summary>
        /// <param name="other">Aes67AudioSource to compare against.</param>
        public bool Equals(Aes67AudioSource other)
        {
            // Checking for null first lets Equals(object) forward a failed 'as' cast here and get
            // false back.
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return SdpGuid == other.SdpGuid && Slot == other.Slot;
        }

        /// <summary>
        /// Compare two Aes67AudioSource instances to check if they are equal.
        /// </summary>
        /// <param name="left">First instance to compare.</param>
        /// <param name="right">Second instance to compare.</param>
        /// <returns>Whether the two instances are the same.</returns>
        public static bool operator ==(Aes67AudioSource left, Aes67AudioSource right)
        {
            // Uses ReferenceEquals so the null test does not call this operator again.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        /// <summary>
        /// Compare two Aes67AudioSource instances to check they are not equal.
        /// </summary>
        /// <param name="left">First instance to compare.</param>
        /// <param name="right">Second instance to compare.</param>
        /// <returns>Whether the two instances are different.</returns>
        public static bool operator !=(Aes67AudioSource left, Aes67AudioSource right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current Aes67AudioSource.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current Aes67AudioSource.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current Aes67AudioSource; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Aes67AudioSource);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            // Mixes the GUID hash, times 397, with the slot hash; Slot 0 contributes 0. It throws
            // if SdpGuid is null.
            return SdpGuid.GetHashCode() * 397 ^ Slot.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Returns a string that represents the current Aes67AudioSource.
        /// </summary>
        /// <returns>
        /// A string that represents the current Aes67AudioSource.
        /// </returns>
        public override string ToString()
        {
            // Formats as "[guid][slot]", for example "[abc][3]".
            return new System.Text.StringBuilder("[").Append(SdpGuid).Append("][").Append(Slot).Append("]").ToString();
        }
    }
}
