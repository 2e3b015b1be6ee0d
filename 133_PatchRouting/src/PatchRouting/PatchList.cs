using System.Collections.Generic;
using PRIRORA.IONet;

namespace PatchRouting
{
	/// <summary>
	/// Collects new patches.
	/// </summary>
	internal class PatchList
	{
		#region Fields and Properties

		/// <summary>
		/// Patch list cache.
		/// </summary>
        private readonly List<AddressPair> routeSpecifications;

        /// <summary>
        /// The route specifications that have been created.
        /// </summary>
        public List<AddressPair> RouteSpecifications
        {
            get { return routeSpecifications; }
        }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
        public PatchList() {
            // Created once and exposed directly, so callers may change the list in place.
            routeSpecifications = new List<AddressPair>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a pair of addresses to the patch list.
		/// </summary>
		/// <param name="sourceAddress">Source Address.</param>
		/// <param name="destAddress">Destination Address.</param>
		/// <returns>This instance (for chaining).</returns>
        public PatchList AddPatch(Address sourceAddress, Address destAddress) {
            // Duplicate pairs are not filtered out here. Clashes on a destination are only
            // resolved later by the router.
            RouteSpecifications.Add(new AddressPair(sourceAddress, destAddress));
            return this;
		}

		#endregion
	}
}
