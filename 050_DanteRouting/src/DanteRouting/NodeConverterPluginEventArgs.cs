/*
 * MEF exports this type as one shared part, and it tells the routing engine how Dante streams get
 * streaming resources. The protocol it reports is always the Dante protocol singleton. Origin
 * streams carrying video, HTTP, CWDM or analog signals are given slot 0 and accepted. Audio and
 * unspecified origins are declined, and any other signal value throws. Through streams are never
 * given resources.
 */
using System;
using System.ComponentModel.Composition;
using DanteFacade.Routing;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo;

namespace DanteRouting
{
    [Export(typeof(IAllocatesStreamingResources))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class NodeConverterPluginEventArgs : IAllocatesStreamingResources
    {        
        private const short defaultSlot = 0;

        CommunicationsProtocol IAllocatesStreamingResources.Protocol
        {
            get { return DanteCommunicationsProtocol.Instance; }
        }

        bool IAllocatesStreamingResources.AllocateForOriginStream(StreamingResourceSpecification resources, Address address)
        {
            switch (resources.Signal)
            {
                case Signals.Unspecified:
                case Signals.Audio: // origin audio streams don't get address. they are just headers.
                    return false;
                case Signals.Video:
// ReSharper disable UnreachableSwitchCaseDueToIntegerAnalysis
                case Signals.Http:
// ReSharper restore UnreachableSwitchCaseDueToIntegerAnalysis
                case Signals.Cwdm:
                case Signals.Analog:
                    // Every accepted origin gets the same fixed slot, so nothing here depends on
                    // the address argument.
                    resources.Slot = defaultSlot;
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        bool IAllocatesStreamingResources.AllocateForThroughStream(StreamingResourceSpecification resources, IStreamsOut originStream)
        {
            // Every through stream is declined, whatever its signal or origin stream.
            return false;
        }
    }
}
