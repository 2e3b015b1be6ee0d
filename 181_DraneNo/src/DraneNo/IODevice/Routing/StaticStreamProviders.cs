/*
 * Picks the static audio streams for a Dante device driver. A provider chosen by the
 * classification of the driver's host supplies them, and the default build takes over when no
 * provider matches or the chosen provider returns null. Composition creates one shared instance
 * and passes every exported provider into the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Routing
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class StaticStreamProviders
    {
        private readonly Dictionary<Classification, IProvidesStaticStreams> m_StaticStreamProviders;

        [ImportingConstructor]
        private StaticStreamProviders(
            [ImportMany] IEnumerable<IProvidesStaticStreams> staticStreamProviders)
        {
            // Keys providers by DeviceClassification; ToDictionary throws ArgumentException if two
            // providers report the same classification, so each classification can have at most
            // one provider.
            m_StaticStreamProviders = staticStreamProviders.ToDictionary(provider => provider.DeviceClassification);
        }

        /// <summary>
        /// Gets the static audio streams of the device, using the provider registered for the
        /// classification of its host, or the default build if there is none or it returns no streams.
        /// </summary>
        public Stream[] GetStaticAudioStreams(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "GetStaticAudioStreams: danteDeviceDriver is null");

            Host host = danteDeviceDriver.NetHost;


            Tracing.TraceSource.TraceEvent(TraceEventType.Information, 0, "Getting static audio streams for {0}.",
                danteDeviceDriver.Name);

            if (m_StaticStreamProviders.TryGetValue(host.Classification, out IProvidesStaticStreams provider))
            {
                Stream[] staticStreams = provider.GetStaticStreams(danteDeviceDriver);

                // Only null falls back to the default build; an empty array from the provider is
                // returned as is and means no static streams.
                if (staticStreams != null)
                {
                    return staticStreams;
                }
            }

            return BuildDefaultStaticAudioStreamsForDevice(danteDeviceDriver);
        }

        /// <summary>
        /// Default build of streams, i.e. for universal "IODevice" devices, and any others not defined.
        /// </summary>
        private Stream[] BuildDefaultStaticAudioStreamsForDevice(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "BuildDefaultStaticAudioStreamsForDevice: danteDeviceDriver is null");

            // Keeps only IOs whose net address is a source and whose carried signals include the
            // Audio flag, so receive-side IOs and IOs without audio get no origin stream.
            IEnumerable<DanteDeviceIO> sourceIOs =
                danteDeviceDriver.DanteDeviceIO.Where(deviceIO => deviceIO.NetIO.Address.IsSource)
                    .Where(deviceIO => deviceIO.NetIO.CarriedSignals.HasBitFlag(Signals.Audio));

            return StaticOriginStreamsBuilder.BuildOriginStreamsForChannelRange(danteDeviceDriver, sourceIOs,
                Signals.Audio);
        }
    }
}
