using System;
using System.Collections.Generic;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRouting.IO
{
    /// <summary>
    /// Written for the build (RoutingDevicesChannelsInvalidationHandler looks dests up here): the
    /// counterpart of <see cref="AudioSourceLookup"/> for dests, an index of the registered
    /// <see cref="IDanteAudioDest"/> instances by their <see cref="RxChannel"/>, kept in step with
    /// the dest registry of <see cref="DanteIoRegistry"/>.
    /// </summary>
    public sealed class AudioDestLookup
    {
        private static readonly Lazy<AudioDestLookup> instance = new Lazy<AudioDestLookup>(() => new AudioDestLookup());

        private readonly Dictionary<RxChannel, IDanteAudioDest> destsByRxChannel = new Dictionary<RxChannel, IDanteAudioDest>();

        private AudioDestLookup()
        {
            var ioRegistry = DanteIoRegistry.Instance;
            ioRegistry.Dests.ItemsRegistered += OnDestsRegistered;
            ioRegistry.Dests.ItemDeregistered += OnDestDeregistered;
        }

        public static AudioDestLookup Instance => instance.Value;

        /// <summary>
        /// The dest registered for the channel; null when none is.
        /// </summary>
        public IDanteAudioDest Lookup(RxChannel rxChannel)
        {
            PriroraAssert.Assert(rxChannel != null, "rxChannel != null");
            lock (destsByRxChannel)
            {
                return destsByRxChannel.TryGetValueOrDefault(rxChannel, null);
            }
        }

        private void OnDestsRegistered(object sender, PRIRORA.IONet.RegistrationEventArgs<PRIRORA.RoutingEngine.IO.AddressedRoutables<IDanteAudioDest>> e)
        {
            lock (destsByRxChannel)
            {
                foreach (var dest in e.Item.All)
                {
                    destsByRxChannel[dest.Routable.RxChannel] = dest.Routable;
                }
            }
        }

        private void OnDestDeregistered(object sender, PRIRORA.IONet.RegistrationEventArgs<PRIRORA.RoutingEngine.IO.AddressedRoutable<IDanteAudioDest>> e)
        {
            lock (destsByRxChannel)
            {
                destsByRxChannel.Remove(e.Item.Routable.RxChannel);
            }
        }
    }
}
