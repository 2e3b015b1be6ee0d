using System;

namespace PRIRORA.RoutingEngine.IO
{
    /// <summary>A routable source of trigger signals (MIDI, GPI), of any activity kind.</summary>
    public interface ITriggerSignalSource : IRoutable, IIndexed<int>
    {
    }

    /// <summary>A trigger signal source that raises its activity as <typeparamref name="TArgs"/>.</summary>
    public interface ITriggerSignalSource<TArgs> : ITriggerSignalSource
        where TArgs : EventArgs
    {
        event EventHandler<TArgs> GeneratedActivity;
    }

    /// <summary>A routable destination of trigger signals (MIDI, GPI), of any activity kind.</summary>
    public interface ITriggerSignalDest : IRoutable, IIndexed<int>
    {
    }

    /// <summary>
    /// A trigger signal destination: the sources routed to it feed its summer, which delivers
    /// their activity.
    /// </summary>
    public interface ITriggerSignalDest<TSource, TArgs> : ITriggerSignalDest
        where TSource : class, ITriggerSignalSource<TArgs>
        where TArgs : EventArgs
    {
        SourceSummer<TSource, TArgs> SourceSummer { get; }
    }
}
