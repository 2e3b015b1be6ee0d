/*
 * Lays MADI connectors onto consecutive TDM slot blocks sized for a sample rate. The first
 * _channelFactor connectors each receive a block of _scale slots. Every later connector is
 * disconnected from TDM slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    internal class BlockTdmLayout : TdmLayout
    {
        private readonly int _channelFactor;
        private readonly ushort _scale;

        public BlockTdmLayout(SampleRate sampleRate)
        {
            _scale = sampleRate.MadiConnectionChannelCount();
            // Integer division gives how many MADI connectors fit the Blacklight channel count.
            // For example, 512 / 64 gives 8.
            _channelFactor = sampleRate.BlacklightConnectionChannelCount() / _scale;
        }

        public override void ConfigureConnectors(IEnumerable<MadiConnector> madiConnectors)
        {
            PriroraAssert.Assert(madiConnectors != null);


            var madiConnectorsArray = madiConnectors.ToArray();
            // First() throws on an empty sequence. Slot numbering starts from the first
            // connector's Index times _scale, not from zero.
            var tdmSlotIndex = madiConnectorsArray.First().Index * _scale;

            // Example: with a first index of 2 and a scale of 64, the connectors get slots
            // starting at 128, 192, 256, and so on.
            foreach (var madiConnector in madiConnectorsArray.Take((int) _channelFactor))
            {
                madiConnector.ConfigureConnectionsToTdmSlots(_scale, tdmSlotIndex);
                tdmSlotIndex += _scale;
            }

            // Connectors beyond the factor hold no TDM slots afterwards.
            foreach (var madiConnector in madiConnectorsArray.Skip((int) _channelFactor))
            {
                madiConnector.DisconnectFromTdmSlots();
            }
        }
    }
}
