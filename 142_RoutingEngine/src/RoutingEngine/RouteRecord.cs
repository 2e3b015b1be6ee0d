/*
 * Value-equal pairing of a source and destination address whose text form comes from the route
 * name generator captured at construction. Equality and hashing depend only on the two addresses,
 * so instances can serve as dictionary or set keys.
 */
namespace RoutingEngine
{
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;

	/// <summary>
	/// Simple pairing of two hosts: source and destination.
	/// </summary>
	internal class RouteRecord : System.IEquatable<RouteRecord>
	{
		#region Construction

		public RouteRecord(Address origin, Address target)
		{
			this.source = origin;
			this.destination = target;
			// The generator is read once here, and ToString always uses this captured instance.
			this.generator = RouteNameGeneratorProvider.RouteNameGenerator;
		}

		#endregion Construction

		#region Operations

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		public override string ToString()
		{
			return this.generator.GenerateRouteName(this.source, this.destination);
		}

		public bool Equals(RouteRecord other) => other != null && this.source.Equals(other.source) && this.destination.Equals(other.destination);

		public override bool Equals(object obj) => Equals(obj as RouteRecord);

		/// <summary>
		/// Multiplying by the prime 397 before the XOR means swapping source and destination
		/// usually changes the hash.
		/// </summary>
		public override int GetHashCode() => (this.source.GetHashCode() * 397) ^ this.destination.GetHashCode();

		#endregion Operations

		#region Data

		private readonly Address source;

		private readonly Address destination;

		private readonly IGeneratesRouteName generator;

		#endregion Data
	}
}
