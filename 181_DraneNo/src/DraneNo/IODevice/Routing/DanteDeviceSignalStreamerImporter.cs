/*
 * Collects every exported IProvidesDanteDeviceSignalStreamer through the base importer and
 * projects each provider to its SignalStreamer; as a Shared part, one instance serves all
 * importers.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice.Routing.Streaming;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DraneNo.IODevice.Routing
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteDeviceSignalStreamerImporter : InitComponentImporter<IProvidesDanteDeviceSignalStreamer>
    {
        /// <summary>
        /// Select is deferred, so each enumeration re-reads Components.
        /// </summary>
        public IEnumerable<IStreamsSignalTypes> SignalStreamers => Components.Select(provider => provider.SignalStreamer);
    }
}
