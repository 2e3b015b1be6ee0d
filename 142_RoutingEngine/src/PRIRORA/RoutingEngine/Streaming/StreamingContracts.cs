using System.Collections.Generic;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>Whether a stream is being started or stopped.</summary>
    public enum StateChange
    {
        Start,
        Stop,
    }

    /// <summary>A stream that receives: its receiving terminal and the stream that feeds it.</summary>
    public interface IStreamsIn
    {
        IStreamsOut FeedingStream { get; set; }
        TerminalSpecifier Rx { get; }
    }

    /// <summary>A stream that transmits, from its transmitting terminal.</summary>
    public interface IStreamsOut
    {
        TerminalSpecifier Tx { get; }
    }

    /// <summary>Chooses among candidate streams when a path is joined up.</summary>
    public interface INominatesStreams
    {
        IStreamsIn NominateStream(IEnumerable<IStreamsIn> candidateStreams, IStreamsOut precedingStream);
        IStreamsOut NominateStream(IEnumerable<IStreamsOut> candidateStreams, Address destination);
    }

    /// <summary>Chooses the streaming node that a path goes through.</summary>
    public interface INominatesNodes
    {
        DynamicStreamingNode NominateThroughNode(DynamicStreamingNode[] dynamicStreamingNodes, Path path);
    }

    /// <summary>Tells whether a stream uses an address.</summary>
    public interface IMatchesStreamsToAddresses
    {
        bool IsStreamUsingAddress(Stream stream, Address address);
    }

    /// <summary>Sets up the streaming resources of one communications protocol.</summary>
    public interface IAllocatesStreamingResources
    {
        CommunicationsProtocol Protocol { get; }
        bool AllocateForOriginStream(StreamingResourceSpecification specification, Address address);
        bool AllocateForThroughStream(StreamingResourceSpecification specification, IStreamsOut streamsOut);
    }

    /// <summary>Starts and stops the streams of the signal types it handles.</summary>
    public interface IStreamsSignalTypes
    {
        Signals SignalTypes { get; }
        bool SupportsInternalStreams { get; }
        INominatesStreams StreamsNominator { get; }
        Result ConfigureInternal(StateChange action, InternalStream internalStream);
        Result ConfigureOriginToTerminal(StateChange action, OriginStream originStream, TerminalStream terminalStream);
        Result ConfigureThroughToTerminal(StateChange action, ThroughStream throughStream, TerminalStream terminalStream);
        Result ConfigureOriginToThrough(StateChange action, OriginStream originStream, ThroughStream throughStream);
        Result ConfigureThroughToThrough(StateChange action, ThroughStream throughStreamOut, ThroughStream throughStreamIn);
    }
}
