using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PatchRouting
{
	/// <summary>
	/// Defines a pairing of two addresses.
	/// </summary>
	internal class AddressPair
	{
		#region Fields and Properties

		/// <summary>
		/// Source address.
		/// </summary>
        private readonly Address sourceAddress;

		/// <summary>
		/// Destination address.
		/// </summary>
        private readonly Address destAddress;

		/// <summary>
		/// Source address.
		/// </summary>
        public Address SourceAddress { get { return sourceAddress; } }

		/// <summary>
		/// Destination address.
		/// </summary>
        public Address DestAddress { get { return destAddress; } }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sourceAddress">Source address.</param>
		/// <param name="destAddress">Destination address.</param>
        public AddressPair(Address sourceAddress = default(Address), Address destAddress = default(Address)) {
            // At least one address must be set. A pair with both addresses left at their defaults
            // is rejected by the assertion.
            PriroraAssert.Assert(sourceAddress != default(Address) || destAddress != default(Address));

            this.sourceAddress = sourceAddress;
            this.destAddress = destAddress;
		}

		#endregion
	}
}
