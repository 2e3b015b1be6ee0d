/*
 * Pairs a required destination with an optional source to form one route. ToString shows both,
 * e.g. "{Destination: d1,Vox; Source: s2,Mic,Analog}"; the destination's index is not printed.
 */
using PRIRORA.UtilsLib;
using System.Text;

namespace PatchRouting
{
	internal class PathQueuePaneEditor
	{
		private readonly ProjectProviderPaneEditor source;
		private readonly ComponentEventArgsPaneEditor destination;

		public PathQueuePaneEditor (ComponentEventArgsPaneEditor destination, ProjectProviderPaneEditor source)
		{
			// Source may stay null, in which case the row writer emits empty source cells.
			PriroraAssert.Assert (destination != null);
			this.destination = destination;
			this.source = source;
		}

		public ProjectProviderPaneEditor Source { get { return this.source; } }

		public ComponentEventArgsPaneEditor Destination { get { return this.destination; } }

		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder ();
			builder.Append ("{Destination: ");
			builder.Append (this.Destination);
			builder.Append ("; Source: ");
			builder.Append (this.Source);
			builder.Append ("}");
			return builder.ToString ();
		}
	}
}
