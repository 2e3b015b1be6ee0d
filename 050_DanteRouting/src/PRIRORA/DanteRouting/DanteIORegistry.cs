/*
 * Holds the singleton registry of Dante audio sources and dests, both tied to domains from the
 * shared DomainsManager, and answers whether a stream uses a given address. The instance is
 * created lazily on the first read of Instance. That construction also registers it with
 * StreamToAddressMatcher, so the matcher learns of it only after something reads Instance.
 */
using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;

namespace PRIRORA.DanteRouting
{
    public sealed class DanteIoRegistry : RoutableIORegistry<IDanteAudioSource, IDanteAudioDest>, IMatchesStreamsToAddresses
    {
        private readonly Registry<IDanteAudioSource> sources;
        private readonly Registry<IDanteAudioDest> dests;

        private DanteIoRegistry()
            : base(Signals.Audio)
        {
            DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;
            sources = new Registry<IDanteAudioSource>(domainsManager);
            dests = new Registry<IDanteAudioDest>(domainsManager);
            
            // Both registries are assigned before this call, so the matcher is handed an object
            // whose Sources and Dests are already set.
            StreamToAddressMatcher.RegisterStreamToAddressMatcher(this);
        }

        private static readonly Lazy<DanteIoRegistry> instance = new Lazy<DanteIoRegistry>(() => new DanteIoRegistry());

        public static DanteIoRegistry Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public override Registry<IDanteAudioSource> Sources
        {
            get
            {
                return sources;
            }
        }

        public override Registry<IDanteAudioDest> Dests
        {
            get
            {
                return dests;
            }
        }

        /// <summary>
        /// A stream matches when its slot assignment and the address lookup name the same endpoint.
        /// A stream that is both incoming and outgoing is tested on its receive side first, then on
        /// its send side.
        /// </summary>
        public bool IsStreamUsingAddress(Stream stream, Address address)
        {
            IStreamsIn streamsIn = stream as IStreamsIn;
            if (streamsIn != null)
            {
                IDanteAudioDest streamsInDanteAudioDest = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(streamsIn);
                IDanteAudioDest addressDanteAudioDest = Dests.GetByAddress(address);

                // A slot with no Dante dest cannot match, and checking for it first keeps Equals
                // from being called on null.
                if (streamsInDanteAudioDest != null && streamsInDanteAudioDest.Equals(addressDanteAudioDest))
                {
                    return true;
                }
            }

            IStreamsOut streamsOut = stream as IStreamsOut;
            if (streamsOut != null)
            {
                IDanteAudioSource streamsOutDanteAudioSource = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(streamsOut);
                IDanteAudioSource addressDanteAudioSource = Sources.GetByAddress(address);

                if (streamsOutDanteAudioSource != null && streamsOutDanteAudioSource.Equals(addressDanteAudioSource))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
