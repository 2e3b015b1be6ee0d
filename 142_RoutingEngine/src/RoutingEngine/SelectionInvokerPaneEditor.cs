namespace RoutingEngine
{
	using System.Collections.Generic;
	using PRIRORA.RoutingEngine.Streaming;

	/// <summary>
	/// Provides extension methods for <see cref="List{T}"/> collections of <see cref="Stream"/> objects
	/// </summary>
	internal static class SelectionInvokerPaneEditor
	{
		/// <summary>
		/// Gets the stream that is closest to the sink.
		/// </summary>
		/// <param name="streams">The <see cref="List{T}"/>.</param>
		public static Stream ListDomain(this List<Stream> streams)
		{
			// The last element is taken as the stream closest to the sink; an empty list yields
			// null.
			return (streams.Count == 0) ? null : streams[streams.Count - 1];
		}
	}
}
