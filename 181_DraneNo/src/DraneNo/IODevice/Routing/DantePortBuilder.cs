/*
 * Builds a Dante terminal for each integrated device and registers it as a dynamic port under the
 * Dante protocol. It then associates every streamer from DanteDeviceSignalStreamerImporter with
 * that terminal, so exporting another provider adds a streamer here without changes to this class.
 * The base HandleDeviceIntegrated runs before the port is built.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Routing
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    internal sealed class DantePortBuilder : DeviceComponentBuilder
    {
        readonly DanteDeviceSignalStreamerImporter signalStreamerImporter;
        readonly SignalTypeStreamerRegistry streamerRegistry;
        /// <summary>
        /// Traces at Information level and above.
        /// </summary>
        readonly SeverityTraceSource traceSource = new SeverityTraceSource("DantePortBuilder", System.Diagnostics.SourceLevels.Information);

        [ImportingConstructor]
        DantePortBuilder(DanteDeviceSignalStreamerImporter signalStreamerImporter, SignalTypeStreamerRegistry streamerRegistry)
        {
            this.signalStreamerImporter = signalStreamerImporter;
            this.streamerRegistry = streamerRegistry;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceIntegrated(danteDeviceDriver);

            BuildDantePort(danteDeviceDriver);
        }

        void BuildDantePort(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            var terminal = DanteConnectionFactory.BuildDanteTerminal(danteDeviceDriver);
            // The port is registered before any streamer association, and nothing undoes it, so it
            // stays registered if an association below fails.
            PRIRORA.IONet.CoreComponents.CoreComponentsImporter.ConnectionsManager.DynamicPortsRegistry.Register(terminal, DanteCommunicationsProtocol.Instance);
            foreach (var streamer in signalStreamerImporter.SignalStreamers)
            {
                try
                {
                    streamerRegistry.AssociateStreamerWithTerminal(terminal, streamer);
                }
                catch (ArgumentException exception)
                {
                    // A failed association is logged and rethrown. Streamers later in the sequence
                    // are then not associated, and the exception reaches the caller of
                    // HandleDeviceIntegrated. A null Message is logged as an empty string.
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, exception.Message ?? "");
                    throw;
                }
            }
        }
    }
}
