/*
 * Returns the last stream of a list, or null for an empty list, instead of throwing on an
 * out-of-range index.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Streaming;

namespace RoutingEngine
{
    internal static class StreamListExtensions
    {
        public static Stream GetLastStream(this List<Stream> streams)
        {
            if (streams.Count == 0)
            {
                return null;
            }

            return streams[streams.Count - 1];
        }
    }
}
