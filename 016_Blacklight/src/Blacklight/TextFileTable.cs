using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    ///     Connects the MADI connectors covered by the Blacklight channel count to consecutive
    ///     TDM slots and disconnects the remaining ones.
    /// </summary>
    internal class TextFileTable : XmlFileLayout
    {
        /// <summary>
        /// Fixed slot width per connector, independent of the sample rate.
        /// </summary>
        private const ushort TdmSlotsPerMadi = 64;

        private readonly ushort tdmChannelsCount;
        private readonly int tdmStartTdmSlot;
        private readonly int connectedMadiPortsCount;

        /// <summary>
        ///     Initialize a new instance of <see cref="TextFileTable" />.
        /// </summary>
        /// <param name="activePortNumber">The port number being assigned to.</param>
        /// <param name="sampleRate">The Blacklight device sample rate.</param>
        public TextFileTable(
            int activePortNumber,
            SampleRate sampleRate)
        {
            tdmChannelsCount
                = sampleRate.BlacklightConnectionChannelCount();
            // Each active port owns a block the size of the full channel count. For example, with
            // 128 channels, port 1 starts at slot 128.
            tdmStartTdmSlot
                = activePortNumber*tdmChannelsCount;
            // Integer division, so a partial connector is not connected. For example, 128 channels
            // gives 2 connectors, and 96 channels gives 1.
            connectedMadiPortsCount
                = tdmChannelsCount/TdmSlotsPerMadi;
        }

        /// <summary>
        ///     Calculates tdm slots and assigns all the madiConnectors.
        /// </summary>
        /// <param name="madiConnectors">A collection of <see cref="MadiConnector" />s to be handled.</param>
        public override void ConfigureConnectors(IEnumerable<MadiConnector> madiConnectors)
        {
            PriroraAssert.Assert(madiConnectors != null);

            MadiConnector[] madiConnectorsArray
                = madiConnectors.ToArray();

            int startingTdmSlot
                = tdmStartTdmSlot;

            // Connected connectors take consecutive 64-slot blocks from the port's start slot.
            foreach (MadiConnector madiConnector in madiConnectorsArray.Take(connectedMadiPortsCount))
            {
                madiConnector.ConfigureConnectionsToTdmSlots(
                    TdmSlotsPerMadi,
                    startingTdmSlot);

                startingTdmSlot += TdmSlotsPerMadi;
            }

            // Every remaining connector is disconnected so it releases any slots it held before.
            foreach (MadiConnector madiConnector in madiConnectorsArray.Skip(connectedMadiPortsCount))
            {
                madiConnector.DisconnectFromTdmSlots();
            }
        }

        /// <summary>
        ///     Generates a textual representation of the object.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that contains the string.
        /// </returns>
        public override string ToString()
        {
            // This text appears in the information trace written when a layout is applied.
            return string.Format(
                CultureInfo.CurrentCulture,
                "TdmConfiguration [BL chan count: {0}][start slot: {1}][connected MADI ports: {2}]",
                tdmChannelsCount,
                tdmStartTdmSlot,
                connectedMadiPortsCount);
        }
    }
}
