namespace RoutingEngine
{
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;

	/// <summary>
	/// Simple pairing of two hosts: source and destination.
	/// </summary>
	internal class AspectListPaneEditor
	{
		#region Construction

		/// <summary>
		/// The route name generator is captured at construction, so later changes to the provider
		/// do not affect this instance.
		/// </summary>
		public AspectListPaneEditor(Address origin, Address target)
		{
			this.source = origin;
			this.destination = target;
			this.generator = RouteNameGeneratorProvider.RouteNameGenerator;
		}

		#endregion Construction

		#region Operations

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		public override string ToString()
		{
			// The name is produced on each call from the stored source and destination.
			return this.generator.GenerateRouteName(this.source, this.destination);
		}

		#endregion Operations

		#region Data

		private readonly Address source;

		private readonly Address destination;

		private readonly IGeneratesRouteName generator;

		#endregion Data
	}
}
