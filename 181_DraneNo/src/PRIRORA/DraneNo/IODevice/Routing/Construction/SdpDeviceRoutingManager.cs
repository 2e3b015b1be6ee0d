/*
 * Connects an SDP device to the routing engine. It registers the Dante protocol and the Dante
 * audio streamer against a terminal built from the host ID, then creates a dynamic streaming node
 * with one static audio origin stream per nested component and registers that node with the
 * router. Separately, as the device goes online or offline, the addresses of its components are
 * registered with or removed from the AES67 IO registry. Composition creates one shared instance,
 * and its constructor registers the SDP RTP query filter.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteRouting;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using DraneNo.IODevice.Routing;

namespace PRIRORA.DraneNo.IODevice.Routing.Construction
{
    [Export(typeof (IIntegratesSdpDevicesIntoRouting))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SdpDeviceRoutingManager : IIntegratesSdpDevicesIntoRouting
    {
        [Import] private StreamingNodeBuilder m_StreamingNodeBuilder;
        [Import] private SignalTypeStreamerRegistry m_SignalTypeStreamerRegistry;
        [Import] private DanteAudioSignalStreamer m_DanteAudioSignalStreamer;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private SdpDeviceRoutingManager()
        {
            // Registering at construction puts the filter in place before any device can be
            // integrated through this instance.
            QueryFilters.RegisterQueryFilter(new SdpRtpQueryFilter());
        }

        public void IntegrateIntoRouting(SdpDevice sdpDevice)
        {
            // These checks fail early if composition has not yet created the singletons that this
            // method depends on.
            PriroraAssert.Assert(StreamingNodeBuilder.Instance != null,
                "Composition hasn't created the StreamingNodeBuilder yet.");
            PriroraAssert.Assert(SignalTypeStreamerRegistry.Instance != null,
                "Composition hasn't created the SignalTypeStreamerRegistry yet.");
            PriroraAssert.Assert(DanteAudioSignalStreamer.Instance != null,
                "Composition hasn't created the DanteAudioSignalStreamer yet.");
            PriroraAssert.Assert(DanteCommunicationsProtocol.Instance != null, "DanteCommunicationsProtocol is null.");

            Terminal terminal = sdpDevice.Host.Address.HostID.BuildDanteTerminal();

            // Register the DanteCommunicationsProtocol.Instance on the terminal.
            CoreComponentsImporter.ConnectionsManager.DynamicPortsRegistry.Register(terminal,
                DanteCommunicationsProtocol.Instance);
            // Associate the DanteAudioSignalStreamer with the terminal.
            m_SignalTypeStreamerRegistry.AssociateStreamerWithTerminal(terminal, m_DanteAudioSignalStreamer);

            DynamicStreamingNode dynamicStreamingNode =
                m_StreamingNodeBuilder.CreateDynamicStreamingNode(sdpDevice.Host);

            // Each nested Component yields one origin stream on the terminal, and its position
            // gives a 1-based channel number, so three components get channels 1, 2 and 3. The
            // inner ToArray fixes the address list before it is numbered.
            Stream[] staticStreams =
                sdpDevice.Host.GetNestedDomains().OfType<Component>().Select(component => component.Address)
                    .ToArray()
                    .Select((address, index) => new TerminalSpecifier(terminal, (short) (index + 1),
                        DanteCommunicationsProtocol.Instance, address))
                    .Select(terminalSpecifier =>
                        (Stream) new OriginStream(NetManager.Instance.LocalId, Signals.Audio, terminalSpecifier))
                    .ToArray();

            // A host with no nested components still gets its node registered, only without static
            // streams.
            if (staticStreams.Length > 0)
            {
                dynamicStreamingNode.AddStaticStreams(staticStreams);
            }

            // The node is registered last, after its static streams have been added to it.
            Router.Instance.RouteStreamer.RegisterStreamingNode(dynamicStreamingNode);
        }

        public void UpdateRoutingData(SdpDevice sdpDevice, NodeNetworkStatus nodeNetworkStatus)
        {
            // Only Online and Offline are handled; any other status leaves the AES67 registrations
            // as they are.
            if (nodeNetworkStatus == NodeNetworkStatus.Online)
            {
                sdpDevice.Host.GetNestedDomains().OfType<Component>().Select(component => component.Address)
                    .ForEach(address => Aes67IORegistry.Register(address, sdpDevice));
                return;
            }

            if (nodeNetworkStatus == NodeNetworkStatus.Offline)
            {
                sdpDevice.Host.GetNestedDomains().OfType<Component>().Select(component => component.Address)
                    .ForEach(Aes67IORegistry.Deregister);
            }
        }
    }
}
