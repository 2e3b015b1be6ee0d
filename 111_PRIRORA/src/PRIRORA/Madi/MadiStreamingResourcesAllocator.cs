using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.Madi
{
    /// <summary>
    /// Allocates the streaming resources for stream carried over MADI.
    /// </summary>
    [Export( typeof( IAllocatesStreamingResources ) )]
    [PartCreationPolicy( CreationPolicy.Shared )]
    public sealed class MadiStreamingResourcesAllocator : IAllocatesStreamingResources
    {
        private const int ClockFrequencyHz = 1;
        /// <summary>
        /// Slots are always counted at 48 kHz, so 64 audio slots are offered whatever the real
        /// rate.
        /// </summary>
        private const int AudioFrequencyPerPortHz = 48000;

        private readonly MadiCommunicationsProtocol protocol;
        CommunicationsProtocol IAllocatesStreamingResources.Protocol { get { return protocol; } }

        private MadiStreamingResourcesAllocator()
        {
            protocol = MadiCommunicationsProtocol.Instance;
        }

        /// <summary>
        /// Allocates the streaming resources for origin stream.
        /// </summary>
        /// <param name="allocationSpecifier">The allocation specifier.</param>
        /// <param name="destAddress">The destination address.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">
        /// Invalid specification - streamingResourceSpecification
        /// or
        /// streamingResourceSpecification
        /// </exception>
        /// <exception cref="NotSupportedException">Signal type  + allocationSpecifier.Signal.ToString() +  not supported on MADI.</exception>
        bool IAllocatesStreamingResources.AllocateForOriginStream( StreamingResourceSpecification allocationSpecifier, Address destAddress )
        {
            // A specification that already holds a slot is rejected, so a slot is never allocated
            // twice.
            if ( allocationSpecifier == null || allocationSpecifier.SlotHasBeenAllocated )
                throw new ArgumentException( "Invalid specification", "streamingResourceSpecification" );

            switch ( allocationSpecifier.Signal )
            {
                case Signals.Clock:
                    // No avail slots on MADI, so assume we are working Unicast
                    allocationSpecifier.Slot = 1;
                    return true;

                case Signals.Audio:
                    return AllocateAudioSlot( allocationSpecifier );

                default:
                    throw new NotSupportedException( "Signal type " + allocationSpecifier.Signal.ToString() + " not supported on MADI." );
            }
        }

        bool IAllocatesStreamingResources.AllocateForThroughStream( StreamingResourceSpecification allocationSpecifier, IStreamsOut twin )
        {
            // Through streams aren't supported for MADI; every call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Allocates the audio slot.
        /// </summary>
        /// <param name="allocationSpecifier">The allocation specifier.</param>
        /// <returns></returns>
        public bool AllocateAudioSlot( StreamingResourceSpecification allocationSpecifier )
        {
            PriroraAssert.Assert (allocationSpecifier != null, "AllocateAudioSlot: allocationSpecifier is null");

            // Count forward until we get a free slot
            var numChannels = protocol.GetChannelCount( AudioFrequencyPerPortHz, Signals.Audio );
            // The node's slots already in use on this transmit connection are the ones to skip.
            var existingSlots = allocationSpecifier.Node.GetSlotsAllocatedOnConnection( allocationSpecifier.TxConnection );

            // Null means the used slots are unknown, so no slot is chosen and false is returned.
            if ( existingSlots == null )
            {
                // Validity is not defined
                return false;
            }

            // The lowest free slot from 0 to 63 is taken. If all are in use, no slot is chosen
            // and false is returned.
            var freeSlots =
                Enumerable.Range(0, numChannels)
                .Select(val => (short)val)
                .Except(existingSlots)
                .ToList();

            if ( freeSlots.Count == 0 )
                return false;

            allocationSpecifier.Slot = freeSlots[0];

            return true;
        }
    }
}
