/*
 * Picks the static audio streams for one device driver. A shared MEF part collects every imported
 * IProvidesStaticStreams into a lookup keyed by device classification. SplitFunction first asks
 * the provider that matches the driver's host classification. When no provider matches, or the
 * matching one returns null, it builds origin streams from the driver's own audio source channels
 * instead.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Routing
{
    /// <summary>
    /// Responsible for building the static audio streams for a single Dante Device.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ActionContextPaneEditor
    {
        readonly Dictionary<PRIRORA.NetworkTypes.IODevice.Classification, IProvidesStaticStreams> providersByClassification;
        /// <summary>
        /// Constructor automatically set by MEF
        /// </summary>
        [ImportingConstructor]
        private ActionContextPaneEditor([ImportMany] IEnumerable<IProvidesStaticStreams> providers)
        {
            // ToDictionary throws ArgumentException if two imported providers report the same
            // classification, so each classification can have at most one provider. With no
            // providers the lookup is empty and every device takes the default path.
            this.providersByClassification = providers.ToDictionary(provider => provider.DeviceClassification,
                                                                    provider => provider);
        }


        /// <summary>
        /// Gets the audio streams for a device.
        /// </summary>
        public Stream[] SplitFunction(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "GetStaticAudioStreams: danteDeviceDriver is null");

            var host = danteDeviceDriver.NetHost;
            Tracing.TraceSource.TraceEvent(TraceEventType.Information, 0,
                                           "Getting static audio streams for {0}.", danteDeviceDriver.Name);

            if (this.providersByClassification.TryGetValue(host.Classification,
                                                           out IProvidesStaticStreams provider))
            {
                var streams = provider.GetStaticStreams(danteDeviceDriver);
                // A null result means the provider declines and the default builder is used. An
                // empty array is returned as it is and does not fall back.
                if (streams != null)
                    return streams;
            }

            return BuildDefaultStaticAudioStreamsForDevice(danteDeviceDriver);
        }

        Stream[] BuildDefaultStaticAudioStreamsForDevice(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "BuildDefaultStaticAudioStreamsForDevice: danteDeviceDriver is null");

            // Keeps only IO entries whose address is a source and whose carried signals include
            // the Audio flag. The query is lazy and is evaluated when the builder enumerates it.
            var audioSources = danteDeviceDriver.DanteDeviceIO.Where(deviceIO => deviceIO.NetIO.Address.IsSource).Where(deviceIO => deviceIO.NetIO.CarriedSignals.HasBitFlag(Signals.Audio));
            return StaticOriginStreamsBuilder.BuildOriginStreamsForChannelRange(danteDeviceDriver, audioSources, Signals.Audio);
        }
    }
}
