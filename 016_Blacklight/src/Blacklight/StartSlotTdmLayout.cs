/*
 * Lays a Blacklight TDM block onto MADI connectors at 64 channels per connector, starting at a
 * given slot. The constructor works out the channel count from the sample rate, turns the start
 * slot into a channel offset, and derives how many ports the block fills. ConfigureConnectors
 * connects the first ports to consecutive 64-channel ranges and disconnects every port after them.
 */
using System.Collections.Generic;
using System.Linq;
using Blacklight;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    /// Defines a TDM configuration over MADI and Blacklight.
    /// </summary>
    internal class StartSlotTdmLayout : TdmLayout
    {
        #region --- CTOR/INIT ---

        public StartSlotTdmLayout(int startSlot, SampleRate sampleRate)
        {
            _channelCount = sampleRate.BlacklightConnectionChannelCount();
            // startSlot counts whole blocks, so the field holds a channel offset; with a count of
            // 256, startSlot 1 gives 256.
            _startSlot = startSlot * _channelCount;
            // Integer division: 256 channels use 4 ports, and any count below 64 uses none.
            _portsInUse = _channelCount / ChannelsPerPort;
        }

        #endregion // CTOR/INIT

        #region --- Constants And Statics ---

        /// <summary>
        /// The number of channels connected per MADI port.
        /// </summary>
        private const ushort ChannelsPerPort = 64;

        #endregion // Constants And Statics

        #region --- Fields ---

        private readonly ushort _channelCount;
        private readonly int _startSlot;
        private readonly int _portsInUse;

        #endregion // Fields

        #region --- Operations ---

        public override void ConfigureConnectors(IEnumerable<MadiConnector> ports)
        {
            PriroraAssert.Assert(ports != null);

            // Materialised once so that Take and Skip split the same sequence.
            var portsArr = ports.ToArray();

            var channelOffset = _startSlot;
            var portsInUse = portsArr.Take(_portsInUse);

            foreach (var port in portsInUse)
            {
                // Continuing the example, the four ports start at offsets 256, 320, 384 and 448.
                port.ConfigureConnectionsToTdmSlots(ChannelsPerPort, channelOffset);
                channelOffset += ChannelsPerPort;
            }

            var portsNotInUse = portsArr.Skip(_portsInUse);

            // Every port passed in is either connected above or disconnected here.
            foreach (var port in portsNotInUse)
            {
                port.DisconnectFromTdmSlots();
            }
        }

        #endregion // Operations

        #region --- Object Overrides and Infrastructure ---

        public override string ToString()
        {
            return string.Format( "TdmConfiguration [BL chan count: {0}][start slot: {1}][connected MADI ports: {2}]",
                _channelCount,
                _startSlot,
                _portsInUse
            );
        }

        #endregion // Object Overrides and Infrastructure
    }
}
