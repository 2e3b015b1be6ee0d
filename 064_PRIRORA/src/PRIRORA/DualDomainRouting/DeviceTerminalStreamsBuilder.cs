/*
 * Builds the audio streams for a dual domain device: through streams that pair each TDM slot with
 * the Dante slot of the same number, and origin streams for Dante source IOs. BuildAllStreams
 * reads the host sample rate and asks the TDM protocol how many channels that rate allows. It then
 * logs the setup and builds the input and output through streams from their own channel ranges.
 * Origin streams come from the driver's device IOs, narrowed by the input configuration. The Dante
 * terminal is derived once in the constructor from the driver's host ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public class DeviceTerminalStreamsBuilder : DisposableObject
    {
        private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(DeviceTerminalStreamsBuilder), SourceLevels.Information);
        private const Signals Signals = Signals.Audio;

        private readonly ISpecifiesDualDomainDevice _dualDomainDeviceConfiguration;
        private readonly DanteDeviceDriver _danteDeviceDriver;
        private readonly Terminal _tdmTerminal;
        private readonly Terminal _danteTerminal;

        /// <summary>
        /// Asserts that the driver and both channel configurations are present, but stores
        /// tdmTerminal without a check. NetHost is read here, so the driver's net host must already
        /// be available when the builder is created.
        /// </summary>
        public DeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver, Terminal tdmTerminal, ISpecifiesDualDomainDevice dualDomainDeviceConfiguration)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, nameof(DeviceTerminalStreamsBuilder) + ": danteDeviceDriver is null");
            PriroraAssert.Assert(dualDomainDeviceConfiguration != null, nameof(DeviceTerminalStreamsBuilder) + ": dualDomainDeviceConfiguration is null");
            PriroraAssert.Assert(dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration != null, nameof(DeviceTerminalStreamsBuilder) + ": dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration is null");
            PriroraAssert.Assert(dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration != null, nameof(DeviceTerminalStreamsBuilder) + ": dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration is null");

            _danteDeviceDriver = danteDeviceDriver;
            _danteTerminal = NetHost.Address.HostID.BuildDanteTerminal();
            _tdmTerminal = tdmTerminal;
            _dualDomainDeviceConfiguration = dualDomainDeviceConfiguration;
        }

        /// <summary>
        /// Asserts if the host has not reported a sample rate yet. BuildAllStreams needs that rate
        /// to work out the channel count.
        /// </summary>
        private static SampleRate GetEnvironmentSampleRate(ISpecifiesLocalHostEnvironment deviceEnvironment)
        {
            PriroraAssert.Assert(deviceEnvironment != null, nameof(GetEnvironmentSampleRate) + ": deviceEnvironment is null");

            var hostSampleRate = deviceEnvironment.SampleRateStatus.SampleRate;
            PriroraAssert.Assert(hostSampleRate.HasValue, nameof(GetEnvironmentSampleRate) + ": hostSampleRate.HasValue false");

            return hostSampleRate.Value;
        }

        /// <summary>
        /// Specifies one slot of a terminal under the given protocol, passing Address.FullyMasked
        /// as the address mask argument.
        /// </summary>
        public static TerminalSpecifier BuildTerminalSlotSpecifier(Terminal terminal, short slotNumber, CommunicationsProtocol protocol)
        {
            PriroraAssert.Assert(protocol != null, nameof(BuildTerminalSlotSpecifier) + ": protocol is null");

            var specifier = new TerminalSpecifier(terminal, slotNumber, protocol, Address.FullyMasked);
            return specifier;
        }

        private Host NetHost
        {
            get { return _danteDeviceDriver.NetHost; }
        }

        public IEnumerable<Stream> BuildAllStreams(ISpecifiesLocalHostEnvironment deviceEnvironment, ISpecifiesDualDomainProtocols protocols)
        {
            PriroraAssert.Assert(deviceEnvironment != null, nameof(BuildAllStreams) + ": deviceEnvironment is null");
            PriroraAssert.Assert(protocols != null, nameof(BuildAllStreams) + ": protocols is null");

            var sampleRate = GetEnvironmentSampleRate(deviceEnvironment);
            // The TDM protocol sets how many slots exist at this rate. For example, a reported
            // count of 64 makes slots 1 to 64 the candidates for both directions.
            var channelCount = protocols.TdmProtocol.GetChannelCount((int)sampleRate.Rate(), Signals.Audio);
            LogChannelConfiguration(channelCount, sampleRate);

            // Input and output use the same slot numbering but their own channel ranges. The
            // selector keeps the first or the second through stream of each RoutePair
            // respectively.
            var inputStreams = BuildThroughStreams(deviceEnvironment, channelCount, protocols,
                _dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration, configuration => configuration.FirstThroughStream());

            var outputStreams = BuildThroughStreams(deviceEnvironment, channelCount, protocols,
                _dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration, configuration => configuration.SecondThroughStream());

            var originStreams = BuildOriginStreams();

            var throughStreams = Enumerables.Flatten(new[] { inputStreams, outputStreams });
            // ToArray forces the lazy through-stream queries to run now, so the null check and the
            // returned array reflect one fixed build.
            var streams = Enumerables.Flatten(new IEnumerable<Stream>[] { throughStreams, originStreams }).ToArray();
            PriroraAssert.Assert(streams.All(stream => stream != null));

            return streams;
        }

        /// <summary>
        /// Slots are 1-based. Range(1, channelCount) is narrowed by the configuration's offset and
        /// count, so offset 8 and count 16 with 64 channels gives slots 9 to 24. Each slot yields a
        /// TDM specifier and a Dante specifier with that slot number, a RoutePair for the local
        /// host, and one stream from the selector. The result stays lazy until enumerated.
        /// </summary>
        private IEnumerable<ThroughStream> BuildThroughStreams(ISpecifiesLocalHostEnvironment deviceEnvironment,
            int channelCount, ISpecifiesDualDomainProtocols protocols, ISpecifiesDualDomainChannelsConfiguration channelsConfiguration, Func<RoutePair, ThroughStream> streamSelector)
        {
            return Enumerable.Range(1, channelCount)
                .SelectDualDomainRoutingChannels(channelsConfiguration)
                .Select(channel => (short) channel)
                .Select(slot => (
                    tdm: BuildTerminalSlotSpecifier(_tdmTerminal, slot, protocols.TdmProtocol),
                    dante: BuildTerminalSlotSpecifier(_danteTerminal, slot, protocols.DanteProtocol)))
                .Select(specifiers => new RoutePair(deviceEnvironment.LocalHostId, specifiers.tdm, specifiers.dante))
                .Select(streamSelector);
        }

        /// <summary>
        /// Keeps Dante IOs whose net address is a source and that carry audio, then narrows them
        /// with SelectVirtualTieLinesChannels against the input configuration before
        /// StaticOriginStreamsBuilder turns them into streams.
        /// </summary>
        private Stream[] BuildOriginStreams()
        {
            var deviceIOs = _danteDeviceDriver.DanteDeviceIO
                .Where(deviceIO => deviceIO.NetIO.Address.IsSource)
                .Where(deviceIO => deviceIO.NetIO.CarriedSignals.HasBitFlag(Signals.Audio))
                .SelectVirtualTieLinesChannels(_dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration);

            var originStreams = StaticOriginStreamsBuilder.BuildOriginStreamsForChannelRange(_danteDeviceDriver, deviceIOs, Signals.Audio);

            return originStreams;
        }

        /// <summary>
        /// Only the input configuration is checked. Offset 48 plus count 32 needs 80 channels, so
        /// with 64 available a warning is logged. The build still goes ahead, and the Take in
        /// BuildThroughStreams simply yields fewer slots (16 here). Otherwise the description is
        /// logged at Information level.
        /// </summary>
        private void LogChannelConfiguration(int availableChannelCount, SampleRate sampleRate)
        {
            var description = $"Configuring audio streams for dual domain routing across {NetHost.Name} [" +
                               $"{NetHost.Classification}][{_dualDomainDeviceConfiguration}][" +
                               $"Fs={sampleRate.ToDescription()}]";

            var requiredChannelCount = _dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration.StartingChannelOffset +
                          _dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration.ChannelCount;
            if (requiredChannelCount > availableChannelCount)
            {
                Log.TraceEvent(TraceEventType.Warning, default(int), "{0}; only {1} channels available " + "({2} required to meet config).", description, availableChannelCount, requiredChannelCount);
                return;
            }

            Log.TraceEvent(TraceEventType.Information, default(int), "{0}.", description);
        }
    }
}
