/*
 * Registers a loader with the composition container whose imported dependencies go straight to the
 * base class, and identifies itself as the standard load mode.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Snapshotting;

namespace RoutingEngine
{
	/// <summary>
	/// The shared creation policy makes the container hand one instance to every SnapshotLoader
	/// import.
	/// </summary>
	[Export(typeof (SnapshotLoader))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal class StandardSnapshotLoader : SnapshotLoader
	{
		[ImportingConstructor]
		private StandardSnapshotLoader(SnapshottingContext valuesDisposed, SnapshottedRouteMaker currentPath)
			: base(valuesDisposed, currentPath)
		{
		}

		public override SnapshotLoadMode LoadMode => SnapshotLoadMode.Standard;
	}
}
