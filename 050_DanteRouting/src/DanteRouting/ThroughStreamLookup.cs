using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine.Streaming;

namespace DanteRouting
{
    /// <summary>
    /// Written for the build (StreamingNodesNominator asks it which node already carries a path's
    /// source or dest): finds, among a node's through streams, the one that carries a Dante or AES67
    /// source, or that feeds a dest, by the same matching as <see cref="DanteAudioSignalStreamsNominator"/>.
    /// </summary>
    internal sealed class ThroughStreamLookup
    {
        private ThroughStreamLookup()
        {
        }

        /// <summary>The through stream whose received slot is subscribed to the source; null if none.</summary>
        public ThroughStream Lookup(IEnumerable<ThroughStream> throughStreams, IDanteAudioSource source)
        {
            return (ThroughStream)DanteAudioSignalStreamsNominator.Instance.NominateStreamForSource(throughStreams.ToArray(), source);
        }

        /// <summary>The through stream whose received slot is subscribed to the AES67 source; null if none.</summary>
        public ThroughStream Lookup(IEnumerable<ThroughStream> throughStreams, Aes67AudioSource source)
        {
            return (ThroughStream)DanteAudioSignalStreamsNominator.Instance.NominateStreamForSource(throughStreams.ToArray(), source);
        }

        /// <summary>The through stream that sends what the dest is subscribed to; null if none.</summary>
        public ThroughStream Lookup(IEnumerable<ThroughStream> throughStreams, IDanteAudioDest dest)
        {
            return (ThroughStream)DanteAudioSignalStreamsNominator.Instance.NominateStreamForDest(throughStreams.ToArray(), dest);
        }
    }
}
