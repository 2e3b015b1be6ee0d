/*
 * Answers the streaming engine's allocation requests for the Dante protocol. Origin streams
 * carrying AES67 or PCM signals are accepted with slot 0, while Dante or no signal is declined,
 * and through streams are always declined.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo;

namespace DanteRouting
{
    [Export(typeof(IAllocatesStreamingResources))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DanteStreamingResourceAllocator : IAllocatesStreamingResources
    {
        /// <summary>
        /// default(short) is 0, which is the slot written into every accepted origin specification.
        /// </summary>
        const short DefaultSlot = default(short);

        CommunicationsProtocol IAllocatesStreamingResources.Protocol
        {
            get { return DanteCommunicationsProtocol.Instance; }
        }

        bool IAllocatesStreamingResources.AllocateForOriginStream(StreamingResourceSpecification specification, Address address)
        {
            switch (specification.Signal)
            {
                case Signals.None:
                case Signals.Dante:
                    return false;
                case Signals.Aes67:
                case Signals.Pcm8:
                case Signals.Pcm16:
                case Signals.Pcm24:
                    specification.Slot = DefaultSlot;
                    return true;
                // Any Signals value not listed above throws, so a new signal kind must be added
                // here before it can reach this allocator.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        bool IAllocatesStreamingResources.AllocateForThroughStream(StreamingResourceSpecification specification, IStreamsOut streamsOut)
        {
            return false;
        }
    }
}
