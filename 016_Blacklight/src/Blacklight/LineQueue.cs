using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    ///     Connects as many MADI connectors to consecutive TDM slots as the sample rate allows
    ///     and disconnects the remaining ones.
    /// </summary>
    internal class LineQueue : XmlFileLayout
    {
        private readonly int portsCount;
        private readonly ushort tdmSlotsPerSidePerPort;

        /// <summary>
        ///     Initialize a new instance of <see cref="LineQueue" />.
        /// </summary>
        public LineQueue(SampleRate sampleRate)
        {
            // Each connector is given this many consecutive TDM slots, and the same count sets the
            // stride between connectors.
            tdmSlotsPerSidePerPort = sampleRate.MadiConnectionChannelCount();
            // Integer division, so a remainder of the channel count is dropped. If the
            // per-connector count is zero, this throws DivideByZeroException.
            portsCount = sampleRate.BlacklightConnectionChannelCount()/tdmSlotsPerSidePerPort;
        }

        /// <summary>
        ///     Calculate Tdm slot configuration based on the configured sample rate and the number of connected MADI
        ///     ports and assign to madiConnectors.
        /// </summary>
        /// <param name="madiConnectors">The MADI connectors to connect to the TDM slots.</param>
        public override void ConfigureConnectors(IEnumerable<MadiConnector> madiConnectors)
        {
            PriroraAssert.Assert(madiConnectors != null);
            MadiConnector[] madiConnectorsArray = madiConnectors.ToArray();
            // First() throws on an empty sequence, so at least one connector is required.
            MadiConnector firstConnector
                = madiConnectorsArray.First();
            // Slots start at the first connector's own index times the stride, not at zero. For
            // example, index 2 with 32 slots per port starts at 64.
            int currentTdmSlot
                = firstConnector.Index*tdmSlotsPerSidePerPort;
            // Only the first portsCount connectors, in sequence order, are connected, each block
            // following directly after the previous one.
            foreach (MadiConnector madiConnector in madiConnectorsArray.Take(portsCount))
            {
                madiConnector.ConfigureConnectionsToTdmSlots(tdmSlotsPerSidePerPort, currentTdmSlot);
                currentTdmSlot += tdmSlotsPerSidePerPort;
            }

            // Every connector past the ones that fit is disconnected, so none keeps slots from an
            // earlier rate.
            foreach (MadiConnector madiConnector in madiConnectorsArray.Skip(portsCount))
            {
                madiConnector.DisconnectFromTdmSlots();
            }
        }
    }
}
